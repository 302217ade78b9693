using UnityEngine;

/// <summary>
/// Time log of a prisoner: its position, angles and velocity. A death is not undone, so when play
/// resumes with the prisoner dead and no spawn under way, the next one is asked for again.
/// </summary>
public class PrisonerTimeLog : TransformTimeLog
{
    protected override void LoadToSaveEvent()
    {
        base.LoadToSaveEvent();
        Prisoner prisoner = GetComponent<Prisoner>();
        StartDoor startDoor = StartDoor.GetInstance();
        if (prisoner.GetCurrentState() == StateManager.PrisonerStateEnum.DIED &&
            !(startDoor && startDoor.startSpawn))
        {
            prisoner.PrisonerSpawn();
        }
    }
}
