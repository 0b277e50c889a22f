/*
 * Base component for scene objects. Awake fetches Stats, and Start fetches AppScript and Level
 * from AppObject, so overrides must call the base methods. SetVisibility toggles every renderer
 * and light under the object.
 */
using UnityEngine;

public class Entity : MonoBehaviour {
	protected AppScript _appComponent;
	protected Level _levelComponent;
	protected Stats stats;

	public bool IsVisible {
		get; set;
	}
	
	public virtual void Awake () {
		stats = GameObject.Find("StatsObject").GetComponent<Stats>();
	}
	
	public virtual void Start () {
		_appComponent = GameObject.Find ("AppObject").GetComponent<AppScript>();
		_levelComponent = GameObject.Find ("AppObject").GetComponent<Level>();
	}
	
	public virtual void Update () {
		
	}

	public void SetVisibility(bool visible) {
		Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
		foreach(Renderer renderer in renderers) {
			renderer.enabled = visible;
		}
		Light[] lights = gameObject.GetComponentsInChildren<Light>();
		foreach(Light light in lights) {
			light.enabled = visible;
		}
	}
}
