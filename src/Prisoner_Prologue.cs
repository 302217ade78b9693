using UnityEngine;

/// <summary>
/// The prologue's prisoner: after a death it comes back at the latest log point, not a door.
/// </summary>
public class Prisoner_Prologue : Prisoner
{
    public override void PrisonerSpawn()
    {
        LogPoint.LATEST_LOG_POINT.SpawnPrisoner(false);
    }
}
