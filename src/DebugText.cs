using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the spawned prisoner's state and velocity each frame.
/// </summary>
public class DebugText : MonoBehaviour
{
    private static DebugText instance;

    [HideInInspector]
    public Prisoner Prisoner;

    private Text _text;

    public static DebugText GetInstance()
    {
        if (!instance)
        {
            instance = FindObjectOfType<DebugText>();
        }

        return instance;
    }

    private void Awake()
    {
        Init();
    }

    private void Init()
    {
        instance = this;
        _text = GetComponent<Text>();
    }

    private void Update()
    {
        // Empty until a door spawns the first prisoner.
        if (!Prisoner)
        {
            return;
        }

        _text.text = "State: " + Prisoner.GetCurrentState() + "\nVelocity: " + Prisoner.rigidbody2D.velocity;
    }
}
