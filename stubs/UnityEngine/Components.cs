// A stand-in for the Unity engine: rendering, lights, particles, audio, terrain and physics as
// holders of what is set. Nothing is drawn or played; sounds are reported to the host.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			// Any name gives a new shader in this stub, unlike Unity, which gives null for a
			// shader it cannot find.
			return new Shader { name = name };
		}
	}

	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
		}
	}

	/// <summary>Named floats and colours; GetFloat of an unset name gives 0.</summary>
	public class Material : Object
	{
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public Shader shader;
		public Texture mainTexture;

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			mainTexture = source.mainTexture;
			floats = new Dictionary<string, float>(source.floats);
			colors = new Dictionary<string, Color>(source.colors);
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public bool HasProperty(string propertyName)
		{
			return floats.ContainsKey(propertyName) || colors.ContainsKey(propertyName);
		}

		public float GetFloat(string propertyName)
		{
			return floats.TryGetValue(propertyName, out float value) ? value : 0f;
		}

		public void SetFloat(string propertyName, float value)
		{
			floats[propertyName] = value;
		}

		public Color GetColor(string propertyName)
		{
			return colors.TryGetValue(propertyName, out Color value) ? value : Color.white;
		}

		public void SetColor(string propertyName, Color value)
		{
			colors[propertyName] = value;
		}
	}

	public class Renderer : Component
	{
		bool ownMaterial;

		public bool enabled { get; set; } = true;

		public Material sharedMaterial { get; set; }

		/// <summary>This renderer's own copy of its shared material, made on first access.</summary>
		public Material material
		{
			get
			{
				if (!ownMaterial && sharedMaterial != null)
				{
					sharedMaterial = new Material(sharedMaterial);
					ownMaterial = true;
				}
				return sharedMaterial;
			}
			set
			{
				sharedMaterial = value;
				ownMaterial = false;
			}
		}

		internal override void Cloned()
		{
			ownMaterial = false;
		}
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float range = 10f;
		public float intensity = 1f;
	}

	public class Camera : Behaviour
	{
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public bool orthographic;
		public float orthographicSize = 5f;
		public float farClipPlane = 1000f;

		public static Camera main
		{
			get
			{
				GameObject o = GameObject.Find("Main Camera");
				return o != null ? o.GetComponent<Camera>() : null;
			}
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			// The position is ignored here: the ray starts at the camera and points along its
			// forward axis, unlike Unity, which casts through the given screen point.
			return new Ray(transform.position, transform.forward);
		}
	}

	public class ParticleSystem : Component
	{
		public Color startColor = Color.white;
		public float startSize = 1f;

		public bool isPlaying { get; private set; }

		public int emitted { get; private set; }

		public void Play() { isPlaying = true; }
		public void Pause() { isPlaying = false; }
		public void Stop() { isPlaying = false; }
		public void Emit(int count) { emitted += count; }
	}

	public class ParticleEmitter : Behaviour
	{
		public int emitted { get; private set; }

		public void Emit(int count) { emitted += count; }
	}

	public class AudioClip : Object
	{
	}

	/// <summary>Keeps volume and mute; Play, PlayOneShot and unmuting are reported to the host.</summary>
	public class AudioSource : Behaviour
	{
		bool _mute;

		public AudioClip clip;
		public float volume = 1f;

		public bool mute
		{
			get { return _mute; }
			set
			{
				if (_mute && !value)
				{
					Engine.Report("sound " + name + " unmuted");
				}
				_mute = value;
			}
		}

		public void Play()
		{
			Played(clip, volume);
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			Played(clip, volumeScale);
		}

		void Played(AudioClip played, float level)
		{
			Engine.Report(string.Format(CultureInfo.InvariantCulture, "sound {0} {1} {2:0.###}{3}", name, played != null ? played.name : "-", level, _mute ? " (muted)" : ""));
		}
	}

	public class GUIText : Behaviour
	{
		public string text;
	}

	public class SplatPrototype
	{
		public Texture2D texture;
		public Vector2 tileSize;
	}

	/// <summary>Keeps heights (0..1, scaled by size.y on read) and alphamaps.</summary>
	public class TerrainData : Object
	{
		float[,] heights = new float[0, 0];

		public int heightmapResolution;
		public Vector3 size;
		public SplatPrototype[] splatPrototypes = new SplatPrototype[0];
		public int alphamapResolution;

		public float[,,] alphamaps { get; private set; }

		public int alphamapLayers { get { return splatPrototypes.Length; } }

		public void SetHeights(int xBase, int yBase, float[,] heights)
		{
			// The offsets are ignored here and the whole array is replaced, unlike Unity, which
			// writes the block at xBase, yBase.
			this.heights = heights;
		}

		public float GetHeight(int x, int y)
		{
			return heights[y, x] * size.y;
		}

		public void SetAlphamaps(int x, int y, float[,,] map)
		{
			// As with SetHeights, x and y are ignored and the whole map is replaced, where Unity
			// writes at that offset.
			alphamaps = map;
		}
	}

	public class Terrain : Component
	{
		public TerrainData terrainData;
		public float basemapDistance;
		public int heightmapMaximumLOD;

		public static GameObject CreateTerrainGameObject(TerrainData assignTerrain)
		{
			GameObject terrain = new GameObject("Terrain");
			terrain.AddComponent<Terrain>().terrainData = assignTerrain;
			return terrain;
		}
	}

	public class Mesh : Object
	{
		public Vector3[] vertices;

		public int[] strip { get; private set; }

		public void SetTriangleStrip(int[] triangles, int submesh)
		{
			strip = triangles;
		}
	}

	public class Collider : Component
	{
		public bool isTrigger;
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
	}

	public class Collision
	{
		public GameObject gameObject { get; internal set; }
	}

	public enum ForceMode
	{
		Force,
		Acceleration,
		Impulse,
		VelocityChange
	}

	/// <summary>
	/// Keeps velocity; after FixedUpdate the body moves by its velocity over the step, after drag.
	/// </summary>
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float mass = 1f;
		public float drag;

		public void AddForce(Vector3 force, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Impulse: velocity += force / mass; break;
				case ForceMode.VelocityChange: velocity += force; break;
				case ForceMode.Acceleration: velocity += force * Time.deltaTime; break;
				default: velocity += force / mass * Time.deltaTime; break;
			}
		}

		internal void Step()
		{
			velocity *= Mathf.Clamp01(1f - drag * Time.deltaTime);
			transform.position += velocity * Time.deltaTime;
		}
	}

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
	}

	/// <summary>No colliders are simulated: casts find nothing.</summary>
	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask)
		{
			return false;
		}
	}

	public struct LayerMask
	{
		static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

		/// <summary>The built-in layers, then each new name takes the next free layer.</summary>
		public static int NameToLayer(string layerName)
		{
			// An unknown name gets a new layer in this stub, where Unity returns -1.
			if (!names.Contains(layerName))
			{
				names.Add(layerName);
			}
			return names.IndexOf(layerName);
		}
	}
}
