// A stand-in for the Unity engine: objects, components, scripts, transforms and coroutines, only
// as far as the game's scripts use them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Unity's object model reduced to game objects holding component lists, a transform tree and
	/// script coroutines, with scene bookkeeping handed to Engine.
	/// </summary>
	public class Object
	{
		internal bool destroyed;

		public virtual string name { get; set; }

		public static Object Instantiate(Object original)
		{
			// Only a GameObject may be cloned here, and a component throws InvalidCastException;
			// Unity also clones a component's whole object and returns the copied component.
			Transform source = ((GameObject)original).transform;
			return Instantiate(original, source.position, source.rotation);
		}

		/// <summary>
		/// A deep copy of the object and its children, in the scene, with its scripts awake.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject copy = Engine.Clone((GameObject)original);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			Engine.Awaken(copy);
			return copy;
		}

		public static void Destroy(Object obj)
		{
			// Passing a component throws InvalidCastException here, whereas Unity destroys just
			// that component.
			Engine.destroyQueue.Add((GameObject)obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			((GameObject)target).kept = true;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override string ToString()
		{
			// Unity's ToString appends the type in brackets after the name; this stub gives the
			// bare name.
			return name;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool inScene = true;
		internal bool kept;

		public int layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			Engine.Attach(this, transform);
			Engine.objects.Add(this);
		}

		public Transform transform { get; private set; }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public Camera camera { get { return GetComponent<Camera>(); } }

		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		public static GameObject Find(string name)
		{
			// A name with slashes is matched whole here; Unity reads it as a path through the
			// hierarchy.
			return Engine.objects.Find(o => o.name == name && !o.destroyed);
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in components)
			{
				if (c is T found)
				{
					return found;
				}
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			return components.Find(c => c.GetType().Name == type);
		}

		public T[] GetComponents<T>() where T : Component
		{
			List<T> found = new List<T>();
			foreach (Component c in components)
			{
				if (c is T match)
				{
					found.Add(match);
				}
			}
			return found.ToArray();
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> found = new List<T>();
			Collect(transform, found);
			return found.ToArray();
		}

		static void Collect<T>(Transform t, List<T> found) where T : Component
		{
			foreach (Component c in t.gameObject.components)
			{
				if (c is T match)
				{
					found.Add(match);
				}
			}
			foreach (Transform child in t.children)
			{
				Collect(child, found);
			}
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			Engine.Attach(this, component);
			if (component is MonoBehaviour script && inScene && !Engine.loading)
			{
				Engine.Call(script, "Awake");
			}
			return component;
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				if (c is MonoBehaviour script && Engine.Call(script, methodName))
				{
					received = true;
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Engine.Fail(new MissingMethodException(name, methodName));
			}
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform { get { return gameObject.transform; } }

		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		public Light light { get { return GetComponent<Light>(); } }

		public Camera camera { get { return GetComponent<Camera>(); } }

		public GUIText guiText { get { return GetComponent<GUIText>(); } }

		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}

		public Component GetComponent(string type)
		{
			return gameObject.GetComponent(type);
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return gameObject.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return gameObject.GetComponentsInChildren<T>();
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			gameObject.SendMessage(methodName, options);
		}

		/// <summary>
		/// A field-by-field copy for Instantiate, without what the original alone owns.
		/// </summary>
		internal Component Copy()
		{
			Component copy = (Component)MemberwiseClone();
			copy.Cloned();
			return copy;
		}

		internal virtual void Cloned()
		{
		}
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;
		internal readonly List<Routine> routines = new List<Routine>();

		public void StartCoroutine(IEnumerator routine)
		{
			Routine r = new Routine { steps = routine };
			if (r.Step())
			{
				routines.Add(r);
			}
		}

		public void Invoke(string methodName, float time)
		{
			routines.Add(new Routine { method = methodName, resumeAt = Time.time + time });
		}
	}

	internal sealed class Routine
	{
		public IEnumerator steps;
		public string method;
		public float resumeAt;

		/// <summary>
		/// Runs to the next yield; false when the routine has ended.
		/// </summary>
		public bool Step()
		{
			if (!steps.MoveNext())
			{
				return false;
			}
			WaitForSeconds wait = steps.Current as WaitForSeconds;
			resumeAt = Time.time + (wait != null ? wait.seconds : 0.001f);
			return true;
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		/// <summary>
		/// The type is ignored, so AddComponent adds no required components, unlike Unity.
		/// </summary>
		public RequireComponent(Type type)
		{
		}
	}

	public sealed class Transform : Component
	{
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 localPosition;
		internal Quaternion localRotation = Quaternion.identity;

		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				// Only world position is kept; world rotation changes with the new parent, while
				// Unity keeps rotation and scale too.
				Vector3 keep = position;
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
				position = keep;
			}
		}

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition; }
			set { localPosition = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 right { get { return rotation * Vector3.right; } }

		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion turn = Quaternion.AngleAxis(angle, axis);
			position = point + turn * (position - point);
			rotation = turn * rotation;
		}

		public Transform FindChild(string name)
		{
			return children.Find(c => c.gameObject.name == name);
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public int GetChildCount()
		{
			return children.Count;
		}
	}
}
