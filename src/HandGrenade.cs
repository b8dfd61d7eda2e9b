/*
 * Thrown grenade. Throw frees the rigidbody and starts a countdown, which Update runs only while
 * PlayerManager is not paused. Explode damages living enemies within the radius, scaled from the
 * mission's recommended weapon power, and triggers any GrenadeExplosion it overlaps. It then plays
 * detached effects, dispatches HandGrenadeExploded and destroys the grenade.
 */
using UnityEngine;

public class HandGrenade : MonoBehaviour
{
	public Vector3 angularVelocity;
	public float throwVelocity;
	public float yVelocityBoost;
	public float explosionDelay;
	public float explosionRadius;
	public float damageMultiplier;

	public LayerMask enemyLayers;
	
    public MeshRenderer mesh;
	public ParticleEmitter glow;
	public ParticleEmitter sparks;
	public ParticleSystem smoke;
	public AudioSource audioSource;

	private Rigidbody body;
	private bool thrown;
	private float explosionCountdown;

    private void Awake()
    {
		body = GetComponent<Rigidbody>();
		thrown = false;
		explosionCountdown = 0; 
	}

    public void Update()
    {
		if ( thrown && !UnityHelpers.MonoSingleton<PlayerManager>.instance.paused )
        {
            explosionCountdown -= Time.deltaTime;
			if (explosionCountdown < 0)
				Explode();
        }
    }

	public void Throw(Vector3 direction)
	{
		Vector3 velocity = direction*throwVelocity;
		// The boost is added after scaling, so it lifts every throw by the same amount whatever
		// the direction's length.
		velocity.y += yVelocityBoost;
        body.isKinematic = false;
		body.velocity = velocity;
		body.angularVelocity = angularVelocity;
		thrown = true;
		explosionCountdown = explosionDelay;
	}

	public void Explode()
    {
        // recommended weapon power * multiplier
		float damage = UnityHelpers.MonoSingleton<ChallengeBalance>.instance.currentMission.RecommendedWeaponPower * damageMultiplier;
		// Disabling the component stops Update from counting down any further once the grenade has
		// exploded.
		enabled = false;

        Transform parent = null;
		// Unparenting the effects and audio keeps them alive and playing after the grenade object
		// is destroyed below.
		audioSource.transform.parent = parent;
		smoke.transform.parent = parent;
        sparks.transform.parent = parent;
        glow.transform.parent = parent;
		
        glow.gameObject.SetActive(true);
        sparks.gameObject.SetActive(true);
        smoke.gameObject.SetActive(true);
		glow.emit = true;
		sparks.emit = true;
        smoke.Play();
		audioSource.Play();
        Handheld.Vibrate();

        Collider[] enemyHits = Physics.OverlapSphere( transform.position, explosionRadius, enemyLayers );

        foreach (Collider hit in enemyHits)
        {
			Enemy enemy = hit.gameObject.GetComponent<Enemy>();
			// Dead enemies fall through to the GrenadeExplosion check.
			if (enemy != null && enemy.alive)
			{
				EnemyHitHelpers.HitEnemyLogic(enemy, damage, enemy.transform.position + Vector3.up, null, false);
			}
			else
			{
				GrenadeExplosion grenade = hit.gameObject.GetComponent<GrenadeExplosion>();
				if (grenade != null)
				{
					EnemyHitHelpers.GrenadeHit(grenade.gameObject);
				}
			}
		}

		Evt<Vector3>.Dispatch("HandGrenadeExploded", transform.position);
		Destroy(gameObject);
	}
}
