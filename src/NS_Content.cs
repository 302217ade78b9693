/*
 * Holds every narrator line that shares one start time in parallel lists: index i of the picture,
 * content, start-event and end-event lists belongs together. _showNum picks the entry that the
 * getters return. Init and CheckCanShow decide when that entry may be shown.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 讀取Narrator.xml的內容
/// </summary>
public class NS_Content : MonoBehaviour
{
	private float _time;
	private List<string> _content;
    private List<string> _picture;
    private List<string> _startEvent;
	private List<string> _endEvent;

    private bool _canShow;
    private int _showNum;//內容是哪個Index

    public NS_Content(float time, string picture, string content, string startE, string EndE)
    {
        _time         = time;
        _picture      = new List<string>() { picture };
        _content      = new List<string>() { content };
		_startEvent   = new List<string>() { startE };
		_endEvent     = new List<string>() { EndE };
    }

    public float Get_time()
    {
        return _time;
    }

    public string Get_Content()
    {
        return _content[_showNum];
    }

    public string Get_Picture()
    {
        return _picture[_showNum];
    }

    public string Get_startEvent()
    {
        return _startEvent[_showNum];
    }

    public string Get_endEvent()
    {
        return _endEvent[_showNum];
    }

	public void Init()//設定初始狀態
	{
        // A lone entry whose start event is "NULL" can show as soon as its time comes. Any other
        // group waits for CheckCanShow to receive a matching event.
        if (_content.Count == 1 && _startEvent[0] == "NULL")//如果內容只有一格且沒有事件
        {
            _canShow = true;
            _showNum = 0;
        }
        else
        {
            _canShow = false;
        }
	}

    public bool AddContent(string picture, string content, string startE, string EndE)
    {
        _picture.Add(picture);
        _content.Add(content);
		_startEvent.Add(startE);
		_endEvent.Add(EndE);
        return true;
    }

    public bool CanShow()
    {
        return _canShow;
    }

    /// <summary>
    /// 是否能被顯示，接受通知檢查
    /// </summary>
    public void CheckCanShow(EventBase.EventType eventType)
    {
        // The first entry whose start event equals the event name wins, so a later entry with the
        // same start event is never chosen.
        for (int i = 0; i < _startEvent.Count; i++)
        {
            if (_startEvent[i] == eventType.ToString())
            {
                _showNum = i;
                _canShow = true;
                return;
            }
        }
    }
}
