/*
 * Spear that flies in a straight line in one of four directions, with its velocity set again each
 * physics step, and carries the corpses it hits. SpearSpawner instantiates it, so Awake has
 * already cached the rigidbody, the collider and the "SpearBack" child, and then calls Init with a
 * speed and direction. A corpse that is hit is held by a slider and friction joint pair. While the
 * spear holds a corpse inside a wall, friction is cleared and the speed is scaled by
 * _decelerationCoe. Corpses and walls are released once they are behind the back point along the
 * direction of travel, and the step logic pauses while _isLoad is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class Spear:TransformTimeLog
{
    public enum Direction
    {
        UP,
        DOWN,
        LEFT,
        RIGHT
    }

    [Header("墙面的Layer")]
    [SerializeField]
    private LayerMask _whatIsWall;

    /// <summary>
    /// 速度
    /// </summary>
    float _speed=10f;

    /// <summary>
    /// 方向
    /// </summary>
    Direction _direction;

    Rigidbody2D _rigidbody2D;

    /// <summary>
    /// 长矛后端的位置
    /// </summary>
    Transform _spearBackTransform;

    /// <summary>
    /// 长矛的碰撞体
    /// </summary>
    Collider2D _collider2D;

    /// <summary>
    /// 减速系数
    /// </summary>
    [Header("减速系数")]
    [SerializeField]
    float _decelerationCoe=0.3f;

    /// <summary>
    /// 摩擦力
    /// </summary>
    [Header("摩擦力")]
    [SerializeField]
    float _friction=10f;

    /// <summary>
    /// 滑动关节
    /// </summary>
    List<SliderJoint2D> _sliderJoint2Ds=new List<SliderJoint2D>();

    /// <summary>
    /// 摩擦关节
    /// </summary>
    List<FrictionJoint2D> _frictionJoint2Ds=new List<FrictionJoint2D>();

    /// <summary>
    /// 尸体
    /// </summary>
    List<Corpse> _corpseList=new List<Corpse>();

    /// <summary>
    /// 墙坐标
    /// </summary>
    List<Vector2> _wallPosList=new List<Vector2>();

    /// <summary>
    /// 墙碰撞体
    /// </summary>
    List<Collider2D> _wallColliderList=new List<Collider2D>();

    #region Init

    protected override void Awake()
    {
        base.Awake();
        Init();
    }


    /// <summary>
    /// Sets only the speed and direction; the parameterless Init has already run from Awake.
    /// </summary>
    public void Init(float speed,Direction direction)
    {
        _speed=speed;
        _direction=direction;
    }
    void Init()
    {
        _rigidbody2D=GetComponent<Rigidbody2D>();

        _spearBackTransform=transform.Find("SpearBack");

        _collider2D=GetComponent<Collider2D>();
    }
    #endregion

    #region FixedUpdate
    void FixedUpdate()
    {
        if(_isLoad)
        {
            return;
        }

        SpeedFixedUpdate();
        FallOffFixedUpdate();
        ThroughWallFixedUpdate();
    }

    /// <summary>
    /// 速度更新
    /// </summary>
    void SpeedFixedUpdate()
    {
        // RIGHT is also used for any value outside the four cases.
        Vector2 direction=Vector2.right;

        switch(_direction)
        {
            case Direction.UP:
                direction=Vector2.up;
                break;
            case Direction.DOWN:
                direction=Vector2.down;
                break;
            case Direction.LEFT:
                direction=Vector2.left;
                break;
            case Direction.RIGHT:
                direction=Vector2.right;
                break;
        }



        // With speed 10 and coefficient 0.3, the spear moves at 3 units per second while it holds
        // a corpse and overlaps a wall.
        if(_sliderJoint2Ds.Count!=0&&_wallPosList.Count!=0)
        {  
            // Friction is written on every step here, with no check of the first joint.
            for(int i=0;i<_frictionJoint2Ds.Count;i++)
            {
                _frictionJoint2Ds[i].maxForce=0;
            }

            _rigidbody2D.velocity=_speed*_decelerationCoe*direction;
        }
        else
        {
            for(int i=0;i<_frictionJoint2Ds.Count;i++)
            {
                _frictionJoint2Ds[i].maxForce=_friction;
            }

            // Velocity is set again each step, so a change from a collision lasts at most one step
            // while not loading.
            _rigidbody2D.velocity=_speed*direction;
        }
    }

    /// <summary>
    /// 脱落更新
    /// </summary>
    void FallOffFixedUpdate()
    {
        Vector2 spearPos=_spearBackTransform.position;

        for(int i=_corpseList.Count-1;i>=0;i--)
        {
            Vector2 corpsePos=_corpseList[i].transform.position;

            bool isFallOff=false;

            // What counts as behind depends on travel: for RIGHT, a corpse whose x is less than
            // the back point's x has been passed, and the other cases mirror this.
            switch(_direction)
            {
                case Direction.UP:
                    isFallOff=corpsePos.y<spearPos.y;
                    break;
                case Direction.DOWN:
                    isFallOff=corpsePos.y>spearPos.y;
                    break;
                case Direction.LEFT:
                    isFallOff=corpsePos.x>spearPos.x;
                    break;
                case Direction.RIGHT:
                    isFallOff=corpsePos.x<spearPos.x;
                    break;
            }

            if(isFallOff)
            {
                DeleteJoint(i);
            }
        }
    }

    void ThroughWallFixedUpdate()
    {
        Vector2 spearPos=_spearBackTransform.position;

        for(int i=_wallPosList.Count-1;i>=0;i--)
        {
            Vector2 wallPos=_wallPosList[i];
            bool isThroughOutWall=false;
            // Same test as for corpses, using the averaged wall contact point.
            switch(_direction)
            {
                case Direction.UP:
                    isThroughOutWall=wallPos.y<spearPos.y;
                    break;
                case Direction.DOWN:
                    isThroughOutWall=wallPos.y>spearPos.y;
                    break;
                case Direction.LEFT:
                    isThroughOutWall=wallPos.x>spearPos.x;
                    break;
                case Direction.RIGHT:
                    isThroughOutWall=wallPos.x<spearPos.x;
                    break;
            }

            if(isThroughOutWall)
            {
                ThroughOutWall(i);
            }
        }

    }
    #endregion

    #region Collision
    /// <summary>    
    /// 碰撞
    /// </summary>
    /// <param name="collision2D"></param>
    void OnCollisionEnter2D(Collision2D collision2D)
    {
        // 碰到墙穿过更新
        if((((int)_whatIsWall>>collision2D.gameObject.layer)&1)==1)
        {
            ThroughIntoWall(collision2D);
        }


        // 碰到尸体
        if(collision2D.gameObject.tag=="Corpse")
        {
            var tempCorpse=collision2D.gameObject.GetComponent<Corpse>();
            // A tagged object without a Corpse component is ignored.
            if(tempCorpse)
            {
                CollisionWithCorpse(tempCorpse);
            }
        }
    }

    void CollisionWithCorpse(Corpse corpse)
    {
        var tempRigidbody2D=corpse.rigidbody2D;
        // A corpse whose body is already joined is skipped.
        for(int i=0;i<_sliderJoint2Ds.Count;i++)
        {
            if(_sliderJoint2Ds[i].connectedBody==tempRigidbody2D)
            {
                return;
            }
        }

        // Added to all three parallel lists together; InitJoint reads the last entries.
        _corpseList.Add(corpse);
        _sliderJoint2Ds.Add(this.gameObject.AddComponent<SliderJoint2D>());
        _frictionJoint2Ds.Add(this.gameObject.AddComponent<FrictionJoint2D>());
        InitJoint(tempRigidbody2D);
    }

    /// <summary>
    /// 初始化关节
    /// </summary>
    /// <param name="rigidbody2D"></param>
    private void InitJoint(Rigidbody2D rigidbody2D)
    {
        SliderJoint2D sliderJoint2D=_sliderJoint2Ds[_sliderJoint2Ds.Count-1];
        FrictionJoint2D frictionJoint2D=_frictionJoint2Ds[_frictionJoint2Ds.Count-1];

        // The slide angle is fixed at 0 instead of being read from the current placement, and the
        // connected anchor is taken from where the corpse is at this moment.
        sliderJoint2D.connectedBody=rigidbody2D;
        sliderJoint2D.autoConfigureAngle=false;
        sliderJoint2D.autoConfigureConnectedAnchor=true;
        sliderJoint2D.angle=0;

        frictionJoint2D.connectedBody=rigidbody2D;
        frictionJoint2D.maxForce=_friction;
    }

    /// <summary>
    /// 关节删除
    /// </summary>
    /// <param name="i"></param>
    private void DeleteJoint(int i)
    {
        // Removes the same index from all three lists and destroys both joints.
        _corpseList.RemoveAt(i);
        Destroy(_sliderJoint2Ds[i]);
        Destroy(_frictionJoint2Ds[i]);
        _sliderJoint2Ds.RemoveAt(i);
        _frictionJoint2Ds.RemoveAt(i);
    }

    void ThroughIntoWall(Collision2D collision2D)
    {
        Debug.Log("ThroughIntoWall "+Time.frameCount);

        var contactPoints=collision2D.contacts;

        // Needs at least one contact; pairwise averaging gives later points more weight, so y
        // values 0, 4 and 8 give 2, then 5.
        Vector2 wallPos=contactPoints[0].point;

        for(int i=1;i<contactPoints.Length;i++)
        {
            var contactPoint=contactPoints[i].point;

            wallPos=new Vector2((contactPoint.x+wallPos.x)/2,(contactPoint.y+wallPos.y)/2);
        }

        _wallPosList.Add(wallPos);
        _wallColliderList.Add(collision2D.collider);
        // Collision with this wall stays off until ThroughOutWall.
        Physics2D.IgnoreCollision(_collider2D,collision2D.collider);

    }

    void ThroughOutWall(int i)
    {
        Debug.Log("ThroughOutWall "+Time.frameCount);
        _wallPosList.RemoveAt(i);

        // Turning collision back on for the passed wall and then ignoring the remaining walls
        // again keeps a collider listed twice ignored until its last entry goes.
        Physics2D.IgnoreCollision(_collider2D,_wallColliderList[i],false);
        _wallColliderList.RemoveAt(i);

        for(int j=0;j<_wallColliderList.Count;j++)
        {
            Physics2D.IgnoreCollision(_collider2D,_wallColliderList[j]);
        }
    }

    #endregion
}
