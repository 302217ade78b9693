/*
 * Chapter 1 door whose entrance is a rising basket. EnterGame switches to the UP state instead of
 * loading. Update then lifts the door each frame and loads the chosen scene after _enterDelay
 * seconds. Input is ignored while it rises.
 */
using UnityEngine;

public class LevelDoor_S1 : LevelDoor
{
    #region ----------可设变量----------

    [SerializeField] private DistanceJoint2D _joint;

    [SerializeField] private float _enterDelay = 2;

    [SerializeField] private float _upSpeed = 3;

    #endregion

    #region ----------不可设变量----------

    private enum BasketState
    {
        NONE,
        IDLE,
        UP
    }

    private BasketState _basketState;

    private float _timer;

    #endregion

    protected override void InitVariable()
    {
        base.InitVariable();
        _chapterNum = 1;
    }

    protected override void Update()
    {
        base.Update();

        switch (_basketState)
        {
            case BasketState.UP:
                _joint.distance = 0; //取消Joint2D

                if (_timer >= _enterDelay) //进入游戏
                {
                    _timer = 0;
                    LoadScene();
                }
                else //Basket运动
                {
                    _timer += Time.deltaTime;
                    // Rises 0.01 * _upSpeed units per rendered frame, 0.03 with the default of 3.
                    transform.position += Vector3.up * 0.01f * _upSpeed;
                }

                break;
        }
    }

    protected override void InputUpdate()
    {
        if (_basketState == BasketState.UP)
            return; //Basket正在运动 禁用输入

        base.InputUpdate();
    }

    private void SwitchState(BasketState basketState)
    {
        if (_basketState == basketState)
        {
            return;
        }

        // The timer restarts on each state change, so the _enterDelay count begins when the rise
        // starts.
        _timer = 0;

        _basketState = basketState;

        switch (_basketState)
        {
            case BasketState.UP:
                _control.DisactiveControl();
                break;
            case BasketState.IDLE:
                break;
        }
    }

    /// <summary>
    /// Unlike the base, nothing loads here; Update loads the scene once the rise has lasted
    /// _enterDelay.
    /// </summary>
    protected override void EnterGame()
    {
        Time.timeScale = 1;
        Prisoner_LvRoom.instance.enabled = false;

        SwitchState(BasketState.UP);
    }
}
