using UnityEngine;

/// <summary>
/// The game's event types and the delegate that raises them; AudioSystem and NarratorSystem
/// listen by type, and narration XML names the types as strings.
/// </summary>
public class EventBase
{
    public delegate void EventDelegate(GameObject sender, EventType eventType);

    public enum EventType
    {
        BGM_S1, BGM_S2, BGM_S3, BGM_MAIN_MENU,
        UI_MOVE, UI_PRESS, UI_OPEN_MENU, UI_CLOSE_MENU, UI_SLIDER,
        PRI_WALK, PRI_SWIM, PRI_JUMP, PRI_LAND, PRI_OVER_SPEED, PRI_IN_WATER,
        BOX_BREAK, BOX_RESET, ICE_BREAK, FREEZE_BEAM, WIND_ZONE,
        CORPSE_DIE_FALLEN, CORPSE_DIE_FROZEN, CORPSE_DIE_DROWN, CORPSE_DIE_WEAPON,
        SNOW_BALL, TURN_ON, TURN_OFF, PIPE_DRIP, PIPE_SPLASH, FLOW,
        SPAWN, ESCAPE, TIME_LEAP, ACTIVE_LOG_POINT
    }
}
