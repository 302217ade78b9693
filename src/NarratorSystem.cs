/*
 * Plays a level's timed narrator lines and random death narrations through the TypewriterText
 * singleton, using a state machine stepped in FixedUpdate. At Awake, lines are loaded from XML
 * into a list of NS_Content groups, each holding the lines that share a start time. In SHOW the
 * timer advances until the next group's time, then the state moves to WAIT_NORMAL. WAIT_NORMAL
 * retries every step until the group can show and the typewriter is ready, then returns to SHOW.
 * Events from OnNotify reach only the current group.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;

public class NarratorSystem : MonoBehaviour
{
    private static NarratorSystem _instance;
	private List<List<string>> _deathNarratorList = new List<List<string>>();
	private List<List<string>> _deathNarratorPictureList = new List<List<string>>();
    private List<NS_Content> _narratorsList = new List<NS_Content>();
	

    public enum Narrator_State
    {
        NONE,
        WAIT_NORMAL,
        WAIT_DEATH,
        SHOW
    }

	[Header("功能配置")]
	/// <summary>
	/// 顯示圖片還是文字
	/// </summary>
	[SerializeField] private bool showPictrue;

	[Header("组件配置")]
	[SerializeField] private NarratorSystemTimeLog _timeLog;
	
    /// <summary>
    /// Advanced only in SHOW. It is paused during WAIT_NORMAL and while the time log is loading.
    /// </summary>
    [HideInInspector]public float timer;//記時用
    /// <summary>
    /// Starts at -1, before the first group; Reset sets it back to -1.
    /// </summary>
    [HideInInspector]public int currNarratorNum = -1;//目前播放到第幾句索引
    [HideInInspector]public Narrator_State narratorState;

    public static NarratorSystem GetInstance()
    {
        // A destroyed Unity object also tests false, so a stale reference is replaced as well.
        if (!_instance)
            _instance = FindObjectOfType<NarratorSystem>();
        return _instance;
    }

    protected void Awake()
    {
        Init();//只有最一開就要初始化的用Awake
    }

    protected void Init()
    {
        _instance = this;
        // Reset must run before the reads because AddNewNarrator appends to _narratorsList.
        Reset();//每個關卡開始前重置
        ReadNarratorXML();
		ReadDeathNarratorXML();
    }

    private void FixedUpdate()
    {
        // While loading, no state runs and the timer does not advance.
        if (_timeLog.IsLoad())
            return;//有讀檔狀態就不繼續往下

        switch (narratorState)
        {
            case Narrator_State.WAIT_NORMAL:
                WaitFixedUpdate();
                break;
            case Narrator_State.SHOW:
                ShowFixedUpdate();
                break;
            case Narrator_State.WAIT_DEATH:
                DeathFixedUpdate();
                break;
        }
    }

    private void DeathFixedUpdate()//等死亡旁白啟動的狀態
    {
		// This runs every fixed step in WAIT_DEATH. The coroutine switches to NONE before its
		// first yield, so only one death sequence starts.
		if (!showPictrue)
		{
			int num = Random.Range(0, _deathNarratorList.Count);
			StartCoroutine(ShowDeathNarrator(num));
		}
		else
		{
			int num = Random.Range(0, _deathNarratorPictureList.Count);
			StartCoroutine(ShowDeathPictureNarrator(num));
		}
	}

    private void WaitFixedUpdate()//等待下一句旁白的狀態
    {
        ShowNarrator(currNarratorNum);//繼續顯示這句
    }

    private void ShowFixedUpdate()//目前有旁白顯示中的狀態
	{//尚未播放完這一句(showNum所指的語句)
		// With currNarratorNum at -1, the first check is group 0. Example: with groups at 0 and 5
		// seconds, group 0 becomes current on the first step. Once it has been shown, the timer
		// must reach 5 before group 1 takes over.
		if ((currNarratorNum + 1) >= _narratorsList.Count)//如果已經播到最後一句就不往下動作
			return;

		if (timer >= _narratorsList[currNarratorNum + 1].Get_time())
		{//如果時間到了，換下一句，等待狀態
			currNarratorNum++;
			if(CheckListSafe())
				_narratorsList[currNarratorNum].Init();

			SwitchState(Narrator_State.WAIT_NORMAL);
		}
		else
		{//沒到繼續播
            // Inside FixedUpdate, Time.deltaTime returns the fixed step length.
            timer += Time.deltaTime;
        }
	}

    public virtual void OnNotify(GameObject sender, EventBase.EventType eventType)
    {
        // An event that arrives before its group becomes current is not stored, so it has no
        // effect later.
        if (CheckListSafe())//讀檔時list是空的，避免null
            _narratorsList[currNarratorNum].CheckCanShow(eventType);
    }

    public virtual void OnEnd(GameObject sender, int num)
    {
        if (narratorState == Narrator_State.WAIT_NORMAL)
        {
            TriggerEndEvent(_narratorsList[num].Get_endEvent());
        }
    }

    void SwitchState(Narrator_State narratorState)
    {
        // Re-entering the current state is ignored, so NONE's Reset runs only on a real change.
        if (this.narratorState == narratorState)
            return;

        this.narratorState = narratorState;
        switch (narratorState)
        {
            case Narrator_State.NONE:
                Reset();
                break;
            case Narrator_State.SHOW:
                break;
            case Narrator_State.WAIT_NORMAL:
                break;
            case Narrator_State.WAIT_DEATH:
                break;
        }
    }

    private void ShowNarrator(int num)
	{
		// CheckListSafe tests currNarratorNum, which the only caller passes as num.
		if(CheckListSafe() && _narratorsList[num].CanShow() && TypewriterText.GetInstance().GetCanShow())
		{
			if(showPictrue)
                TypewriterText.GetInstance().ShowPicture(_narratorsList[num].Get_Picture(), currNarratorNum);
            else
                TypewriterText.GetInstance().ShowText(_narratorsList[num].Get_Content(), currNarratorNum);

            SwitchState(Narrator_State.SHOW);
		}
	}

	private IEnumerator ShowDeathNarrator(int num)
	{
        // NONE runs Reset, which empties the timeline and sets currNarratorNum to -1. After a
        // death sequence, SHOW finds no next group, and ShowText receives -1 here.
        SwitchState(Narrator_State.NONE);
        TypewriterText.GetInstance().Reset();
		int count = _deathNarratorList[num].Count;
		int index = 0;

		while (index < count)
		{
			if (TypewriterText.GetInstance().GetCanShow())
			{
				TypewriterText.GetInstance().ShowText(_deathNarratorList[num][index], currNarratorNum);
				index++;
			}
			// Polls once per fixed step until the typewriter accepts the next line, so lines
			// appear one after another in XML order.
			yield return new WaitForFixedUpdate();
		}

        SwitchState(Narrator_State.SHOW);
    }

    private IEnumerator ShowDeathPictureNarrator(int num)
	{
        SwitchState(Narrator_State.NONE);
        TypewriterText.GetInstance().Reset();
		int count = _deathNarratorPictureList[num].Count;
		int index = 0;

		while (index < count)
		{
			if (TypewriterText.GetInstance().GetCanShow())
			{
				TypewriterText.GetInstance().ShowPicture(_deathNarratorPictureList[num][index], currNarratorNum);
				index++;
			}
			yield return new WaitForFixedUpdate();
		}

        SwitchState(Narrator_State.SHOW);
    }

    private void TriggerEndEvent(string EndEvent)
    {
    }


    public bool CanContinueTransition(TransitionScene.TransitionState state)
    {
        return true;
    }

    private bool CheckListSafe()//index不可以超過 narratorsList.Count 不可以小於 0
    {
        if (currNarratorNum < 0 || currNarratorNum >= _narratorsList.Count)
            return false;

        return true;
    }
    
    public void Disable()
    {
        TypewriterText.GetInstance().Disable();//注意他是單例 要在他的component上改
        TypewriterText.GetInstance().enabled = false;
        enabled = false;
    }



    /// <summary>
    /// 讀取旁白檔
    /// </summary>
    public void ReadNarratorXML()
    {
		string currName = string.Empty;
		currName = LevelManager.GetInstance().Get_currentLevelName();
		if(currName == string.Empty)
		{
			return;
		}
		// The resource path becomes "Narrator/<level name> Narrator".
		currName += " Narrator";


		string path = "Narrator/" + currName;
        if (!Resources.Load(path))
            return;//如果沒找到旁白Xml就不用問下去了

        string xml = Resources.Load(path).ToString();
        XmlDocument xd = new XmlDocument();
        xd.LoadXml(xml);

        XmlNodeList nList = xd.SelectSingleNode("NarratorXML").ChildNodes;
        for (int i = 0; i < nList.Count; i++)
        {
            XmlNodeList nnList = nList[i].ChildNodes;

            // Fields missing from a node keep these defaults. float.Parse throws on a non-numeric
            // Time.
            float time = 0; string picture = string.Empty; string content = string.Empty;
            string startE = string.Empty; string endE = string.Empty;
            //節點0123 節點下的資料也收集
            for (int j = 0; j < nnList.Count; j++)
            {
                string name = nnList[j].Name; string innerText = nnList[j].InnerText;
                switch(name)
                {
                    case "Time":
                        time = float.Parse(innerText);
                        break;
                    case "Picture":
                        picture = innerText;
                        break;
                    case "Content":
                        content = innerText;
                        break;
                    case "Start_Event":
                        startE = innerText;
                        break;
                    case "End_Event":
                        endE = innerText;
                        break;
                }
            }

            //加進來
            AddNewNarrator(time, picture, content,startE, endE); ;
        }
    }

	public void ReadDeathNarratorXML()
	{
		// name is the inherited Object.name, so this also renames the GameObject.
		name = "Death Narrator";
		string path = "Narrator/" + name;

		if (!Resources.Load(path))
		{
			Debug.Log("ReadDeathNarratorXML not funded:  "+path);
			return;//如果沒找到死亡旁白Xml就不用問下去了
		}
			
		
		string xml = Resources.Load(path).ToString();
		XmlDocument xd = new XmlDocument();
		xd.LoadXml(xml);

		XmlNodeList nList = xd.SelectSingleNode("NarratorXML").ChildNodes;
		// Each child node becomes one death sequence. Both lists get an entry for every node, even
		// one with no Content or Picture children, so their indices stay aligned.
		for (int i = 0; i < nList.Count; i++)//一個節點
		{
			List<string> content = new List<string>();
			List<string> picture = new List<string>();
			XmlNodeList nnList = nList[i].ChildNodes;
			for (int j = 0; j < nnList.Count; j++)//說的話
			{
				if (nnList[j].Name == "Content")
				{
					content.Add(nnList[j].InnerText);
				}
				else if (nnList[j].Name == "Picture")
				{
					picture.Add(nnList[j].InnerText);
				}

			}
			_deathNarratorList.Add(content);
			_deathNarratorPictureList.Add(picture);
		}

	}

    private void AddNewNarrator(float time, string picture, string content, string startE, string EndE)
    {
        //同時間軸上的旁白
        for (int i = 0; i < _narratorsList.Count; i++)
        {
            // Groups keep their first-appearance order, and ShowFixedUpdate plays them in list
            // order. A group whose time is smaller than the one before it therefore starts as soon
            // as it becomes next.
            if (_narratorsList[i].Get_time() == time)
            {
                _narratorsList[i].AddContent(picture, content, startE, EndE);
                return;
            }
        }

        //新時間軸的旁白
        NS_Content newNarrator = new NS_Content(time, picture, content, startE, EndE);
        _narratorsList.Add(newNarrator);
    }

    void Reset()
    {
        _narratorsList = new List<NS_Content>();
        currNarratorNum = -1;
        timer = 0;
    }

    /// <summary>
    /// 啟動旁白系統
    /// </summary>
    public void StartSystem()
    {
        SwitchState(Narrator_State.SHOW);
    }

    public void SwitchDeathState()
    {
        // If the typewriter is busy, the request is dropped, not queued.
        if(TypewriterText.GetInstance().GetCanShow())
            SwitchState(Narrator_State.WAIT_DEATH);
	}
}
