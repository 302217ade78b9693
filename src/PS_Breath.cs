/*
 * Each frame, keeps a breath particle effect matched to its prisoner: it copies the parent's scale
 * once no particles remain, pauses while the prisoner is in water and resumes afterwards.
 */
using UnityEngine;

public class PS_Breath : MonoBehaviour
{
    ParticleSystem _particleSystem;
    [SerializeField]
    Prisoner prisoner;

    void Awake()
    {
        Init();
    }

    void Init()
    {
        _particleSystem = GetComponent<ParticleSystem>();
    }

    void Update()
    {
        if (_particleSystem.particleCount == 0)
        {
            transform.localScale = transform.parent.localScale;
        }

        if (prisoner.Get_isInWater())
        {
            _particleSystem.Pause();
        }
        else
        {
            if (!_particleSystem.isPlaying)
            {
                _particleSystem.Play();
            }
        }
    }
}
