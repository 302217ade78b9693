/*
 * Ends the level when the player walks into the exit. The prisoner escapes first, through its root
 * Prisoner, then the ESCAPE sound plays and then the actions added through AddEvent run, in the
 * order they were added. The sound handler is bound in Awake, so AudioSystem must be findable by
 * then.
 */
using System;
using UnityEngine;

/// <summary>
/// Level exit: the player touching it escapes, the escape sound plays and the added events run.
/// </summary>
public class EscapeDoor : MonoBehaviour
{
    private static EscapeDoor instance;

    private Collider2D _collider2D;

    private event Action _escapeAction;
    private event EventBase.EventDelegate _escapeEvent;

    public static EscapeDoor GetInstance()
    {
        if (!instance)
        {
            instance = FindObjectOfType<EscapeDoor>();
        }

        return instance;
    }

    private void Awake()
    {
        Init();
    }

    private void Init()
    {
        InitInstance();
        InitComponent();
        InitEvent();
    }

    private void InitInstance()
    {
        instance = this;
    }

    private void InitComponent()
    {
        _collider2D = GetComponent<Collider2D>();
    }

    private void InitEvent()
    {
        // This event always has the audio handler, so it is raised without a null check below.
        _escapeEvent += AudioSystem.GetInstance().Play;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            // The tagged collider may sit on a child object, so the Prisoner is taken from the
            // root.
            other.transform.root.GetComponent<Prisoner>().Escape(_collider2D);
            _escapeEvent(gameObject, EventBase.EventType.ESCAPE);

            // Nothing may have been added, so the action event is checked before it is raised.
            if (_escapeAction != null)
            {
                _escapeAction();
            }
        }
    }

    public void AddEvent(Action action)
    {
        _escapeAction += action;
    }
}
