/*
 * Damps the Prisoner of any Player-tagged object its particles hit.
 */
using UnityEngine;

public class WaterParticle : MonoBehaviour {

	void OnParticleCollision(GameObject other)
	{
		if(other.CompareTag("Player"))
		{
			other.GetComponent<Prisoner> ().Damp ();
		}
	}
}
