/*
 * Registers a builder for each scene name. Engine.LoadScene runs the builder and only then calls
 * Awake on the scripts, so every field set here is in place before the scripts wake. Builders
 * create objects with the names and components the scripts look for, and Fill gives each script's
 * unset public art fields a blank placeholder. Objects the game spawns (guide, wisps, pick-ups,
 * portal, tree, stats) are built the same way, turned into prefabs with Engine.Prefab so they
 * leave the scene, and handed to script fields.
 */
using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The engine's part of the scenes: each builds the objects that the scripts find by name or read
/// through a field, with the components they use. Art is a blank placeholder named after its field.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Registration order is the scene index that Engine.LoadedLevel and loading by index use: Logo
	/// is 0 and GameOver is 6.
	/// </summary>
	public static void Register()
	{
		Engine.AddScene("Logo", Logo);
		Engine.AddScene("MainMenu", MainMenu);
		Engine.AddScene("HelpMenu", () => Menu<GuiHelp>());
		Engine.AddScene("OptionsMenu", () => Menu<GuiOptions>());
		Engine.AddScene("CreditsMenu", () => Menu<GuiCredits>());
		Engine.AddScene("GameMap", GameMap);
		Engine.AddScene("GameOver", GameOver);
	}

	/// <summary>
	/// Gives every unset art field (clips, textures, materials, skins, styles) a blank placeholder
	/// named after the field.
	/// </summary>
	static T Fill<T>(T script) where T : MonoBehaviour
	{
		foreach (FieldInfo field in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			// A field that already has a value, such as one set by its initializer, is left as it
			// is; only public instance fields are looked at.
			if (field.GetValue(script) != null)
			{
				continue;
			}
			Type type = field.FieldType;
			if (type == typeof(AudioClip))
			{
				field.SetValue(script, Clip(field.Name));
			}
			else if (type == typeof(AudioClip[]))
			{
				field.SetValue(script, new[] { Clip(field.Name) });
			}
			else if (type == typeof(Texture) || type == typeof(Texture2D))
			{
				field.SetValue(script, Texture(field.Name));
			}
			else if (type == typeof(Material))
			{
				field.SetValue(script, Material(field.Name));
			}
			else if (type == typeof(GUISkin))
			{
				field.SetValue(script, new GUISkin { name = field.Name });
			}
			else if (type == typeof(GUIStyle))
			{
				field.SetValue(script, new GUIStyle());
			}
		}
		return script;
	}

	static AudioClip Clip(string name)
	{
		return new AudioClip { name = name };
	}

	static Texture2D Texture(string name)
	{
		return new Texture2D(1, 1) { name = name };
	}

	static Material Material(string name, params string[] floats)
	{
		// Each named float is set to 0, so the stub Material's HasProperty reports it.
		Material material = new Material(Shader.Find("Diffuse")) { name = name };
		foreach (string property in floats)
		{
			material.SetFloat(property, 0f);
		}
		return material;
	}

	static AudioSource Source(string name, bool muted = false)
	{
		AudioSource source = new GameObject(name).AddComponent<AudioSource>();
		// The clip takes the lower-cased object name, so Menu Music gets a clip named menu music.
		source.clip = Clip(name.ToLowerInvariant());
		source.mute = muted;
		return source;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		// Linking the transform makes the child part of its parent's tree, which Engine.Prefab and
		// Engine.Clone walk.
		child.transform.parent = parent.transform;
		return child;
	}

	static Renderer Renderer(GameObject go, Material material)
	{
		Renderer renderer = go.AddComponent<Renderer>();
		renderer.sharedMaterial = material;
		return renderer;
	}

	static GameObject Camera()
	{
		// The name matters: the stub Camera.main finds the camera by this name.
		GameObject camera = new GameObject("Main Camera");
		camera.AddComponent<Camera>();
		return camera;
	}

	/// <summary>A menu screen: its script, the fade and a source for its clicks.</summary>
	static GameObject Menu<T>() where T : GuiBase, new()
	{
		Camera();
		// The object is named after the script type, e.g. GuiOptions, which is the name Host's
		// list and move commands use.
		GameObject menu = new GameObject(typeof(T).Name);
		Fill(menu.AddComponent<T>());
		menu.AddComponent<CameraFade>();
		menu.AddComponent<AudioSource>();
		return menu;
	}

	static void Logo()
	{
		GameObject camera = Camera();
		camera.AddComponent<GuiLogo>();
		camera.AddComponent<CameraFade>();
	}

	static void MainMenu()
	{
		Camera().AddComponent<CameraLetterbox>();
		GameObject menu = new GameObject("GuiMainMenu");
		GuiMainMenu script = Fill(menu.AddComponent<GuiMainMenu>());
		menu.AddComponent<CameraFade>();
		menu.AddComponent<AudioSource>();
		GameObject stats = new GameObject("StatsObject");
		stats.AddComponent<Stats>();
		// The stats object is built, then taken out of the scene as a prefab for the menu script.
		script.statsPrefab = Engine.Prefab(stats);
		script.musicSource = Source("Menu Music");
	}

	static void GameOver()
	{
		Menu<GuiGameOver>();
		// These sources start muted, and the stub AudioSource reports when a script unmutes one.
		Source("Happy", true);
		Source("Sad", true);
		Source("Gong", true);
	}

	static void GameMap()
	{
		Camera();
		GameObject app = new GameObject("AppObject");
		app.AddComponent<AppScript>();
		Level level = Fill(app.AddComponent<Level>());
		// Camera.main resolves here only because the Main Camera was created at the top of this
		// builder.
		level.mainCamera = global::UnityEngine.Camera.main;
		level.terrainLight = new GameObject("Terrain Light").AddComponent<Light>();
		level.lightningLight = new GameObject("Lightning Light").AddComponent<Light>();

		GameObject gui = new GameObject("GuiObject");
		Fill(gui.AddComponent<GuiHud>());
		gui.AddComponent<AudioSource>();

		GameObject info = new GameObject("Info");
		info.AddComponent<MessageDisplayer>();
		info.AddComponent<GUIText>();

		GameObject sphere = new GameObject("Sphere");
		DimLight dimLight = sphere.AddComponent<DimLight>();
		// The light sits on the same object as DimLight and is handed to it directly.
		dimLight.FireFlyLight = sphere.AddComponent<Light>();
		Child(sphere, "Sphere Glow").AddComponent<ParticleSystem>();
		new GameObject("SphereParticles").AddComponent<ParticleSystem>();

		foreach (string bar in new[] { "TimeProgress", "WispProgress", "ScoreProgress" })
		{
			GameObject plane = new GameObject(bar);
			// Each progress bar gets _CutOff set to 0 through the helper, plus the trail factor
			// and both colours, before PlaneScaler is added.
			Material material = Material(bar, "_CutOff");
			material.SetFloat("_TrailFactor", 0.1f);
			material.SetColor("_Color", Color.white);
			material.SetColor("_SecondaryColor", Color.white);
			Renderer(plane, material);
			plane.AddComponent<PlaneScaler>();
		}
		Renderer(new GameObject("LevelBackground"), Material("LevelBackground"));

		foreach (string storm in new[] { "Snow Storm", "Sand Storm", "Fog", "Rain Storm" })
		{
			// Each storm's particle emitter lives on a child object and starts disabled.
			Child(new GameObject(storm), storm + " Particles").AddComponent<ParticleEmitter>().enabled = false;
		}
		new GameObject("PortalParticles").AddComponent<ParticleSystem>();
		new GameObject("Redeeming System").AddComponent<ParticleEmitter>();
		foreach (string sound in new[] { "Music", "Gong", "Ambiance", "Rain", "Wind", "Frogs", "Happy" })
		{
			Source(sound);
		}
		Source("Hurry", true);
		Source("Clock", true);

		level.guide = Guide();
		level.timeItem = Item<TimePickup>("time item");
		level.scoreItem = Item<ScorePickup>("score item");
		level.speedItem = Item<SpeedPickup>("speed item");
		level.rareItem = Item<RarePickup>("rare item");
		level.portalItem = Portal();
		level.environments = Environments();
	}

	static GameObject Guide()
	{
		GameObject guide = new GameObject("guide");
		Fill(guide.AddComponent<GuideWisp>());
		Rigidbody body = guide.AddComponent<Rigidbody>();
		// With a 0.02 s frame, drag 10 makes the stub Rigidbody keep 1 - 10 × 0.02 = 0.8 of its
		// velocity each frame.
		body.mass = 20f;
		body.drag = 10f;
		guide.AddComponent<Collider>();
		guide.AddComponent<AudioSource>();
		Renderer(Child(guide, "wisp_body"), Material("guide body"));
		Child(guide, "Armor");
		return Engine.Prefab(guide);
	}

	static GameObject Wisp(string name)
	{
		GameObject wisp = new GameObject(name);
		CharacterWisp script = Fill(wisp.AddComponent<CharacterWisp>());
		Rigidbody body = wisp.AddComponent<Rigidbody>();
		body.mass = 10f;
		body.drag = 10f;
		wisp.AddComponent<AudioSource>();
		Renderer(Child(wisp, "wisp_body"), Material(name + " body"));
		Child(wisp, "Point light").AddComponent<Light>();
		Child(wisp, "Explosion").AddComponent<ParticleSystem>();
		GameObject locator = Child(wisp, "Locator");
		// The locator child carries both the particle system given to the script and a renderer
		// with the locator material.
		script.locator = locator.AddComponent<ParticleSystem>();
		Renderer(locator, Material("locator"));
		return Engine.Prefab(wisp);
	}

	static GameObject Item<T>(string name) where T : PickupItem, new()
	{
		GameObject item = new GameObject(name);
		Fill(item.AddComponent<T>());
		item.AddComponent<AudioSource>();
		Renderer(item, Material(name));
		item.AddComponent<Collider>().isTrigger = true;
		return Engine.Prefab(item);
	}

	static GameObject Portal()
	{
		GameObject portal = new GameObject("portal");
		Fill(portal.AddComponent<Portal>());
		Renderer(portal, Material("portal", "_GlowFactor"));
		Child(portal, "Point light").AddComponent<Light>();
		return Engine.Prefab(portal);
	}

	/// <summary>
	/// Thirteen environments: 2 and 3 bring snow, 4 and 5 sand, 6, 7, 11 and 12 rain with fog, 11
	/// and 12 frogs too.
	/// </summary>
	static VegetationEnvironment[] Environments()
	{
		GameObject tree = new GameObject("tree");
		Renderer(tree, Material("tree", "_EmFactor"));
		// The tree leaves the scene as a prefab; the returned root is the same object, so tree
		// still refers to it.
		Engine.Prefab(tree);
		GameObject commonWisp = Wisp("common wisp");
		GameObject rareWisp = Wisp("rare wisp");
		GameObject epicWisp = Wisp("epic wisp");
		// All 13 environments share the tree, the one colour pair and the three wisp prefabs; only
		// the layer textures are new for each.
		VegetationEnvironment[] environments = new VegetationEnvironment[13];
		for (int i = 0; i < environments.Length; i++)
		{
			environments[i] = new VegetationEnvironment
			{
				trees = new[] { tree },
				layer0 = Texture("layer0"),
				layer1 = Texture("layer1"),
				colors = new[] { new ColorPair { treeColor = new Color(0.2f, 0.8f, 0.3f), terrainColor = new Color(0.5f, 0.35f, 0.2f) } },
				commonWisp = commonWisp,
				rareWisp = rareWisp,
				epicWisp = epicWisp
			};
		}
		return environments;
	}
}
