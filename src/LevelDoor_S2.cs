/*
 * Chapter 2 door: entering plays an animation on layer 1 and calls LoadScene by name through
 * Invoke half a second after the configured animation length.
 */
using UnityEngine;

public class LevelDoor_S2 : LevelDoor
{
    [SerializeField] private Animator _animator;
    [SerializeField] private string _enterAnimName = "EnterGame";
    [SerializeField] private float _enterAnimLength = 1f;

    protected override void InitVariable()
    {
        base.InitVariable();
        _chapterNum = 2;
    }

    protected override void EnterGame()
    {
        Time.timeScale = 1;
        Prisoner_LvRoom.instance.enabled = false;

        _animator.Play(_enterAnimName, 1);
        Invoke("LoadScene", _enterAnimLength + 0.5f);
    }
}
