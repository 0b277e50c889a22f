/*
 * Each frame that the shared stats have a target, the light range and the child particles' start
 * size are set from 10 to 20. The value is the target distance minus 20, divided by
 * MaxSphereDistance; Lerp clamps, so any distance of 20 or less gives 10.
 */
using UnityEngine;

public class DimLight : MonoBehaviour
{
	public Light FireFlyLight;
	private Stats stats;
	private ParticleSystem particles;
	
	public void Awake()
	{
		stats = GameObject.Find("StatsObject").GetComponent<Stats>();
		particles = gameObject.GetComponentInChildren<ParticleSystem>();
	}
	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		if (stats.Target != null)
		{
			float weight = (Vector3.Distance(stats.Target.transform.position, transform.position)-20) / stats.MaxSphereDistance;

			float newRange = Mathf.Lerp(10f, 20f, weight);

			FireFlyLight.range = newRange;
			particles.startSize = newRange;
		}
	}
}
