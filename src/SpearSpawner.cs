/*
 * Spawns a spear at this object's position every _timeInterval seconds of physics time, aimed
 * along _direction at _speed. The timer only advances while _isLoad is clear, and because it is
 * public other code can read or reset it.
 */
using UnityEngine;

public class SpearSpawner:BaseTimeLog
{
    [SerializeField]
    private Spear _spearPrefab;

    /// <summary>
    /// 方向
    /// </summary>
    [SerializeField]
    private Spear.Direction _direction=Spear.Direction.RIGHT;

    /// <summary>
    /// 速度
    /// </summary>
    [SerializeField]
    private float _speed=10;

    [HideInInspector]
    public float timer;

    /// <summary>
    /// 时间间隔
    /// </summary>
    [SerializeField]
    private float _timeInterval=50;


    void FixedUpdate()
    {
        if(_isLoad)
        {
            return;
        }
        ShootFixedUpdate();
    }

    void ShootFixedUpdate()
    {
        // The step that fires resets the timer without adding time; with an interval of 50 and a
        // 0.02 step, it fires one step after 2500 increments.
        if(timer>=_timeInterval)
        {
            Shoot();
            timer=0;
        }
        else
        {
            // Inside FixedUpdate this is the fixed step length.
            timer+=Time.deltaTime;
        }
    }

    /// <summary>
    /// Shoot
    /// </summary>
    void Shoot()
    {
        var spear=Instantiate<Spear>(_spearPrefab);
        spear.Init(_speed,_direction);
        spear.transform.position=transform.position;

        var spearRigidbody2D=spear.GetComponent<Rigidbody2D>();

        Vector3 eulerAngles=Vector3.zero;
        
        // Rotate so the spear's local right points along its travel, and freeze rotation and the
        // crosswise axis so it can only move along its line.
        switch(_direction)
        {
            case Spear.Direction.UP:
                eulerAngles.z=90;
                spearRigidbody2D.constraints=RigidbodyConstraints2D.FreezeRotation|RigidbodyConstraints2D.FreezePositionX;
                break;
            case Spear.Direction.DOWN:
                eulerAngles.z=-90;
                spearRigidbody2D.constraints=RigidbodyConstraints2D.FreezeRotation|RigidbodyConstraints2D.FreezePositionX;
                break;
            case Spear.Direction.LEFT:
                eulerAngles.z=180;
                spearRigidbody2D.constraints=RigidbodyConstraints2D.FreezeRotation|RigidbodyConstraints2D.FreezePositionY;
                break;
            case Spear.Direction.RIGHT:
                eulerAngles.z=0;
                spearRigidbody2D.constraints=RigidbodyConstraints2D.FreezeRotation|RigidbodyConstraints2D.FreezePositionY;
                break;
        }
        spear.transform.eulerAngles=eulerAngles;
    }


}
