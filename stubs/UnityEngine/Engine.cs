// A stand-in for the Unity engine: the scene list, the frame loop and the hooks a host uses to
// drive it (load a scene, run a frame, give input, read what was drawn and played).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> scripts = new List<MonoBehaviour>();
		internal static List<GameObject> destroyQueue = new List<GameObject>();
		internal static bool loading;
		internal static List<string> drawn = new List<string>();

		static readonly Dictionary<(Type, string, Type), MethodInfo> methods = new Dictionary<(Type, string, Type), MethodInfo>();
		static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		static int pendingScene = -1;
		static bool quitRequested;

		public static int LoadedLevel { get; private set; }
		public static int FrameCount { get; private set; }
		public static bool Quitted { get; private set; }

		/// <summary>Receives each scene load, sound, URL, error and the quit, as a line.</summary>
		public static Action<string> Report = line => { };
		public static readonly List<Exception> Errors = new List<Exception>();

		// Input and GUI actions that the host queues for the next frame.
		public static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
		public static readonly HashSet<string> ButtonsUp = new HashSet<string>();
		public static readonly HashSet<KeyCode> KeysUp = new HashSet<KeyCode>();
		public static Vector3 Mouse;
		public static readonly List<string> Presses = new List<string>();
		public static readonly Dictionary<string, float> Slides = new Dictionary<string, float>();
		public static readonly HashSet<string> Toggles = new HashSet<string>();
		public static string Typed;

		/// <summary>What the last frame drew, in drawing order, each text once.</summary>
		public static List<string> Screen { get; private set; } = new List<string>();

		public static IReadOnlyList<GameObject> Objects { get { return objects; } }

		public static void Reset()
		{
			objects.Clear();
			scripts.Clear();
			destroyQueue.Clear();
			scenes.Clear();
			Errors.Clear();
			Axes.Clear();
			ButtonsUp.Clear();
			KeysUp.Clear();
			Presses.Clear();
			Slides.Clear();
			Toggles.Clear();
			Typed = null;
			Mouse = Vector3.zero;
			Screen = new List<string>();
			pendingScene = -1;
			quitRequested = Quitted = false;
			FrameCount = 0;
			Time.time = 0;
			UnityEngine.Screen.width = 1024;
			UnityEngine.Screen.height = 768;
			Report = line => { };
		}

		public static void AddScene(string name, Action build)
		{
			scenes.Add(new KeyValuePair<string, Action>(name, build));
		}

		internal static void RequestLoad(string name)
		{
			pendingScene = scenes.FindIndex(s => s.Key == name);
		}

		internal static void RequestLoad(int index)
		{
			pendingScene = index;
		}

		internal static void RequestQuit()
		{
			quitRequested = true;
		}

		/// <summary>
		/// Destroys all but the kept objects, builds the scene, then wakes its scripts in creation
		/// order.
		/// </summary>
		public static void LoadScene(string name)
		{
			int index = scenes.FindIndex(s => s.Key == name);
			foreach (GameObject o in objects)
			{
				if (!Root(o).kept)
				{
					o.destroyed = true;
				}
			}
			Sweep();
			LoadedLevel = index;
			Report("load " + name);
			loading = true;
			scenes[index].Value();
			loading = false;
			foreach (MonoBehaviour script in scripts.ToArray())
			{
				Call(script, "Awake");
			}
		}

		static GameObject Root(GameObject o)
		{
			Transform t = o.transform;
			while (t.parentTransform != null)
			{
				t = t.parentTransform;
			}
			return t.gameObject;
		}

		/// <summary>
		/// Takes an object and its children out of the scene: Find does not see them and their
		/// scripts do not run, but Instantiate copies them into the scene.
		/// </summary>
		public static GameObject Prefab(GameObject root)
		{
			foreach (Transform t in root.GetComponentsInChildren<Transform>())
			{
				t.gameObject.inScene = false;
				objects.Remove(t.gameObject);
				scripts.RemoveAll(s => s.gameObject == t.gameObject);
			}
			return root;
		}

		internal static void Attach(GameObject go, Component component)
		{
			component.gameObject = go;
			go.components.Add(component);
			if (component is MonoBehaviour script && go.inScene)
			{
				scripts.Add(script);
			}
		}

		internal static GameObject Clone(GameObject original)
		{
			Dictionary<object, object> map = new Dictionary<object, object>();
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject copy = CloneTree(original, null, map, pairs);
			foreach (KeyValuePair<Component, Component> pair in pairs)
			{
				if (pair.Value is MonoBehaviour)
				{
					foreach (FieldInfo field in pair.Key.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
					{
						object value = field.GetValue(pair.Key);
						field.SetValue(pair.Value, value != null && map.TryGetValue(value, out object mapped) ? mapped : value);
					}
				}
			}
			return copy;
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = new GameObject(source.name);
			go.layer = source.layer;
			go.transform.parentTransform = parent;
			parent?.children.Add(go.transform);
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			map[source] = go;
			map[source.transform] = go.transform;
			foreach (Component c in source.components)
			{
				if (c is Transform)
				{
					continue;
				}
				Component copy;
				if (c is MonoBehaviour)
				{
					copy = (Component)Activator.CreateInstance(c.GetType());
				}
				else
				{
					copy = c.Copy();
				}
				Attach(go, copy);
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in source.transform.children)
			{
				CloneTree(child.gameObject, go.transform, map, pairs);
			}
			return go;
		}

		internal static void Awaken(GameObject copy)
		{
			foreach (MonoBehaviour script in copy.GetComponentsInChildren<MonoBehaviour>())
			{
				Call(script, "Awake");
			}
		}

		static MethodInfo Find(Type type, string name, Type argument)
		{
			if (!methods.TryGetValue((type, name, argument), out MethodInfo method))
			{
				Type[] arguments = argument == null ? Type.EmptyTypes : new[] { argument };
				for (Type t = type; t != null && method == null; t = t.BaseType)
				{
					method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, arguments, null);
				}
				methods[(type, name, argument)] = method;
			}
			return method;
		}

		/// <summary>
		/// Calls the script's method of that name, private and inherited ones included; false when
		/// it has none. An exception is reported and the run goes on, as in the engine.
		/// </summary>
		internal static bool Call(MonoBehaviour script, string name, object argument = null, Type argumentType = null)
		{
			if (name == "Awake")
			{
				if (script.awoken)
				{
					return true;
				}
				script.awoken = true;
			}
			MethodInfo method = Find(script.GetType(), name, argumentType);
			if (method == null)
			{
				return false;
			}
			try
			{
				method.Invoke(script, argumentType == null ? null : new[] { argument });
			}
			catch (TargetInvocationException e)
			{
				Fail(e.InnerException);
			}
			return true;
		}

		internal static void Fail(Exception e)
		{
			Errors.Add(e);
			Report("error: " + e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n')[0].Trim());
		}

		static bool Alive(MonoBehaviour s)
		{
			return !s.gameObject.destroyed && s.enabled;
		}

		/// <summary>
		/// One frame of 0.02 s: Start, FixedUpdate, physics, Update, due Invoke calls and
		/// coroutines, OnGUI, then destroys and a requested scene load.
		/// </summary>
		public static void Frame()
		{
			FrameCount++;
			Time.time += Time.deltaTime;
			MonoBehaviour[] now = scripts.ToArray();
			foreach (MonoBehaviour s in now)
			{
				if (!s.started && Alive(s))
				{
					s.started = true;
					Call(s, "Start");
				}
			}
			Each(now, "FixedUpdate");
			foreach (GameObject o in objects.ToArray())
			{
				Rigidbody body = o.destroyed ? null : o.GetComponent<Rigidbody>();
				body?.Step();
			}
			Each(now, "Update");
			ButtonsUp.Clear();
			KeysUp.Clear();
			foreach (MonoBehaviour s in now)
			{
				foreach (Routine r in s.routines.ToArray())
				{
					if (Alive(s) && Time.time + 0.0001f >= r.resumeAt)
					{
						if (r.method != null)
						{
							s.routines.Remove(r);
							Call(s, r.method);
						}
						else
						{
							try
							{
								if (!r.Step())
								{
									s.routines.Remove(r);
								}
							}
							catch (Exception e)
							{
								s.routines.Remove(r);
								Fail(e);
							}
						}
					}
				}
			}
			drawn = new List<string>();
			foreach (MonoBehaviour s in now)
			{
				if (Alive(s))
				{
					GUI.tooltip = string.Empty;
					Call(s, "OnGUI");
				}
			}
			foreach (GameObject o in objects)
			{
				GUIText text = o.GetComponent<GUIText>();
				if (text != null && !string.IsNullOrEmpty(text.text))
				{
					drawn.AddRange(text.text.TrimEnd('\n').Split('\n'));
				}
			}
			Screen = Distinct(drawn);
			Presses.Clear();
			Slides.Clear();
			Toggles.Clear();
			Typed = null;
			foreach (GameObject o in destroyQueue)
			{
				foreach (Transform t in o.GetComponentsInChildren<Transform>())
				{
					t.gameObject.destroyed = true;
				}
				o.transform.parentTransform?.children.Remove(o.transform);
			}
			destroyQueue.Clear();
			Sweep();
			if (quitRequested)
			{
				Quit();
			}
			else if (pendingScene >= 0)
			{
				int index = pendingScene;
				pendingScene = -1;
				LoadScene(scenes[index].Key);
			}
		}

		/// <summary>Drops repeats of the text just before, as outlined text draws its text many times.</summary>
		static List<string> Distinct(List<string> texts)
		{
			List<string> once = new List<string>();
			foreach (string text in texts)
			{
				if (once.Count == 0 || once[once.Count - 1] != text)
				{
					once.Add(text);
				}
			}
			return once;
		}

		static void Each(MonoBehaviour[] now, string method)
		{
			foreach (MonoBehaviour s in now)
			{
				if (Alive(s))
				{
					Call(s, method);
				}
			}
		}

		static void Sweep()
		{
			objects.RemoveAll(o => o.destroyed);
			scripts.RemoveAll(s => s.gameObject.destroyed);
		}

		/// <summary>
		/// Closes the window: OnApplicationQuit on every script, then the run ends.
		/// </summary>
		public static void Quit()
		{
			if (!Quitted)
			{
				Each(scripts.ToArray(), "OnApplicationQuit");
				Quitted = true;
				Report("quit");
			}
		}

		/// <summary>A trigger contact: OnTriggerEnter on the object with the other's collider.</summary>
		public static void Touch(GameObject obj, GameObject other)
		{
			foreach (MonoBehaviour s in obj.GetComponents<MonoBehaviour>())
			{
				Call(s, "OnTriggerEnter", other.GetComponent<Collider>(), typeof(Collider));
			}
		}

		/// <summary>A collision: OnCollisionEnter on the object with the other.</summary>
		public static void Hit(GameObject obj, GameObject other)
		{
			foreach (MonoBehaviour s in obj.GetComponents<MonoBehaviour>())
			{
				Call(s, "OnCollisionEnter", new Collision { gameObject = other }, typeof(Collision));
			}
		}
	}
}
