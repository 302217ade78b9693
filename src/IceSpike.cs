/*
 * Ice spike that hangs Static until OnTrigger switches it to Dynamic, then pins corpses it hits
 * and passes through walls while falling. Each physics step it drops joints whose corpse was
 * destroyed, slows to a fixed downward speed while it holds a corpse inside a wall, releases
 * corpses above its back point, and re-enables collision with walls whose entry point is now above
 * that point. Each corpse is held by a slider and friction joint pair kept in lists that share
 * indexes with the corpse list, and walls are kept in two parallel lists of the same kind. While
 * _isLoad is set the step logic is skipped and body types are replayed from a stack.
 */
using UnityEngine;
using System.Collections.Generic;

public class IceSpike:TransformTimeLog
{
    [Header("墙面的Layer")]
    [SerializeField]
    private LayerMask _whatIsWall;

    private Transform _spearBackTransform;

    /// <summary>
    /// Awake adds each instance here; this class never removes entries.
    /// </summary>
    public static List<IceSpike> iceSpikesList=new List<IceSpike>();
    #region TimeLog

    /// <summary>
    /// Body type taken by the latest LoadTime; LoadToSaveEvent writes it back to the rigidbody.
    /// </summary>
    RigidbodyType2D _tempBodyType;

    [Header("减慢后的速度")]
    [SerializeField]
    private float _lowerSpeed=1;

    [Header("摩擦力")]
    [SerializeField]
    private float _friction=10;

    List<SliderJoint2D> _sliderJoint2Ds=new List<SliderJoint2D>();

    List<FrictionJoint2D> _frictionJoint2Ds=new List<FrictionJoint2D>();

    List<Corpse> _corpseList=new List<Corpse>();

    List<Vector2> _wallPosList=new List<Vector2>();

    List<Collider2D> _wallColliderList=new List<Collider2D>();

    /// <summary>
    /// Velocity at the end of the last SpeedFixedUpdate, put back in ThroughIntoWall so the
    /// response to hitting a wall does not change the spike's motion.
    /// </summary>
    Vector2 _preVelocity=Vector2.zero;

    /// <summary>
    /// One body type is pushed per SaveTime and LoadTime pops them, newest first.
    /// </summary>
    List<RigidbodyType2D> _bodyTypeList=new List<RigidbodyType2D>();

    public override void SaveTime()
    {
        base.SaveTime();
        _bodyTypeList.Add(this.rigidbody2D.bodyType);
    }

    public override bool LoadTime()
    {
        // No snapshots left, so report that nothing was loaded and leave the state unchanged.
        if(_bodyTypeList.Count==0)
        {
            return false;
        }

        // On the first load after saving, set the flag that stops FixedUpdate and OnTrigger, then
        // raise the switch event once.
        if(!_isLoad)
        {
            _isLoad=true;
            SaveToLoadEvent();
        }

        base.LoadTime();
        // Pop the newest snapshot: saves of Static, Static, Dynamic replay as Dynamic, then
        // Static, then Static.
        _tempBodyType=_bodyTypeList[_bodyTypeList.Count-1];
        _bodyTypeList.RemoveAt(_bodyTypeList.Count-1);
        return true;
    }

    protected override void LoadToSaveEvent()
    {
        base.LoadToSaveEvent();
        this.rigidbody2D.bodyType=_tempBodyType;
    }

    protected override void SaveToLoadEvent()
    {
        base.SaveToLoadEvent();
    }
    #endregion


    #region Init
    protected override void Awake()
    {
        base.Awake();
        Init();
    }

    void Init()
    {
        InitInstance();
        InitComponent();
    }
    void InitInstance()
    {
        iceSpikesList.Add(this);
    }
    void InitComponent()
    {
        this.rigidbody2D=GetComponent<Rigidbody2D>();
        _spearBackTransform=transform.Find("SpearBack");
        this.collider2D=GetComponent<Collider2D>();

        // Starts Static so it stays in place until OnTrigger lets it fall.
        this.rigidbody2D.bodyType=RigidbodyType2D.Static;
    }
    #endregion

    #region FixedUpdate
    void FixedUpdate()
    {
        if(_isLoad)
        {
            return;
        }

        // Destroyed corpses are removed first because FallOffFixedUpdate reads each corpse's
        // transform.
        DeleteNull();
        SpeedFixedUpdate();
        FallOffFixedUpdate();
        ThroughWallFixedUpdate();
    }

    void DeleteNull()
    {
        // Runs backwards so the RemoveAt calls in DeleteJoint do not skip an entry; a destroyed
        // Corpse tests false here.
        for(int i=_corpseList.Count-1;i>=0;i--)
        {
            if(!_corpseList[i])
            {
                DeleteJoint(i);
            }
        }
    }

    void SpeedFixedUpdate()
    {
        // While holding a corpse inside a wall, the friction joints get zero force and the
        // velocity is forced straight down, for example (0,-1) with the default _lowerSpeed of 1.
        if(_sliderJoint2Ds.Count!=0&&_wallPosList.Count!=0)
        {
            // Only the first joint is checked, because all joints are always set to the same force
            // together.
            if(_frictionJoint2Ds.Count>0&&_frictionJoint2Ds[0].maxForce!=0)
            {
                for(int k=0;k<_frictionJoint2Ds.Count;k++)
                {
                    _frictionJoint2Ds[k].maxForce=0;
                }
            }
            this.rigidbody2D.velocity=-_lowerSpeed*Vector2.up;
        }
        else
        {
            // Otherwise every friction joint gets _friction again.
            if(_frictionJoint2Ds.Count>0&&_frictionJoint2Ds[0].maxForce!=_friction)
            {
                for(int k=0;k<_frictionJoint2Ds.Count;k++)
                {
                    _frictionJoint2Ds[k].maxForce=_friction;
                }
            }
        }

        _preVelocity=this.rigidbody2D.velocity;
    }

    void FallOffFixedUpdate()
    {
        // The back end of the spike is the line that corpses and walls must pass before they are
        // released.
        Vector2 spearPos=_spearBackTransform.position;

        for(int i=_corpseList.Count-1;i>=0;i--)
        {
            Vector2 corpsePos=_corpseList[i].transform.position;

            bool isFallOff=false;

            // A corpse is released once it is above the back point, which means the falling spike
            // has slid fully past it.
            isFallOff=corpsePos.y>spearPos.y;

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
            // The averaged contact point is above the back point once the whole spike is below
            // that wall.
            isThroughOutWall=wallPos.y>spearPos.y;

            if(isThroughOutWall)
            {
                ThroughOutWall(i);
            }
        }

    }
    #endregion

    void OnCollisionEnter2D(Collision2D collision2D)
    {
        // Shift the mask right by the layer and test bit 0; for example, layer 8 counts as a wall
        // when mask bit 8 is set.
        if((((int)_whatIsWall>>collision2D.gameObject.layer)&1)==1)
        {
            ThroughIntoWall(collision2D);
        }
        if(collision2D.gameObject.tag=="Corpse")
        {
            var tempCorpse=collision2D.gameObject.GetComponent<Corpse>();
            if(tempCorpse)
            {
                CollisionWithCorpse(tempCorpse);
            }
        }
    }

    void CollisionWithCorpse(Corpse corpse)
    {
        var tempRigidbody2D=corpse.rigidbody2D;
        // A corpse whose body is already joined to this spike is not joined again.
        for(int i=0;i<_sliderJoint2Ds.Count;i++)
        {
            if(_sliderJoint2Ds[i].connectedBody==tempRigidbody2D)
            {
                return;
            }
        }

        _corpseList.Add(corpse);
        // The joints are added together with the corpse so that all three lists share an index;
        // InitJoint configures this last pair.
        _sliderJoint2Ds.Add(this.gameObject.AddComponent<SliderJoint2D>());
        _frictionJoint2Ds.Add(this.gameObject.AddComponent<FrictionJoint2D>());
        InitJoint(tempRigidbody2D);
    }

    private void InitJoint(Rigidbody2D rigidbody2D)
    {
        SliderJoint2D sliderJoint2D=_sliderJoint2Ds[_sliderJoint2Ds.Count-1];
        FrictionJoint2D frictionJoint2D=_frictionJoint2Ds[_frictionJoint2Ds.Count-1];

        // The slide angle is fixed at 0 instead of being derived, and the connected anchor is
        // computed from where the corpse is right now.
        sliderJoint2D.autoConfigureAngle=false;
        sliderJoint2D.connectedBody=rigidbody2D;
        sliderJoint2D.autoConfigureConnectedAnchor=true;
        sliderJoint2D.angle=0;

        frictionJoint2D.connectedBody=rigidbody2D;
        frictionJoint2D.maxForce=_friction;
    }

    private void DeleteJoint(int i)
    {
        // Removes the same index from all three parallel lists and destroys both joint components.
        _corpseList.RemoveAt(i);
        Destroy(_sliderJoint2Ds[i]);
        Destroy(_frictionJoint2Ds[i]);
        _sliderJoint2Ds.RemoveAt(i);
        _frictionJoint2Ds.RemoveAt(i);
    }

    void ThroughIntoWall(Collision2D collision2D)
    {
        var contactPoints=collision2D.contacts;

        // Needs at least one contact. Each later point is averaged with the running result, so
        // later points weigh more: x values 0, 2 and 4 give 1, then 2.5.
        Vector2 wallPos=contactPoints[0].point;

        for(int i=1;i<contactPoints.Length;i++)
        {
            var contactPoint=contactPoints[i].point;

            wallPos=new Vector2((contactPoint.x+wallPos.x)/2,(contactPoint.y+wallPos.y)/2);
        }

        _wallPosList.Add(wallPos);
        _wallColliderList.Add(collision2D.collider);
        // Collision with this wall stays off until ThroughOutWall.
        Physics2D.IgnoreCollision(this.collider2D,collision2D.collider);

        // Restores the speed from before the hit.
        this.rigidbody2D.velocity=_preVelocity;

    }

    void ThroughOutWall(int i)
    {
        _wallPosList.RemoveAt(i);

        // Turns collision back on for the passed wall, then ignores every wall still listed again,
        // so a collider listed twice stays ignored until its last entry is removed.
        Physics2D.IgnoreCollision(this.collider2D,_wallColliderList[i],false);
        _wallColliderList.RemoveAt(i);

        for(int j=0;j<_wallColliderList.Count;j++)
        {
            Physics2D.IgnoreCollision(this.collider2D,_wallColliderList[j]);
        }
    }

    public void OnTrigger()
    {
        if(_isLoad)
        {
            return;
        }

        // Dynamic lets physics move the spike; this does nothing while loading.
        this.rigidbody2D.bodyType=RigidbodyType2D.Dynamic;
    }

    /// <summary>
    /// True when any slider joint on this spike connects to the given body.
    /// </summary>
    public bool HasCorpse(Rigidbody2D rigidbody2D)
    {
        if(_sliderJoint2Ds.Count>0)
        {
            for(int i=0;i<_sliderJoint2Ds.Count;i++)
            {
                if(_sliderJoint2Ds[i].connectedBody==rigidbody2D)
                {
                    return true;
                }
            }
        }
        return false;
    }


}
