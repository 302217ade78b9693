/*
 * Runs the prisoner's states on behalf of Prisoner, which passes itself to every call.
 * OnFixedUpdate checks the ground and oxygen, OnUpdate drives the animator, and Move and Jump
 * apply input. The collision and trigger methods track what the prisoner stands on and whether it
 * is in water. Each Die method ends in AfterDie, which asks for the next prisoner, and Spawn is
 * the only way back from DIED. All state lives in _currentState and in fields of the prisoner
 * passed in.
 */
using UnityEngine;

/// <summary>
/// The prisoner's state machine: GROUND and AIR move, jump and check the ground each physics step;
/// DIED and ESCAPE ignore input until the prisoner is spawned again.
/// </summary>
public class StateManager
{
    public enum PrisonerStateEnum
    {
        GROUND, AIR, DIED, ESCAPE
    }

    /// <summary>
    /// Only GROUND and AIR count as alive. The Die methods set DIED, Spawn moves DIED to AIR, and
    /// nothing here leaves ESCAPE.
    /// </summary>
    private PrisonerStateEnum _currentState = PrisonerStateEnum.GROUND;

    // Oxygen lost each second under water.
    private const float LOSE_OXYGEN_PER_SECOND = 10f;

    #region 状态
    public PrisonerStateEnum GetCurrentState()
    {
        return _currentState;
    }

    public void SwitchNewState(Prisoner pri, PrisonerStateEnum newState)
    {
        if (pri.Get_debugState())
        {
            Debug.Log("State: " + _currentState + " -> " + newState);
        }
        // No transition is checked here; callers decide whether a switch is allowed.
        _currentState = newState;
    }

    public void SwitchEscapeState(Prisoner pri)
    {
        SwitchNewState(pri, PrisonerStateEnum.ESCAPE);
    }

    private bool IsAlive()
    {
        return _currentState == PrisonerStateEnum.GROUND || _currentState == PrisonerStateEnum.AIR;
    }
    #endregion

    #region 碰撞
    /// <summary>
    /// An object touched below the prisoner's centre is something it stands on.
    /// </summary>
    public void CollisionEnter2D(Prisoner pri, Collision2D other)
    {
        // Only the first contact is compared. With the collider centre at y 1.0, a floor contact
        // at 0.5 is added to the list, and a wall contact at 1.2 is not.
        if (other.contacts.Length > 0 && other.contacts[0].point.y < pri.collider2D.bounds.center.y)
        {
            if (!pri.StandOnObject.Contains(other.gameObject))
            {
                pri.StandOnObject.Add(other.gameObject);
            }
        }
    }

    public void CollisionStay2D(Prisoner pri, Collision2D other)
    {
    }

    public void CollisionExit2D(Prisoner pri, Collision2D other)
    {
        // Removed on exit whatever side the contact was on.
        pri.StandOnObject.Remove(other.gameObject);
    }

    public void TriggerEnter2D(Prisoner pri, Collider2D other)
    {
        FakeLiquid liquid = other.GetComponent<FakeLiquid>();
        if (liquid)
        {
            pri.EnterWater(liquid);
        }
    }

    public void TriggerStay2D(Prisoner pri, Collider2D other)
    {
    }

    public void TriggerExit2D(Prisoner pri, Collider2D other)
    {
        FakeLiquid liquid = other.GetComponent<FakeLiquid>();
        if (liquid)
        {
            pri.ExitWater(liquid);
        }
    }
    #endregion

    #region 更新
    public void OnFixedUpdate(Prisoner pri)
    {
        if (!IsAlive())
        {
            // Dead or escaped prisoners get no ground check and no oxygen update, and PreVelocity
            // is left as it was.
            return;
        }

        // Computed once before the switch, so both state handlers use the rays cast in this step.
        bool grounded = CheckGrounded(pri);
        switch (_currentState)
        {
            case PrisonerStateEnum.AIR:
                AirFixedUpdate(pri, grounded);
                break;
            case PrisonerStateEnum.GROUND:
                GroundFixedUpdate(pri, grounded);
                break;
        }

        // A fall may have killed it above.
        if (IsAlive())
        {
            OxygenUpdate(pri);
        }

        // Holds the velocity from the end of the last step in which the prisoner was alive.
        pri.PreVelocity = pri.rigidbody2D.velocity;
    }

    public void OnUpdate(Prisoner pri)
    {
        // These animator values are set in every state, not only while alive.
        pri.animator.SetBool("isJump", _currentState == PrisonerStateEnum.AIR);
        pri.animator.SetFloat("Speed", Mathf.Abs(pri.rigidbody2D.velocity.x));
    }

    /// <summary>
    /// Casts down from both bottom corners of the collider, each moved inward by the grounded size
    /// offset, so a prisoner half over an edge still stands; either hit grounds it.
    /// </summary>
    private bool CheckGrounded(Prisoner pri)
    {
        Bounds bounds = pri.collider2D.bounds;
        // With bounds x 0 to 1 and an offset of 0.1, the rays start at -0.1 and 1.1; a negative
        // offset would move them inside the collider.
        pri.raycastLeft = CastDown(pri, bounds.min.x - pri.Get_groundedSizeOff(), bounds.min.y);
        pri.raycastRight = CastDown(pri, bounds.max.x + pri.Get_groundedSizeOff(), bounds.min.y);
        // A RaycastHit2D converts to true only when it hit a collider. Both hits are also kept on
        // the prisoner.
        return pri.raycastLeft || pri.raycastRight;
    }

    private RaycastHit2D CastDown(Prisoner pri, float x, float y)
    {
        return Physics2D.Raycast(new Vector2(x, y), Vector2.down, pri.Get_RaycastDistance(), pri.Get_WhatIsGrounded());
    }

    private void AirFixedUpdate(Prisoner pri, bool grounded)
    {
        Vector2 velocity = pri.rigidbody2D.velocity;

        // Falling too fast: warned once, then the landing kills.
        if (!pri.hasOverSpeed && velocity.y <= -pri.Get_dieVelocity())
        {
            // With a die velocity of 15, a fall at -16 sets the flag and raises OverSpeedEvent
            // once; nothing here clears the flag.
            pri.hasOverSpeed = true;
            pri.OverSpeedEvent();
        }

        // Requiring velocity.y <= 0 stops a jump's first rising steps, while the rays still touch
        // the ground, from counting as a landing.
        if (grounded && velocity.y <= 0f)
        {
            if (pri.hasOverSpeed)
            {
                pri.DieFallen();
                // Returns so that the dead prisoner gets no ground state, friction or land event.
                return;
            }
            SwitchNewState(pri, PrisonerStateEnum.GROUND);
            pri.isJumping = false;
            pri.frictionManager.SetGroundFriction();
            pri.LandEvent();
        }
    }

    private void GroundFixedUpdate(Prisoner pri, bool grounded)
    {
        if (!grounded)
        {
            // Walking off an edge enters AIR without a jump, so isJumping stays false.
            SwitchNewState(pri, PrisonerStateEnum.AIR);
            pri.frictionManager.SetFriction(PrisonerFrictionManager.FrictionState.AIR);
        }
    }

    /// <summary>
    /// Under water the oxygen runs out and the prisoner drowns; out of it the oxygen comes back.
    /// </summary>
    private void OxygenUpdate(Prisoner pri)
    {
        if (pri.Get_isInWater())
        {
            if (pri.oxygenBar)
            {
                pri.oxygenBar.SetActive(true);
            }
            // At 10 per second and a 0.02 second step, oxygen drops by 0.2 per step, so 100 oxygen
            // lasts 10 seconds; Max stops it at zero.
            pri.currOxygen = Mathf.Max(pri.currOxygen - LOSE_OXYGEN_PER_SECOND * Time.deltaTime, 0f);
            if (pri.currOxygen <= 0f)
            {
                pri.DieDrown();
            }
        }
        else if (pri.currOxygen < pri.Get_maxOxygen())
        {
            // Min stops recovery at the maximum, and the bar is hidden only once oxygen is full.
            pri.currOxygen = Mathf.Min(pri.currOxygen + pri.Get_recoverOxygenPerSecond() * Time.deltaTime, pri.Get_maxOxygen());
            if (pri.currOxygen >= pri.Get_maxOxygen() && pri.oxygenBar)
            {
                pri.oxygenBar.SetActive(false);
            }
        }
    }
    #endregion

    #region 移动
    public void Move(Prisoner pri, float h)
    {
        if (!IsAlive())
        {
            return;
        }

        // Horizontal speed comes from input, and the vertical speed is kept: h -1 with speed 5
        // gives x velocity -5.
        pri.rigidbody2D.velocity = new Vector2(h * pri.Get_speed(), pri.rigidbody2D.velocity.y);

        if (h != 0f)
        {
            // Faces the sprite the way it moves.
            Vector3 scale = pri.spriteRenderer.transform.localScale;
            // h -0.3 flips the scale to -|x|. The h != 0 check keeps the last facing when input
            // stops.
            scale.x = Mathf.Abs(scale.x) * Mathf.Sign(h);
            pri.spriteRenderer.transform.localScale = scale;

            // Walk and swim events come only from a moving prisoner on the ground.
            if (_currentState == PrisonerStateEnum.GROUND)
            {
                if (pri.Get_isInWater())
                {
                    pri.SwimEvent();
                }
                else
                {
                    pri.WalkEvent();
                }
            }
        }
    }

    public void Jump(Prisoner pri)
    {
        // Only from GROUND, so there is no jump in the air.
        if (_currentState != PrisonerStateEnum.GROUND)
        {
            return;
        }

        // The jump replaces the vertical speed and keeps the horizontal one.
        pri.rigidbody2D.velocity = new Vector2(pri.rigidbody2D.velocity.x, pri.Get_jumpVelocity());
        pri.isJumping = true;
        SwitchNewState(pri, PrisonerStateEnum.AIR);
        pri.frictionManager.SetFriction(PrisonerFrictionManager.FrictionState.AIR);
        pri.JumpEvent();
    }
    #endregion

    #region 死亡
    public Corpse DieWithWeapon(Prisoner pri)
    {
        // A null result means the death was refused. Callers get no corpse and no state change.
        if (!CanDie(pri))
        {
            return null;
        }
        // DIED is set before AfterDie, so any repeated death call in the same step fails CanDie.
        SwitchNewState(pri, PrisonerStateEnum.DIED);
        pri.DieWeaponEvent();
        return AfterDie(pri, CreateCorpse(pri, Corpse.CorpseState.WEAPON));
    }

    public Corpse DieFrozen(Prisoner pri)
    {
        if (!CanDie(pri))
        {
            return null;
        }
        SwitchNewState(pri, PrisonerStateEnum.DIED);
        pri.DieFrozenEvent();
        return AfterDie(pri, CreateCorpse(pri, Corpse.CorpseState.FROZEN));
    }

    public Corpse DieScalde(Prisoner pri)
    {
        if (!CanDie(pri))
        {
            return null;
        }
        SwitchNewState(pri, PrisonerStateEnum.DIED);
        // Scalde, fire, border and eaten deaths raise no death event of their own here.
        return AfterDie(pri, CreateCorpse(pri, Corpse.CorpseState.SCALDE));
    }

    public Corpse DieFallen(Prisoner pri)
    {
        if (!CanDie(pri))
        {
            return null;
        }
        SwitchNewState(pri, PrisonerStateEnum.DIED);
        pri.DieFallenEvent();
        return AfterDie(pri, CreateCorpse(pri, Corpse.CorpseState.FALLEN));
    }

    public Corpse DieDrown(Prisoner pri)
    {
        if (!CanDie(pri))
        {
            return null;
        }
        SwitchNewState(pri, PrisonerStateEnum.DIED);
        pri.DieDrownEvent();
        return AfterDie(pri, CreateCorpse(pri, Corpse.CorpseState.DROWN));
    }

    /// <summary>
    /// Leaves no corpse.
    /// </summary>
    public Corpse DieBeyondBorder(Prisoner pri)
    {
        if (!CanDie(pri))
        {
            return null;
        }
        SwitchNewState(pri, PrisonerStateEnum.DIED);
        // With no corpse, AfterDie skips the camera's death effect.
        return AfterDie(pri, null);
    }

    /// <summary>
    /// Leaves no corpse.
    /// </summary>
    public Corpse DieEaten(Prisoner pri)
    {
        if (!CanDie(pri))
        {
            return null;
        }
        SwitchNewState(pri, PrisonerStateEnum.DIED);
        return AfterDie(pri, null);
    }

    public Corpse DieFire(Prisoner pri)
    {
        if (!CanDie(pri))
        {
            return null;
        }
        SwitchNewState(pri, PrisonerStateEnum.DIED);
        return AfterDie(pri, CreateCorpse(pri, Corpse.CorpseState.FIRE_RUN));
    }

    /// <summary>
    /// No death while time loads: a rewind does not kill.
    /// </summary>
    private bool CanDie(Prisoner pri)
    {
        TimeManager timeManager = TimeManager.GetInstance();
        // Athanasy blocks every death, and TimeManager may be absent from the scene, so it is
        // checked before use.
        return IsAlive() && !pri.athanasy &&
               !(timeManager && timeManager.GetLoadState() == TimeManager.TimeMode.LOAD);
    }

    private Corpse CreateCorpse(Prisoner pri, Corpse.CorpseState corpseState)
    {
        return pri.CreateCorpse(corpseState, pri.transform.position, pri.transform.localScale,
            pri.transform.eulerAngles, pri.rigidbody2D.velocity);
    }

    /// <summary>
    /// Hides the prisoner, counts the death, tells narration and camera, and opens the door for the
    /// next one.
    /// </summary>
    private Corpse AfterDie(Prisoner pri, Corpse corpse)
    {
        // The prisoner drops its item and hides before the death is counted. PrisonerSpawn comes
        // last, so the next prisoner starts with the count already raised.
        pri.DropItem();
        pri.HidePrisoner();

        LevelManager.GetInstance().AddDeath();
        if (NarratorSystem.GetInstance())
        {
            NarratorSystem.GetInstance().SwitchDeathState();
        }
        if (corpse && ProCameraScript.GetInstance())
        {
            ProCameraScript.GetInstance().StartDeathEffect(corpse.gameObject);
        }

        pri.PrisonerSpawn();
        return corpse;
    }
    #endregion

    #region 出生和逃脱
    public void Spawn(Prisoner pri)
    {
        // A call on a living or escaped prisoner does nothing.
        if (_currentState != PrisonerStateEnum.DIED)
        {
            return;
        }
        // Starting in AIR means the first grounded step lands it, which sets ground friction and
        // raises LandEvent.
        SwitchNewState(pri, PrisonerStateEnum.AIR);
        pri.ShowNewPrisoner();
    }

    /// <summary>
    /// The prisoner goes into the door, hides and the level is complete.
    /// </summary>
    public void Escape(Prisoner pri, Collider2D escapeDoorCollider2D)
    {
        // Dead or already escaped prisoners cannot escape, so the level is completed only once per
        // escape.
        if (!IsAlive())
        {
            return;
        }
        SwitchEscapeState(pri);
        pri.rigidbody2D.velocity = Vector2.zero;
        // Velocity is zeroed and the prisoner snaps to the door before it is hidden.
        pri.transform.position = escapeDoorCollider2D.transform.position;
        pri.HidePrisoner();

        // CompleteLevel saves progress and returns to the hub.
        LevelManager.GetInstance().CompleteLevel();
    }
    #endregion
}
