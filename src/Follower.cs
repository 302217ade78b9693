/*
 * Drives small companions that trail the level-room prisoner. Each one adds itself to a shared
 * static list on Awake. Every FixedUpdate it may blink, then runs the logic of its state. An idle
 * follower waits until the prisoner is within _followY vertically. A following one picks a random
 * X offset around the prisoner, turns toward it, walks there and pauses a random time before
 * choosing again. Once the height gap exceeds _followY, every listed follower goes back to idle.
 * Jumps pass down the list by index: each follower jumps after _jumpInterval and then primes the
 * next.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class Follower : MonoBehaviour
{
    [Header("运动配置")] [SerializeField] private float _minMoveSpeed = 1.00f;
    [SerializeField] private float _maxMoveSpeed = 2.50f;
    [SerializeField] private float _jumpVelocity = 3.00f;
    [Header("跟随配置")] [Tooltip("Y差值在这个范围内开始跟随")]
    [SerializeField] private float _followY = 1.28f;
    [Tooltip("X间隔")]
    [SerializeField] private float _xMaxInterval = 0.72f;
    [Tooltip("跳跃间隔")]
    [SerializeField] private float _jumpInterval = 0.30f;
    [SerializeField] private int _minMoveInterval = 1;
    [SerializeField] private int _maxMoveInterval = 10;
    [SerializeField] private float _minBlinkInterval = 2.00f;
    [SerializeField] private float _maxBlinkInterval = 5.00f;
    [Header("动画配置")] [SerializeField] private string _blinkAnimName = "Blink";

    [SerializeField] private LayerMask _whatIsGround;
    
    private FollowerState _followerState;

    private Collider2D _collider;
    private Rigidbody2D _rigidbody;
    private Animator _animator;

    private float _xDestOffset; //X位置偏移量

    private float _speed;

    private float _jumpTimer;

    private float _moveTimer;

    private float _blinkTimer;

    private float _moveInterval; //停留时间间隔

    private float _blinkInterval; //眨眼间隔

    private float _targetX; //一开始记录Prisoner的目标位置
    private int _followerNum = -1; //FOLLOWER编号
    /// <summary>
    /// Shared across instances; the destroyed followers of an earlier visit are dropped before a
    /// new one adds itself, so indices assigned in Init stay valid for the visit.
    /// </summary>
    public static List<Follower> Followers; //所有跟随者信息

    public enum FollowerState
    {
        IDLE,
        FOLLOW
    }
    /*********************↑枚举类型↑**********************/

    private void Awake()
    {
        Init();
    }

    private void Init()
    {
        if (Followers == null)
        {
            Followers = new List<Follower>();
        }

        // Destroyed followers test false through Unity's object check, so stale entries are
        // dropped before this one takes index Count - 1; two live followers left in the list make
        // this one index 2.
        Followers.RemoveAll(follower => !follower);
        Followers.Add(this);
        _followerNum = Followers.Count - 1;
        _collider = GetComponent<Collider2D>();
        _rigidbody = GetComponent<Rigidbody2D>();
        _animator = GetComponent<Animator>();
        // Each follower keeps one walking speed for its lifetime, drawn between _minMoveSpeed and
        // _maxMoveSpeed, so followers walk at different speeds.
        _speed = Random.Range(_minMoveSpeed, _maxMoveSpeed);
    }

    private void FixedUpdate()
    {
        // Blinking runs in both states; _blinkInterval starts at 0, so the first step blinks at
        // once and then draws a real interval.
        CheckBlink();

        switch (_followerState)
        {
            case FollowerState.IDLE:
                IdleFixUpdate();
                break;
            case FollowerState.FOLLOW:
                FollowFixUpdate();
                break;
        }
        
    }

    private void IdleFixUpdate()
    {
        CheckDistance();
    }

    private void FollowFixUpdate()
    {
        CheckFaceDir();
        Move();
        CheckDistance();
        JumpFixUpdate();
    }

    /// <summary>
    /// With _jumpInterval 0.30 and a 0.02 s step, a follower primed by PrepareJump jumps about 0.3
    /// s later, so each follower down the list lifts off roughly that long after the one before it.
    /// </summary>
    private void JumpFixUpdate()
    {
        if (_jumpTimer > 0) //如果下一个正在跳，准备跳跃
        {
            if (_jumpTimer >= _jumpInterval) //间隔时间到了后，开始跳
            {
                // Force is applied only when grounded, but the next follower is still primed and
                // the timer still resets.
                Jump(); //当前跳跃

                if (_followerNum < Followers.Count - 1) //如果不是最后一个FOLLOWER，让下一个准备跳起
                {
                    Followers[_followerNum + 1].PrepareJump();
                }

                _jumpTimer = 0; //跳跃定时器复位
            }
            else _jumpTimer += Time.deltaTime;
        }
    }

    private void CheckDistance()
    {
        Vector2 targetPos = Prisoner_LvRoom.instance.transform.position; //随从初始点位置和PRISONER位置差距
        float xOff = Mathf.Abs(targetPos.x - transform.position.x);
        float yOff = Mathf.Abs(targetPos.y - transform.position.y);

        switch (_followerState)
        {
            case FollowerState.IDLE: //如果不在跟随状态，当PRISONER靠近后，开始跟随
                // Each idle follower runs this check itself; the loop repeats SwitchState on this
                // instance only, and every call after the first returns early.
                if (yOff <= _followY)
                {
                    for (int i = 0; i < Followers.Count; i++)
                    {
                        SwitchState(FollowerState.FOLLOW);
                    }
                }

                break;
            case FollowerState.FOLLOW: // PRISONER跳跃后，停止跟随
                // Leaving range idles all followers together, each running IdleInit.
                if (yOff > _followY)
                {
                    for (int i = 0; i < Followers.Count; i++)
                    {
                        Followers[i].SwitchState(FollowerState.IDLE);
                    }
                }

                break;
        }
    }

    private void SwitchState(FollowerState state)
    {
        if (_followerState == state) return;

        _followerState = state;

        switch (state)
        {
            case FollowerState.IDLE:
                IdleInit();
                break;
            case FollowerState.FOLLOW:
                FollowInit();
                break;
        }
    }

    private void IdleInit()
    {
        _jumpTimer = 0;
        _moveTimer = 0;
        _blinkTimer = 0;
        _blinkInterval = Random.Range(_minBlinkInterval, _maxBlinkInterval);
    }

    private void FollowInit()
    {
        GetNextDestination();
    }

    //获取下一个目标点
    private void GetNextDestination()
    {
        // The destination is recomputed each step as the prisoner's X plus this offset, so it
        // moves with the prisoner; with _xMaxInterval 0.72 it lies anywhere from 0.72 left to 0.72
        // right.
        _xDestOffset = Random.Range(-_xMaxInterval, _xMaxInterval);
        _moveTimer = 0;
        // The integer overload of Random.Range excludes its maximum, so defaults 1 and 10 give a
        // pause of 1 to 9 whole seconds.
        _moveInterval = Random.Range(_minMoveInterval, _maxMoveInterval);
    }

    private void Move()
    {
        float originX = Prisoner_LvRoom.instance.transform.position.x;
        float targetX = originX + _xDestOffset;

        // _targetX holds the prisoner's X from the last step; a change of 0.01 or more counts as
        // moving, which records the new X, restarts the pause and always takes a step below.
        if (Mathf.Abs(_targetX - originX) >= 0.01f) //人物在移动
        {
            _targetX = originX;
            _moveTimer = 0;
        }
        else
        {
            float xOff = Mathf.Abs(targetX - transform.position.x); //绝对值
            // Within 0.05 of the destination the follower stands still, counting toward
            // _moveInterval before picking a new offset.
            if (xOff <= 0.05f)
            {
                if (_moveTimer >= _moveInterval)
                {
                    GetNextDestination();
                }
                else
                {
                    _moveTimer += Time.deltaTime;
                }
                
                return;
            }
        }

        // localScale.x doubles as direction: with a scale of 1 or -1 the step is _speed times the
        // step time, e.g. 2.0 * 0.02 = 0.04 units.
        var faceDir = transform.localScale.x;

        Vector2 pos = transform.position;

        pos.x += faceDir * _speed * Time.deltaTime;

        transform.position = pos;
    }

    private void CheckFaceDir()
    {
        Vector3 faceDir = transform.localScale;
        float originX = Prisoner_LvRoom.instance.transform.position.x;
        float targetX = originX + _xDestOffset;

        // The 0.12 band on each side keeps the current facing when the destination is close, so
        // the follower does not flip back and forth around it.
        if (targetX > transform.position.x + 0.12f)
        {
            faceDir.x = Mathf.Abs(faceDir.x);
        }
        else if (targetX < transform.position.x - 0.12f)
        {
            faceDir.x = -Mathf.Abs(faceDir.x);
        }

        if (faceDir != transform.localScale)
        {
            transform.localScale = faceDir;
        }
    }

    //地面检查
    private bool CheckGround()
    {
        // The ray starts at the collider's lower-left corner and reaches 0.1 units down; the hit
        // converts to true only when a collider on _whatIsGround is found.
        Vector2 boxPos = _collider.bounds.min; //检测盒位置(左下角）

        return Physics2D.Raycast(boxPos, Vector2.down, 0.1f, _whatIsGround.value);
    }

    //预备跳跃
    public void PrepareJump()
    {
        // One step of time makes _jumpTimer positive, which JumpFixUpdate treats as a pending
        // jump.
        _jumpTimer += Time.deltaTime;
    }

    private void Jump()
    {
        if (CheckGround())
        {
            Vector2 vel = _rigidbody.velocity;
            vel.y += _jumpVelocity;
            _rigidbody.velocity = vel;
        }
    }

    private void CheckBlink()
    {
        if (_blinkTimer >= _blinkInterval)
        {
            Blink();
        }
        else
        {
            _blinkTimer += Time.deltaTime;
        }
    }

    private void Blink()
    {
        _animator.Play(_blinkAnimName);
        _blinkTimer = 0;
        _blinkInterval = Random.Range(_minBlinkInterval, _maxBlinkInterval);
    }
}
