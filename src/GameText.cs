/*
 * Fades two Text children, PlayerName and Dialogue, out and back in to swap their strings. Both
 * start fully transparent. A change request stores the new string and raises a start flag. Each
 * frame, Update lowers alpha until it reaches 0, puts in the new text, and then raises alpha back
 * to 1. Once no change is running, CloseDialogue fades a fully shown dialogue out after a display
 * delay.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameText : MonoBehaviour
{
    [HideInInspector]
    public enum TextType
    {
        PLAYER_NAME,
        DIALOGUE
    }

    [SerializeField]
    private float changeTime = 2;
    [SerializeField]
    private float dialogueDisplayTime = 3;

    /// <summary>
    /// Seconds the dialogue has stayed visible with no change running; CloseDialogue compares it
    /// with dialogueDisplayTime.
    /// </summary>
    private float disappearTimer = 0;
    private Text playerName;
    private Text dialogue;

    /// <summary>
    /// Each text has two flags. start* means a swap is in progress. hasChanged* means the new
    /// string is already in place and the text is fading back in.
    /// </summary>
    private bool startChangePlayerName = false;
    private bool startChangeDialogue = false;
    private bool hasChangedPlayerName = false;
    private bool hasChangedDialogue = false;

    private string newPlayerName = null;
    private string newDialogue = null;

    void Start()
    {
        playerName = transform.Find("PlayerName").GetComponent<Text>();
        dialogue = transform.Find("Dialogue").GetComponent<Text>();

        playerName.color = new Color(playerName.color.r, playerName.color.g, playerName.color.b, 0);
        dialogue.color = new Color(dialogue.color.r, dialogue.color.g, dialogue.color.b, 0);
    }

    void Update()
    {
        if (startChangePlayerName)
        {
            if (!hasChangedPlayerName)
            {
                // Alpha changes by 1/(changeTime/2) per second, so the fade-out and the fade-in
                // each take half of changeTime. With the default of 2, each half takes 1 second.
                // Alpha can overshoot past 0 or 1 in the last frame, so the checks use <= and >=.
                playerName.color -= new Color(0, 0, 0, (1 / (changeTime / 2) * Time.deltaTime));
                if (playerName.color.a <= 0)
                {
                    playerName.text = newPlayerName;
                    hasChangedPlayerName = true;
                }
            }
            else
            {
                playerName.color += new Color(0, 0, 0, (1 / (changeTime / 2) * Time.deltaTime));
                if (playerName.color.a >= 1)
                {
                    startChangePlayerName = false;
                    newPlayerName = null;
                    hasChangedPlayerName = false;
                    // As soon as the name is fully visible, another swap is queued with text that
                    // includes the last frame's delta time. The name therefore keeps fading out
                    // and back in.
                    ChangeText(TextType.PLAYER_NAME, "演示多句转换,上一帧时间：" + Time.deltaTime);
                }
            }
        }

        if (startChangeDialogue)
        {
            if (!hasChangedDialogue)
            {
                dialogue.color -= new Color(0, 0, 0, (1 / (changeTime / 2) * Time.deltaTime));
                if (dialogue.color.a <= 0)
                {
                    dialogue.text = newDialogue;
                    hasChangedDialogue = true;
                }
            }
            else
            {
                dialogue.color += new Color(0, 0, 0, (1 / (changeTime / 2) * Time.deltaTime));
                if (dialogue.color.a >= 1)
                {
                    startChangeDialogue = false;
                    newDialogue = null;
                    hasChangedDialogue = false;
                }
            }
        }
        Debug.Log(startChangeDialogue + " " + dialogue.color.a);

        // Runs after the dialogue swap step, so the auto-close only starts once that swap has
        // finished and startChangeDialogue is false again.
        CloseDialogue();
    }

    /// <summary>
    /// A new string given during the fade-out replaces the pending one; given during the fade-in,
    /// it fades the text out again to swap it in.
    /// </summary>
    public void ChangeText(TextType type, string str)
    {
        // Values outside the two enum cases are ignored.
        switch(type)
        {
            case TextType.PLAYER_NAME:
                ChangePlayerName(str);
                break;

            case TextType.DIALOGUE:
                ChangeDialogue(str);
                break;
        }
    }

    private void ChangePlayerName(string str)
    {
        newPlayerName = str;
        startChangePlayerName = true;
        hasChangedPlayerName = false;
    }

    private void ChangeDialogue(string str)
    {
        newDialogue = str;
        startChangeDialogue = true;        
        hasChangedDialogue = false;
        // The new line gets its full display time.
        disappearTimer = 0;
    }

    /// <summary>
    /// disappearTimer is reset once alpha reaches zero and when a new line is started.
    /// </summary>
    private void CloseDialogue()
    {
        // Nothing happens while a swap is running or while the text is invisible. With the
        // defaults, a finished line stays for 3 seconds and then fades out over 1 second at the
        // same rate as a swap.
        if (!startChangeDialogue)
        {
            if (dialogue.color.a > 0)
            {

                disappearTimer += Time.deltaTime;
                if (disappearTimer >= dialogueDisplayTime)
                {
                    dialogue.color -= new Color(0, 0, 0, (1 / (changeTime / 2) * Time.deltaTime));
                    if (dialogue.color.a <= 0)
                    {
                        disappearTimer = 0;
                    }
                }
            }
        }
    }
}
