using UnityEngine;

/// <summary>
/// Marks the prologue's prisoner in the water (the NPC that runs once the player is near).
/// </summary>
public class Prisoner_Prologue_In_Water : Prisoner
{
}
