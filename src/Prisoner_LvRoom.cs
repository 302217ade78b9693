using UnityEngine;

/// <summary>
/// The prisoner of the hub room; the doors and followers find it through instance.
/// </summary>
public class Prisoner_LvRoom : Prisoner
{
    public static Prisoner_LvRoom instance;

    protected override void Init()
    {
        instance = this;
        base.Init();
    }
}
