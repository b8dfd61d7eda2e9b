/*
 * From Start onward, checks its ParticleSystem every frame and destroys the whole GameObject once
 * the system reports it is no longer alive.
 */
using UnityEngine;

public class AutoRemoveParticleSystem : MonoBehaviour
{
	private ParticleSystem _particleSystem;

    public AutoRemoveParticleSystem()
    {
    }

    public void Start()
    {
		_particleSystem = GetComponent<ParticleSystem>();
    }

    public void Update()
    {
        if (!_particleSystem.IsAlive())
        {
            Destroy(gameObject);
        }
    }
}
