/*
 * Adds a TrailRenderer in Awake, set up from the public lifetime, start and end widths and
 * material, so a moving bullet leaves a tapering trail.
 */
using UnityEngine;

public class Fx_EnemyBullet : MonoBehaviour 
{
	public float life_time = 0.3f;
	public float start_size = 0.1f;
	public float end_size = 0.01f;
	public float vertex_distance = 6f;
	public Material main_material;
	private TrailRenderer _trail;
	
	private void Init()
	{	
		_trail = gameObject.AddComponent<TrailRenderer>();
		_trail.time = life_time; 
		_trail.startWidth = start_size;
		_trail.endWidth = end_size;
		_trail.material = main_material;
	}

	private void Awake() {
		Init();
	}

}
