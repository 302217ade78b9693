using UnityEngine;

/// <summary>
/// Marks the prologue's guide, walked by Control_Guider.
/// </summary>
public class Prisoner_Guider : Prisoner
{
}
