/*
 * Makes the linked ice spike fall when a Player-tagged object enters this trigger, if a spike is
 * assigned.
 */
using UnityEngine;

public class IceSpikeTrigger:MonoBehaviour
{
    [SerializeField]
    private IceSpike _iceSpike;

    void OnTriggerEnter2D(Collider2D other)
    {
        if(other.gameObject.tag=="Player")
        {
            if(_iceSpike!=null)
            {
                _iceSpike.OnTrigger();
            }
        }
    }
}
