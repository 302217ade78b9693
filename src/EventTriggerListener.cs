/*
 * Adds code delegates for UI selection and navigation events to any GameObject. Get attaches at
 * most one listener per object. Each event override first runs the base EventTrigger handling, so
 * entries set up on the component still fire, and then calls the matching delegate with the
 * listener's own GameObject.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EventTriggerListener : EventTrigger
{
    public delegate void VoidDelegate(GameObject go);
    public VoidDelegate onSelect;
    public VoidDelegate onSubmit;
    public VoidDelegate onUpdateSelect;
    public VoidDelegate onDeselect;
    public VoidDelegate onMove;

    /// <summary>
    /// Returns the existing listener if there is one, so repeated calls on the same object share
    /// one component; assigning a delegate with = replaces any handler set earlier.
    /// </summary>
    static public EventTriggerListener Get(GameObject go)
    {
        EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
        if (listener == null) listener = go.AddComponent<EventTriggerListener>();
        return listener;
    }

    public override void OnSelect(BaseEventData eventData)
    {
        // The base call comes first so EventTrigger's own entries for this event run before the
        // code delegate; a null delegate is skipped.
        base.OnSelect(eventData);

        if (onSelect != null) onSelect(gameObject);
    }

    public override void OnUpdateSelected(BaseEventData eventData)
    {
        base.OnUpdateSelected(eventData);

        if (onUpdateSelect != null) onUpdateSelect(gameObject);
    }

    public override void OnDeselect(BaseEventData eventData)
    {
        base.OnDeselect(eventData);

        if (onDeselect != null) onDeselect(gameObject);
    }

    public override void OnSubmit(BaseEventData eventData)
    {
        base.OnSubmit(eventData);
        if (onSubmit != null) onSubmit(gameObject);
    }

    public override void OnMove(AxisEventData eventData)
    {
        base.OnMove(eventData);

        if (onMove != null) onMove(gameObject);

    }

}
