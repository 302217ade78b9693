/*
 * Kills the Prisoner on the root of any Player-tagged collider that touches this trigger, both
 * when it enters and on every physics step it stays inside.
 */
using UnityEngine;

public class SpearTop:MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D collider2D)
    {
        if(collider2D.gameObject.tag=="Player")
        {
            // The Player collider may sit on a child object, so the Prisoner is looked up on the
            // hierarchy root.
            var prisoner=collider2D.transform.root.GetComponent<Prisoner>();

            if(prisoner)
            {
                prisoner.DieWithWeapon();
            }
        }
    }

    /// <summary>
    /// Also catches a player who was already overlapping when the trigger appeared.
    /// </summary>
    void OnTriggerStay2D(Collider2D collider2D)
    {
        if(collider2D.gameObject.tag=="Player")
        {
            var prisoner=collider2D.transform.root.GetComponent<Prisoner>();

            if(prisoner)
            {
                prisoner.DieWithWeapon();
            }
        }
    }
}
