/*
 * Builds and runs one maze level in a Unity scene. GenerateMapLevel calls InitMap to size and
 * generate the labyrinth and scatter its items. It then samples the map into a terrain heightmap
 * and splat weights, plants trees on wall cells and around the border, spawns wisps, pickups, the
 * portal and the guide, and walks the maze outline to build a wall collision mesh. Spawned objects
 * are recorded in _generatedObjects so KillObjects can remove the level. During play, CheckWisp
 * enforces the common, rare, epic collection order and recolours the indicator, while Glow
 * animates tree emission, the portal and lightning. Awake and Start must run before
 * GenerateMapLevel, and GenerateMapLevel before Glow.
 */
using UnityEngine;
using System.Collections.Generic;
using LabyrinthGenerator;

public class Level : MonoBehaviour 
{
	/// <summary>
	/// Measured in map cells. InitMap gives both the same value, so the maze is square.
	/// </summary>
	public int LevelWidth{get; set;}
	public int LevelHeight{get; set;}

	/// <summary>
	/// World units per map cell. A cell at row r, column c is centred at x = r*25 + 12.5, z = c*25
	/// + 12.5, and the terrain is also this tall.
	/// </summary>
	private const int _spacing = 25;

	/// <summary>
	/// Misc keys registered on the map in InitMap and read back per cell with GetMisc when
	/// spawning. The values 0 to 8 are also the entries of _restrictions.
	/// </summary>
	private readonly int MiscCommonWisp = 0;
	private readonly int MiscRareWisp = 1;
	private readonly int MiscEpicWisp = 2;
	private readonly int MiscTime = 3;
	private readonly int MiscScore = 4;
	private readonly int MiscSpeed = 5;
	private readonly int MiscRare = 6;
	private readonly int MiscGuide = 7;
	private readonly int MiscExit = 8;

	/// <summary>
	/// Labyrinth built by InitMap and replaced on every GenerateMapLevel call.
	/// </summary>
	private LabyrinthGenerator.IMap map;

	public VegetationEnvironment[] environments;

	public GameObject guide;
	public GameObject timeItem;
	public GameObject scoreItem;
	public GameObject speedItem;
	public GameObject rareItem;
	public GameObject portalItem;

	public Camera mainCamera;

	public Material greenMaterial;
	public Material redMaterial;
	public Material blueMaterial;
	public Material completedMaterial;

	/// <summary>
	/// Holds everything GenerateObject spawns, plus the terrain and collision object, so
	/// KillObjects can destroy a whole level.
	/// </summary>
	private List<GameObject> _generatedObjects;
	/// <summary>
	/// Emissive wall-tree materials pulsed by Glow. _matDirections holds, per material, true while
	/// its factor is rising.
	/// </summary>
	private List<Material> _treeMaterials;
	private Dictionary<Material, bool> _matDirections;
	/// <summary>
	/// Set at the end of GenerateMapLevel. Glow reads these only when called with completed true.
	/// </summary>
	private Material _portalMaterial;
	private bool _portalDirection;
	private Light _portalLight;

	public Light terrainLight;

	public Texture2D borderTexture;
	
	/// <summary>
	/// The same list of all nine misc keys is passed to every LevelItemGenerator call in InitMap.
	/// </summary>
	private List<int> _restrictions;

	/// <summary>
	/// Heightmap and alphamap resolution, chosen in InitMap from LevelWidth.
	/// </summary>
	private int _mapSize;
	
	/// <summary>
	/// Scratch position for GenerateObject. Vector3 is a struct, so each Instantiate call receives
	/// its own copy.
	/// </summary>
	private Vector3 _reusableVector;

	//weather
	private bool _isRaining;
	/// <summary>
	/// Measures time since the last flash. Glow compares its Difference against _lightningTimeout.
	/// </summary>
	private QuickTimer _lightningTimer;
	public Light lightningLight;
	private float _lightningTimeout;

	//global state
	private Stats stats;

	public GameObject portal;

	//sounds
	AudioSource _windSource;
	AudioSource _rainSource;
	AudioSource _frogsSource;

	public void Awake()
	{
		// Scene objects are looked up by name, so StatsObject, Wind, Rain and Frogs must exist
		// when Awake runs.
		this.stats = GameObject.Find("StatsObject").GetComponent<Stats>();

		this._windSource = GameObject.Find("Wind").GetComponent<AudioSource>();
		this._rainSource = GameObject.Find("Rain").GetComponent<AudioSource>();
		this._frogsSource = GameObject.Find("Frogs").GetComponent<AudioSource>();
	}

	// Use this for initialization
	public void Start () 
	{
		// Built once here and reused for every map, so InitMap must run after Start.
		this._restrictions = new List<int>();
		this._restrictions.Add(this.MiscGuide);
		this._restrictions.Add(this.MiscCommonWisp);
		this._restrictions.Add(this.MiscRareWisp);
		this._restrictions.Add(this.MiscEpicWisp);
		this._restrictions.Add(this.MiscTime);
		this._restrictions.Add(this.MiscSpeed);
		this._restrictions.Add(this.MiscScore);
		this._restrictions.Add(this.MiscRare);
		this._restrictions.Add(this.MiscExit);

		this._generatedObjects = new List<GameObject>();
		this._treeMaterials = new List<Material>();
		this._matDirections = new Dictionary<Material, bool>();

		this._reusableVector = new Vector3();
		
		this._lightningTimer = new QuickTimer();
		// Lightning stays dark and off until Glow triggers a flash during rain.
		this.lightningLight.intensity = 0.0f;
		this.lightningLight.enabled = false;
		this._isRaining = false;
	}

	/// <summary>
	/// Sizes the maze from stats, generates it, places every misc item layer by layer and picks the
	/// terrain resolution. The order matters: the guide and exit go first, then the wisps, then the
	/// pickups.
	/// </summary>
	void InitMap()
	{
		// Width grows by one road-size step every LevelIncreaseStep levels, using integer
		// division. Example: LevelRoadSize 3 at level 0 gives 1 + 8*3 = 25 cells, and
		// MaxDirectionCounter below becomes 24/3/3 = 2.
		this.LevelWidth = 1 + (8 + this.stats.CurrentLevel / this.stats.LevelIncreaseStep) * this.stats.LevelRoadSize;
		this.LevelHeight = this.LevelWidth;

		this.map = MapFactory.CreateMap(MapType.Explorer);

        this.map.GenerateMap(new ExplorerMapGenerator
            {
                Width = this.LevelWidth, 
                Height = this.LevelHeight, 
                ChunkSize = this.stats.LevelRoadSize,
                MaxDirectionCounter = (this.LevelWidth - 1) / this.stats.LevelRoadSize / 3
            }
        );
		
		// The third argument groups keys into layers: guide 0, wisps 1, pickups 2 and exit 3. Each
		// later generator call targets one of these layers.
		this.map.AddMiscKey(this.MiscGuide, false, 0);
		this.map.AddMiscKey(this.MiscCommonWisp, false, 1);
		this.map.AddMiscKey(this.MiscRareWisp, false, 1);
		this.map.AddMiscKey(this.MiscEpicWisp, false, 1);
		this.map.AddMiscKey(this.MiscTime, false, 2);
		this.map.AddMiscKey(this.MiscSpeed, false, 2);
		this.map.AddMiscKey(this.MiscScore, false, 2);
		this.map.AddMiscKey(this.MiscRare, false, 2);
		this.map.AddMiscKey(this.MiscExit, false, 3);
		
		// Resets the per-tier counters CheckWisp works from, for the new level.
		this._commonWispCount = this.stats.CommonWispCount;
		this._rareWispCount = this.stats.RareWispCount;
		this._epicWispCount = this.stats.EpicWispCount;

		// One generator object is mutated and reused. The guide and the exit each get one item in
		// a single 1x1 chunk.
		var levelItemGenerator = new LevelItemGenerator
            {
                ChunkHeightCount = 1,
                ChunkWidthCount = 1,
                Item = this.MiscGuide,
                Layer = 0,
                MaxCountPerChunk = 1,
                Restrictions = this._restrictions,
                TotalItemsCount = 1
            };

		this.map.GenerateLevelItems(levelItemGenerator);

        levelItemGenerator.Item = this.MiscExit;
        levelItemGenerator.Layer = 3;

        this.map.GenerateLevelItems(levelItemGenerator);

		// Wisps spread over a grid of chunks about 7 cells wide. With a 25-wide map, 25/7 = 3
		// gives 9 chunks, and 10 common wisps then allow 10/9 + 1 = 2 per chunk.
		levelItemGenerator.ChunkHeightCount = this.LevelHeight / 7;
		levelItemGenerator.ChunkWidthCount = this.LevelWidth / 7;
		levelItemGenerator.Layer = 1;
		levelItemGenerator.Item = this.MiscCommonWisp;
		levelItemGenerator.TotalItemsCount = this.stats.CommonWispCount;
		levelItemGenerator.MaxCountPerChunk = levelItemGenerator.TotalItemsCount / (levelItemGenerator.ChunkHeightCount * levelItemGenerator.ChunkWidthCount) + 1;

        this.map.GenerateLevelItems(levelItemGenerator);

		// The cap counts every wisp already on layer 1, so each tier's cap covers the tiers placed
		// before it too; otherwise the later tiers find the chunks full.
		levelItemGenerator.Item = this.MiscRareWisp;
		levelItemGenerator.TotalItemsCount = this.stats.RareWispCount;
		levelItemGenerator.MaxCountPerChunk = (this.stats.CommonWispCount + levelItemGenerator.TotalItemsCount) / (levelItemGenerator.ChunkHeightCount * levelItemGenerator.ChunkWidthCount) + 1;

        this.map.GenerateLevelItems(levelItemGenerator);

		levelItemGenerator.Item = this.MiscEpicWisp;
		levelItemGenerator.TotalItemsCount = this.stats.EpicWispCount;
		// The epic cap uses stats.WispCount in the same formula.
		levelItemGenerator.MaxCountPerChunk = this.stats.WispCount / (levelItemGenerator.ChunkHeightCount * levelItemGenerator.ChunkWidthCount) + 1;

        this.map.GenerateLevelItems(levelItemGenerator);

		// Pickups use a 2x2 chunk grid with one of each. These chunk settings carry over to every
		// pickup call below.
		levelItemGenerator.ChunkHeightCount = 2;
		levelItemGenerator.ChunkWidthCount = 2;
		levelItemGenerator.Layer = 2;
		levelItemGenerator.MaxCountPerChunk = 1;
		levelItemGenerator.TotalItemsCount = 1;
		levelItemGenerator.Item = this.MiscTime;

        this.map.GenerateLevelItems(levelItemGenerator);

		levelItemGenerator.Item = this.MiscSpeed;

        this.map.GenerateLevelItems(levelItemGenerator);

		levelItemGenerator.Item = this.MiscScore;

        this.map.GenerateLevelItems(levelItemGenerator);

		// No rare-item slot is placed on level 0. Later levels get one, which GenerateMapLevel
		// then spawns only by chance.
		if(this.stats.CurrentLevel != 0)
		{
			levelItemGenerator.Item = this.MiscRare;

            this.map.GenerateLevelItems(levelItemGenerator);
		}

		// Heightmap resolution doubles with width bands: a width of 25 falls under 32 and gives
		// 128. Widths of 128 or more match no branch and keep the previous value.
		if(this.LevelWidth < 16)
		{
			this._mapSize = 64;
		}
		else if(this.LevelWidth < 32)
		{
			this._mapSize = 128;
		}
		else if(this.LevelWidth < 64)
		{
			this._mapSize = 256;
		}
		else if(this.LevelWidth < 128)
		{
			this._mapSize = 512;
		}
	}

	/// <summary>
	/// Per-tier counts of wisps still to collect. They are set in InitMap and changed only by
	/// CheckWisp.
	/// </summary>
	private int _commonWispCount;
	private int _rareWispCount;
	private int _epicWispCount;

	/// <summary>
	/// Returns whether a wisp of the given tier may be taken now. follow true decrements that
	/// tier's remaining count, and false gives one back. Commons are always allowed, rares only
	/// once no commons remain, and epics only once neither commons nor rares remain. A refused call
	/// leaves the counts unchanged. Example: with counts 0/2/1, CheckWisp(Rare, true) returns true
	/// and leaves 0/1/1.
	/// </summary>
	public bool CheckWisp(int type, bool follow)
	{
		bool allowed = false;

		switch(type)
		{
			case (int)WispType.Common:
			{
				if(follow)
				{
					this._commonWispCount--;
				}
				else
				{
					this._commonWispCount++;
				}

				allowed = true;

				break;
			}
			case (int)WispType.Rare:
			{
				if(this._commonWispCount > 0)
				{
					allowed = false;
				}
				else
				{
					if(follow)
					{
						this._rareWispCount--;
					}
					else
					{
						this._rareWispCount++;
					}

					allowed = true;
				}

				break;
			}
			case (int)WispType.Epic:
			{
				if(this._rareWispCount > 0 || this._commonWispCount > 0)
				{
					allowed = false;
				}
				else
				{
					if(follow)
					{
						this._epicWispCount--;
					}
					else
					{
						this._epicWispCount++;
					}

					allowed = true;
				}

				break;
			}
		}
		
		//Set background for target indicator
		if(this._commonWispCount > 0)
		{
			GameObject.Find("LevelBackground").renderer.material = this.greenMaterial;
		}
		else if(this._commonWispCount == 0 && this._rareWispCount > 0)
		{
			GameObject.Find("LevelBackground").renderer.material = this.redMaterial;
		}
		else if(this._commonWispCount == 0 && this._rareWispCount == 0 && this._epicWispCount > 0)
		{
			GameObject.Find("LevelBackground").renderer.material = this.blueMaterial;
		}
		else
		{
			GameObject.Find("LevelBackground").renderer.material = this.completedMaterial;
		}

		return allowed;
	}

	/// <summary>
	/// Every spawn goes through here so it lands in _generatedObjects. Rotation starts as identity,
	/// and callers rotate afterwards.
	/// </summary>
	private GameObject GenerateObject(GameObject prefab, string name, float x, float y, float z)
	{
		this._reusableVector.x = x;
		this._reusableVector.y = y;
		this._reusableVector.z = z;

		GameObject generatedObject = (GameObject)Instantiate(prefab, this._reusableVector, Quaternion.identity);
		generatedObject.name = name;

		this._generatedObjects.Add(generatedObject);
		
		return generatedObject;
	}

	/// <summary>
	/// Unity defers Destroy to the end of the frame. The list is cleared so the next level starts
	/// empty.
	/// </summary>
	public void KillObjects()
	{
		foreach(GameObject obj in this._generatedObjects)
		{
			Destroy(obj);
		}

		this._generatedObjects.Clear();
	}

	private GameObject GetRandomTree(VegetationEnvironment environment)
	{
		// Random.Range with int bounds excludes the maximum, so the result is always a valid index
		// of trees.
		return environment.trees[Random.Range(0, environment.trees.GetLength(0))];
	}

	/// <summary>
	/// Children are handled first, then the object itself, so the whole hierarchy ends on the
	/// layer.
	/// </summary>
	private void SetLayerRecursively(GameObject obj, int layer)
	{
		for(int i = 0; i < obj.transform.GetChildCount(); i++)
		{
			SetLayerRecursively(obj.transform.GetChild(i).gameObject, layer);
		}

		obj.layer = layer;
	}


	/// <summary>
	/// Picks a hue in [baseHue, baseHue + maxOffset] and wraps past 360. Example: base 355 with
	/// offset 10 can give 363, which is returned as 3.
	/// </summary>
	private float GetRandomHue(float baseHue, float maxOffset)
	{
		float hue = Random.Range(baseHue, baseHue + maxOffset);

		if(hue > 360.0f)
		{
			hue -= 360.0f;
		}

		return hue;
	}

	/// <summary>
	/// Per-frame animation step scaled by delta. Each tree material's _EmFactor ping-pongs between
	/// 0 and 1 at TreeGlowingSpeed, flipping direction when it clamps at either end.
	/// </summary>
	public void Glow(float delta, bool completed)
	{
		foreach(Material mat in this._treeMaterials)
		{
			bool direction = this._matDirections[mat];
			float factor = mat.GetFloat("_EmFactor");

			if(direction)
			{
				factor += delta * this.stats.TreeGlowingSpeed;

				if(factor > 1.0f)
				{
					factor = 1.0f;
					this._matDirections[mat] = !direction;
				}
			}
			else
			{
				factor -= delta * this.stats.TreeGlowingSpeed;

				if(factor < 0.0f)
				{
					factor = 0.0f;
					this._matDirections[mat] = !direction;
				}
			}

			mat.SetFloat("_EmFactor", factor);
		}

		// The portal pulse runs only when completed. Its floor is 0.3, so the light intensity,
		// factor*2 + 1, stays between 1.6 and 3.
		if(completed)
		{
			float factor = this._portalMaterial.GetFloat("_GlowFactor");

			if(this._portalDirection)
			{
				factor += delta * this.stats.PortalGlowingSpeed;

				if(factor > 1.0f)
				{
					factor = 1.0f;
					this._portalDirection = !this._portalDirection;
				}
			}
			else
			{
				factor -= delta * this.stats.PortalGlowingSpeed;

				if(factor < 0.3f)
				{
					factor = 0.3f;
					this._portalDirection = !this._portalDirection;
				}
			}

			this._portalMaterial.SetFloat("_GlowFactor", factor);
			this._portalLight.intensity = factor * 2.0f + 1.0f;
		}

		// Fires only during rain set up by GenerateMapLevel. Once the timer passes the timeout,
		// the light is enabled, the timer restarts, the next timeout is drawn from 5 to 10, and
		// the fade is handed to GuiBase.FadeLight with random arguments.
		if(this._isRaining && this._lightningTimer.Difference() > this._lightningTimeout)
		{
			this.lightningLight.enabled = true;
			this._lightningTimer.Reset();
			this._lightningTimeout = Random.Range(5.0f, 10.0f);

			StartCoroutine(GuiBase.FadeLight(Random.Range(0.05f, 0.085f), GuiBase.Fade.In, this.lightningLight, 0.0f, Random.Range(1.0f, 2.5f)));
		}
    }

	/// <summary>
	/// Builds the entire level and calls InitMap first. It only appends to _generatedObjects,
	/// _treeMaterials and _matDirections, so objects spawned for an earlier level stay until
	/// KillObjects removes them.
	/// </summary>
	public void GenerateMapLevel()
	{
		this.InitMap();

		// w is half a cell, 12.5: the offset from a cell corner to its centre.
		float w = _spacing / 2.0f;
		float wallHeight = 8.5f;

		// The chosen environment index also decides the weather below.
		int environmentIndex = Random.Range(0, this.environments.GetLength(0));
		VegetationEnvironment environment = this.environments[environmentIndex];
		ColorPair colors = environment.colors[Random.Range(0, environment.colors.GetLength(0))];
		
		float colorHue = new ColorHSV(colors.treeColor).h;

		// The terrain light takes the terrain colour's hue plus up to 10, at saturation 0.5 and
		// value 0.1.
		this.terrainLight.color = new ColorHSV(this.GetRandomHue(new ColorHSV(colors.terrainColor).h, 10.0f), 0.5f, 0.1f).ToColor();

		//determine the spawnpoint
		ICell guidePosition = null;

		// Finds the cell flagged with the guide key, which becomes the guide's spawn point at the
		// end.
		for(int i = 0; i < this.map.Height; i++)
		{
			for(int j = 0; j < this.map.Width; j++)
			{
				if(this.map.Cells[i, j].GetMisc(this.MiscGuide))
				{
					guidePosition = this.map.Cells[i, j];

					break;
				}
			}
		}

		//determine the endpoint
		ICell finishPosition = null;

		//effects
		int outerSpace = 6;

		int woodsLayer = UnityEngine.LayerMask.NameToLayer("Woods");
		int wallsCounter = 0;

		// Weather: each group of environment indices has a 70% chance (Random.Range(0, 100) >= 30)
		// when WeatherOn is set. A hit enables the named effect's emitters and fades its sound in
		// up to the configured volume times MusicVolume.
		if(environmentIndex == 2 || environmentIndex == 3)
		{
			if(Random.Range(0, 100) >= 30 && this.stats.WeatherOn)
			{
				GameObject storm = GameObject.Find("Snow Storm");
				// The effect sits 75 units before the map on x, 140 up, and centred on z: a
				// 25-cell map gives z = 312.5.
				storm.transform.position = new Vector3(- outerSpace / 2.0f * _spacing, 140.0f, this.LevelHeight * _spacing / 2.0f);
				ParticleEmitter[] particleEmitters = storm.GetComponentsInChildren<ParticleEmitter>();
				
				foreach(ParticleEmitter particleEmitter in particleEmitters)
				{
					particleEmitter.enabled = true;
				}

				this._windSource.Play();
				StartCoroutine(GuiBase.FadeAudio(1.0f, GuiBase.Fade.In, this._windSource, 0.0f, this.stats.soundVolumes["wind"] * this.stats.MusicVolume));
			}
		}
		else if(environmentIndex == 4 || environmentIndex == 5)
		{
			if(Random.Range(0, 100) >= 30 && this.stats.WeatherOn)
			{
				GameObject storm = GameObject.Find("Sand Storm");
				storm.transform.position = new Vector3(- outerSpace / 2.0f * _spacing, 140.0f, this.LevelHeight * _spacing / 2.0f);
				ParticleEmitter[] particleEmitters = storm.GetComponentsInChildren<ParticleEmitter>();
				
				foreach(ParticleEmitter particleEmitter in particleEmitters)
				{
					particleEmitter.enabled = true;
				}

				this._windSource.Play();
				StartCoroutine(GuiBase.FadeAudio(1.0f, GuiBase.Fade.In, this._windSource, 0.0f, this.stats.soundVolumes["wind"] * this.stats.MusicVolume));
			}
		}
		else if(environmentIndex == 6 || environmentIndex == 7 || environmentIndex == 11 || environmentIndex == 12)
		{
			if(Random.Range(0, 100) >= 30 && this.stats.WeatherOn)
			{
				GameObject storm = GameObject.Find("Fog");
				storm.transform.position = new Vector3(- outerSpace / 2.0f * _spacing, 60.0f, this.LevelHeight * _spacing / 2.0f);
				ParticleEmitter[] particleEmitters = storm.GetComponentsInChildren<ParticleEmitter>();
				
				foreach(ParticleEmitter particleEmitter in particleEmitters)
				{
					particleEmitter.enabled = true;
				}

				storm = GameObject.Find("Rain Storm");
				particleEmitters = storm.GetComponentsInChildren<ParticleEmitter>();
				
				foreach(ParticleEmitter particleEmitter in particleEmitters)
				{
					particleEmitter.enabled = true;
				}

				this._rainSource.Play();
				StartCoroutine(GuiBase.FadeAudio(1.0f, GuiBase.Fade.In, this._rainSource, 0.0f, this.stats.soundVolumes["rain"] * this.stats.MusicVolume));

				this._isRaining = true;
				this._lightningTimer.Reset();
				this._lightningTimeout = Random.Range(3.0f, 5.0f);

				if(environmentIndex == 11 || environmentIndex == 12)
				{
					this._frogsSource.Play();
					StartCoroutine(GuiBase.FadeAudio(1.0f, GuiBase.Fade.In, this._frogsSource, 0.0f, this.stats.soundVolumes["ambiance"] * this.stats.MusicVolume));
				}
			}
		}
		
		//create terrain
		TerrainData terrainData = new TerrainData();
		terrainData.heightmapResolution = this._mapSize;
		terrainData.size = new Vector3(_spacing * this.LevelWidth, _spacing, _spacing * this.LevelHeight);

		float[,] heights = new float[this._mapSize, this._mapSize];
		// World distance between heightmap samples: width 25 at resolution 128 gives 625/128 ≈
		// 4.88.
		float cellSize = this.LevelWidth * (float)_spacing / this._mapSize;

		// Floor ramps top out at 0.2 of full height, and wall profiles are clamped to no lower
		// than it.
		float lowest = 0.2f;

		for(int i = 0; i < this._mapSize; i++)
		{
			for(int j = 0; j < this._mapSize; j++)
			{
				float x = i * cellSize;
				float y = j * cellSize;
				
				float xIndex = x / _spacing;
				float yIndex = y / _spacing;
				
				// Sample index i picks the cell column and j the row. This matches Unity's
				// heights[z, x] layout and the wall loop below, where a cell's row runs along
				// world x and its column along world z.
				ICell currentCell = this.map.Cells[(int)yIndex, (int)xIndex];

				if(currentCell.IsWall)
				{
					// Shifts to coordinates relative to the cell centre, each within about ±12.5.
					x -= Mathf.Floor(xIndex) * _spacing + w;
					y -= Mathf.Floor(yIndex) * _spacing + w;

					bool horizontalWall = true;
					bool verticalWall = true;

					// The neighbour tested depends on the side of the centre the sample lies on: E
					// for x > 0 and V otherwise, N for y < 0 and S otherwise.
					if((x > 0 && !currentCell.CheckNeighbours(Adj.E)) || (x <= 0 && !currentCell.CheckNeighbours(Adj.V)))
					{
						horizontalWall = false;
					}

					if((y < 0 && !currentCell.CheckNeighbours(Adj.N)) || (y >= 0 && !currentCell.CheckNeighbours(Adj.S)))
					{
						verticalWall = false;
					}

					float dist = 0.0f;
					float max = 0.4f;

					// The wall cross-section is a cosine hump: 0.4 on the centre line and 0 at
					// distance w. Example: dist 6.25 gives 0.4*cos(π/4) ≈ 0.28. With both flags
					// set, the radial distance is used; with one, the distance along that axis.
					if(horizontalWall && verticalWall)
					{
						dist = Mathf.Sqrt(x * x + y * y);
						heights[i, j] = max * Mathf.Cos(dist * Mathf.PI / 2.0f / w);
					}
					else if(horizontalWall && !verticalWall)
					{
						dist = Mathf.Abs(x);
						heights[i, j] = max * Mathf.Cos(dist * Mathf.PI / 2.0f / w);
					}
					else if(!horizontalWall && verticalWall)
					{
						dist = Mathf.Abs(y);
						heights[i, j] = max * Mathf.Cos(dist * Mathf.PI / 2.0f / w);
					}
					else if(!horizontalWall && !verticalWall)
					{
						// With neither flag set, the profile from the smaller offset is kept,
						// which is the taller of the two.
						float dx = max * Mathf.Cos(Mathf.Abs(x) * Mathf.PI / 2.0f / w);
						float dy = max * Mathf.Cos(Mathf.Abs(y) * Mathf.PI / 2.0f / w);

						if(Mathf.Abs(x) > Mathf.Abs(y))
						{
							heights[i, j] = dy;
						}
						else if(Mathf.Abs(x) <= Mathf.Abs(y))
						{
							heights[i, j] = dx;
						}
					}

					// The clamp keeps walls at least as high as the top of the floor ramps, so the
					// two surfaces meet.
					if(heights[i, j] < lowest)
					{
						heights[i, j] = lowest;
					}
				}
				else
				{
					x -= Mathf.Floor(xIndex) * _spacing + w;
					y -= Mathf.Floor(yIndex) * _spacing + w;

					// On floor cells, the same tests raise the ground toward sides flagged by the
					// neighbour checks.
					bool horizontalWall = false;
					bool verticalWall = false;

					if((x > 0 && !currentCell.CheckNeighbours(Adj.E)) || (x <= 0 && !currentCell.CheckNeighbours(Adj.V)))
					{
						horizontalWall = true;
					}

					if((y < 0 && !currentCell.CheckNeighbours(Adj.N)) || (y >= 0 && !currentCell.CheckNeighbours(Adj.S)))
					{
						verticalWall = true;
					}

					float dist = 0.0f;
					float max = lowest;

					if(horizontalWall || verticalWall)
					{
						if(horizontalWall && verticalWall)
						{
							dist = Mathf.Sqrt(x * x + y * y);
						}
						else if(horizontalWall && !verticalWall)
						{
							dist = Mathf.Abs(x);
						}
						else if(!horizontalWall && verticalWall)
						{
							dist = Mathf.Abs(y);
						}

						// Linear ramp from 0 at the centre to 0.2 at distance w: dist 6.25 gives
						// 0.1.
						heights[i, j] = max * dist / w;
					}
					else if(!horizontalWall && !verticalWall)
					{
						// With no side flag, the diagonal neighbour in the sample's quadrant is
						// tested, and the lower of the two axis ramps is used. Samples with x or y
						// exactly zero match no quadrant and stay at 0.
						if(x > 0 && y < 0 && !currentCell.CheckNeighbours(Adj.NE) ||
						   (x > 0 && y > 0 && !currentCell.CheckNeighbours(Adj.SE)) ||
						   (x < 0 && y < 0 && !currentCell.CheckNeighbours(Adj.NV)) ||
						   (x < 0 && y > 0 && !currentCell.CheckNeighbours(Adj.SV)))
						{
							float dx = max * Mathf.Abs(x) / w;
							float dy = max * Mathf.Abs(y) / w;

							if(Mathf.Abs(x) > Mathf.Abs(y))
							{
								heights[i, j] = dy;
							}
							else if(Mathf.Abs(x) <= Mathf.Abs(y))
							{
								heights[i, j] = dx;
							}
						}
					}

					// Adds up to 0.05 of random roughness to every floor sample.
					heights[i, j] += Random.Range(0.0f, 0.05f);
				}

				// The outer ring of samples is forced to 0.9, forming a rim around the whole
				// terrain.
				if(i == 0 || j == 0 || i == this._mapSize - 1 || j == this._mapSize - 1)
				{
					heights[i, j] = 0.9f;
				}
			}
		}
		
		terrainData.SetHeights(0, 0, heights);

		// Three splat layers: the environment's low texture, its high texture, and the border
		// texture tiled at 512.
		SplatPrototype[] splatTextures = new SplatPrototype[3];
		
		splatTextures[0] = new SplatPrototype();
		splatTextures[0].texture = environment.layer0;
		splatTextures[0].tileSize = new Vector2(environment.lowTileSize, environment.lowTileSize);
		
		splatTextures[1] = new SplatPrototype();
		splatTextures[1].texture = environment.layer1;
		splatTextures[1].tileSize = new Vector2(environment.highTileSize, environment.highTileSize);
		
		splatTextures[2] = new SplatPrototype();
		splatTextures[2].texture = this.borderTexture;
		splatTextures[2].tileSize = new Vector2(512, 512);
		
		terrainData.splatPrototypes = splatTextures;
		terrainData.alphamapResolution = this._mapSize;
		
		Vector3 flat = new Vector3(1.0f, 0, 0);
		Vector3 floor = new Vector3(0, 1.0f, 0);
		Vector3 wall = new Vector3(0, 0, 1.0f);
		
		float[,,] weights = new float[terrainData.alphamapResolution, terrainData.alphamapResolution, terrainData.alphamapLayers];
		
		for(int i = 0; i < terrainData.alphamapResolution; i++)
		{
			for(int j = 0; j < terrainData.alphamapResolution; j++)
			{
				float lvl = 0.4f;
				Vector3 normal = floor;
				// GetHeight returns world units, so dividing by the 25-unit terrain height gives 0
				// to 1.
				float normalizedHeight = terrainData.GetHeight(i, j) / _spacing;
				
				// Below 0.4, the weights blend layer 0 into layer 1 as height rises; above it,
				// layer 1 into the border layer. Example: 0.2 gives a lerp t of 0.5, so (0.5, 0.5,
				// 0) normalises to about (0.71, 0.71, 0).
				if(normalizedHeight <= lvl)
				{
					normal = Vector3.Lerp(flat, floor, normalizedHeight / lvl);

					normal.Normalize();
					
					// Alphamaps are indexed [z, x], hence the swapped [j, i].
					weights[j, i, 0] = normal.x;
					weights[j, i, 1] = normal.y;
					weights[j, i, 2] = 0.0f;
				}
				else
				{
					normal = Vector3.Lerp(floor, wall, (normalizedHeight - lvl) / (1.0f - lvl));
					
					normal.Normalize();
					
					weights[j, i, 0] = 0.0f;
					weights[j, i, 1] = normal.y;
					weights[j, i, 2] = normal.z;
				}
			}
		}
		
		terrainData.SetAlphamaps(0, 0, weights);
		
		GameObject terrain = Terrain.CreateTerrainGameObject(terrainData);
		terrain.layer = UnityEngine.LayerMask.NameToLayer("Terrain");
		terrain.transform.position = new Vector3(0.0f, 26.0f, 0.0f);
		
		terrain.name = "Game Terrain";
		terrain.GetComponent<Terrain>().basemapDistance = 2000.0f;
		terrain.GetComponent<Terrain>().heightmapMaximumLOD = 3;
		
		// Recorded so KillObjects removes the terrain too.
		this._generatedObjects.Add(terrain);
		
		//create walls
		for(int i = - outerSpace - 6; i < this.map.Height + outerSpace + 6; i++)
		{
			for(int j = - outerSpace; j < this.map.Width + outerSpace; j++)
			{
				if(i < 0 || i >= this.map.Height || j < 0 || j >= this.map.Width)
				{
					// Border trees stand at random heights of 25 to 35 and are moved to the Woods
					// layer.
					GameObject treeInstance = this.GenerateObject(this.GetRandomTree(environment), "Tree", i * _spacing + w, _spacing * UnityEngine.Random.Range(1.0f, 1.4f), j * _spacing + w);
					this.SetLayerRecursively(treeInstance, woodsLayer);
					
					Renderer[] renderers= treeInstance.GetComponentsInChildren<Renderer>();

					foreach(Renderer renderer in renderers)
					{	
						// Border trees are recoloured to a near-black tint of the tree hue (value
						// 0.02) on a cutout vertex-lit shader. The main texture is saved and
						// restored around the shader change.
						ColorHSV outlineColor = new ColorHSV(this.GetRandomHue(colorHue, 10.0f), 0.8f, 0.02f);
						Texture savedTexture = renderer.material.mainTexture;
						
						renderer.material.shader = Shader.Find("Transparent/Cutout/VertexLit");
						renderer.material.mainTexture = savedTexture;
						renderer.material.SetColor("_Color", outlineColor.ToColor());
						renderer.material.SetColor("_SpecColor", Color.black);
						renderer.material.SetColor("_Emission", outlineColor.ToColor());
					}
					
					// Applies a random spin about the vertical axis, then a tilt within the
					// environment's rotation range about a horizontal axis built from the cos and
					// sin of the same angle value.
					float angle = UnityEngine.Random.Range(0.0f, 359.0f);
					float angleY = UnityEngine.Random.Range(environment.minTreeRotation, environment.maxTreeRotation);
					Vector3 direction = new Vector3(Mathf.Cos(angle), 0.0f, Mathf.Sin(angle));
					
					treeInstance.transform.RotateAround(treeInstance.transform.position, Vector3.up, angle);

					treeInstance.transform.RotateAround(treeInstance.transform.position, direction, angleY);
				}
				else
				{
					ICell currentCell = this.map.Cells[i, j];
					
					// Exit cells get no object here. The last one seen becomes finishPosition,
					// where the portal is placed.
					if(!currentCell.GetMisc(this.MiscExit))
					{
						if(currentCell.IsWall)
						{
							// Counted for sizing the collision mesh below.
							wallsCounter++;

							GameObject treeInstance = this.GenerateObject(this.GetRandomTree(environment), "Wall Tile", i * _spacing + w, environment.treeHeight, j * _spacing + w);

							Renderer[] renderers= treeInstance.GetComponentsInChildren<Renderer>();
							
							foreach(Renderer renderer in renderers)
							{
								// Only materials with an _EmFactor property are tinted, given
								// random emission bounds and a start factor, and registered for
								// Glow with direction true (rising).
								if(renderer.material.HasProperty("_EmFactor"))
								{
									ColorHSV emission = new ColorHSV(this.GetRandomHue(colorHue, 10.0f), 0.2f, 1.0f);
									renderer.material.SetColor("_Color", emission.ToColor());
									
									emission = new ColorHSV(this.GetRandomHue(colorHue, 10.0f), 1.0f, 1.0f);
									renderer.material.SetColor("_SpecColor", emission.ToColor());
									renderer.material.SetFloat("_EmMin", Random.Range(0.0f, 0.1f));
									renderer.material.SetFloat("_EmMax", Random.Range(0.9f, 1.0f));
									renderer.material.SetFloat("_EmFactor", Random.Range(0.0f, 1.0f));
									
									this._treeMaterials.Add(renderer.material);
									this._matDirections.Add(renderer.material, true);
								}
							}
							
							float angle = UnityEngine.Random.Range(0.0f, 359.0f);
							float angleY = UnityEngine.Random.Range(environment.minTreeRotation, environment.maxTreeRotation);
							Vector3 direction = new Vector3(Mathf.Cos(angle), 0.0f, Mathf.Sin(angle));

							treeInstance.transform.RotateAround(treeInstance.transform.position, Vector3.up, angle);
							
							treeInstance.transform.RotateAround(treeInstance.transform.position, direction, angleY);
						}
						else
						{
							// Each floor cell spawns at most one object: the first matching key in
							// this order wins.
							if(currentCell.GetMisc(this.MiscCommonWisp))
							{
                                GameObject commonWispInstance = this.GenerateObject(environment.commonWisp, "CommonWisp", i * _spacing + w, _spacing + wallHeight, j * _spacing + w);

                                commonWispInstance.GetComponent<CharacterWisp>().Type = (int)WispType.Common;
							}
							else if(currentCell.GetMisc(this.MiscRareWisp))
							{
                                GameObject rareWispInstance = this.GenerateObject(environment.rareWisp, "RareWisp", i * _spacing + w, _spacing + wallHeight, j * _spacing + w);

                                rareWispInstance.GetComponent<CharacterWisp>().Type = (int)WispType.Rare;
							}
							else if(currentCell.GetMisc(this.MiscEpicWisp))
							{
                                GameObject epicWispInstance = this.GenerateObject(environment.epicWisp, "EpicWisp", i * _spacing + w, _spacing + wallHeight, j * _spacing + w);

                                epicWispInstance.GetComponent<CharacterWisp>().Type = (int)WispType.Epic;
							}
							else if(currentCell.GetMisc(this.MiscTime))
							{
								this.GenerateObject(this.timeItem, "Time Item", i * _spacing + w, _spacing + wallHeight, j * _spacing + w);
							}
							else if(currentCell.GetMisc(this.MiscScore))
							{
								this.GenerateObject(this.scoreItem, "Score Item", i * _spacing + w, _spacing + wallHeight, j * _spacing + w);
							}
							else if(currentCell.GetMisc(this.MiscSpeed))
							{
								this.GenerateObject(this.speedItem, "Speed Item", i * _spacing + w, _spacing + wallHeight, j * _spacing + w);
							}
							else if(currentCell.GetMisc(this.MiscRare))
							{
								float probAdd = 0.0f;

								if(this.stats.LastLevelCompletion >= 50.0f)
								{
									// The rare item's chance rises with last completion above 50.
									// Example: 80 gives (80 - 50)*2 = 60, so the item spawns when
									// the roll is ≤ 60; at 100 it is certain.
									probAdd = (this.stats.LastLevelCompletion - 50.0f) * 2.0f;
								}

								if(Random.Range(0.0f, 100.0f) <= probAdd)
								{
									this.GenerateObject(this.rareItem, "Rare Item", i * _spacing + w, _spacing + wallHeight, j * _spacing + w);
								}
							}
						}
					}
					else
					{
						finishPosition = currentCell;
					}
				}
			}
		}
		
		// Each of the wallsCounter*4 walk steps writes two vertices, a top at y 100 and a bottom
		// at 0, which fills all wallsCounter*8 slots.
		Vector3[] vertices = new Vector3[wallsCounter * 8];
		int[] indices = new int[wallsCounter * 8];
		
		byte direct = Adj.S;
		Mesh mesh = new Mesh();
		
		// The walk starts at row 1, column 0, heading S.
		ICell mazePosition = this.map.Cells[1, 0];
		int position = 0;
		
		// Wall-following walk. For each heading it tries one turn, then straight on, then the
		// other turn, stepping only where CheckNeighbours is false and the grid edge allows. Each
		// visited cell centre becomes a vertical edge of the ribbon.
		do
		{
			vertices[position * 2] = new Vector3(mazePosition.Row * _spacing + w, 100.0f, mazePosition.Column * _spacing + w);
			vertices[position * 2 + 1] = new Vector3(mazePosition.Row * _spacing + w, 0.0f, mazePosition.Column * _spacing + w);

			bool moved = false;

			if(direct == Adj.S)
			{
				if(!mazePosition.CheckNeighbours(Adj.E) && mazePosition.Column < this.LevelWidth - 1)
				{
					mazePosition = this.map.Cells[mazePosition.Row, mazePosition.Column + 1];
					direct = Adj.E;
					moved = true;
				}
				else if(!mazePosition.CheckNeighbours(Adj.S) && mazePosition.Row < this.LevelHeight - 1 && !moved)
				{
					mazePosition = this.map.Cells[mazePosition.Row + 1, mazePosition.Column];
					direct = Adj.S;
					moved = true;
				}
				else if(!mazePosition.CheckNeighbours(Adj.V) && mazePosition.Column > 0 && !moved)
				{
					mazePosition = this.map.Cells[mazePosition.Row, mazePosition.Column - 1];
					direct = Adj.V;
					moved = true;
				}
			}
			else if(direct == Adj.E)
			{
				if(!mazePosition.CheckNeighbours(Adj.N) && mazePosition.Row > 0)
				{
					mazePosition = this.map.Cells[mazePosition.Row - 1, mazePosition.Column];
					direct = Adj.N;
					moved = true;
				}
				else if(!mazePosition.CheckNeighbours(Adj.E) && mazePosition.Column < this.LevelWidth - 1 && !moved)
				{
					mazePosition = this.map.Cells[mazePosition.Row, mazePosition.Column + 1];
					direct = Adj.E;
					moved = true;
				}
				else if(!mazePosition.CheckNeighbours(Adj.S) && mazePosition.Row < this.LevelHeight - 1 && !moved)
				{
					mazePosition = this.map.Cells[mazePosition.Row + 1, mazePosition.Column];
					direct = Adj.S;
					moved = true;
				}
			}
			else if(direct == Adj.N)
			{
				if(!mazePosition.CheckNeighbours(Adj.V) && mazePosition.Column > 0)
				{
					mazePosition = this.map.Cells[mazePosition.Row, mazePosition.Column - 1];
					direct = Adj.V;
					moved = true;
				}
				else if(!mazePosition.CheckNeighbours(Adj.N) && mazePosition.Row > 0 && !moved)
				{
					mazePosition = this.map.Cells[mazePosition.Row - 1, mazePosition.Column];
					direct = Adj.N;
					moved = true;
				}
				else if(!mazePosition.CheckNeighbours(Adj.E) && mazePosition.Column < this.LevelWidth - 1 && !moved)
				{
					mazePosition = this.map.Cells[mazePosition.Row, mazePosition.Column + 1];
					direct = Adj.E;
					moved = true;
				}
			}
			else if(direct == Adj.V)
			{
				if(!mazePosition.CheckNeighbours(Adj.S) && mazePosition.Row < this.LevelHeight - 1)
				{
					mazePosition = this.map.Cells[mazePosition.Row + 1, mazePosition.Column];
					direct = Adj.S;
					moved = true;
				}
				else if(!mazePosition.CheckNeighbours(Adj.V) && mazePosition.Column > 0 && !moved)
				{
					mazePosition = this.map.Cells[mazePosition.Row, mazePosition.Column - 1];
					direct = Adj.V;
					moved = true;
				}
				else if(!mazePosition.CheckNeighbours(Adj.N) && mazePosition.Row > 0 && !moved)
				{
					mazePosition = this.map.Cells[mazePosition.Row - 1, mazePosition.Column];
					direct = Adj.N;
					moved = true;
				}
			}
			
			// Reverses when no move was possible. If even this fails at a grid edge, the position
			// repeats and the step still counts.
			if(!moved)
			{
				if(mazePosition.Row > 0 && direct == Adj.S)
				{
					mazePosition = this.map.Cells[mazePosition.Row - 1, mazePosition.Column];
					direct = Adj.N;
					moved = true;
				}
				else if(mazePosition.Column > 0 && direct == Adj.E)
				{
					mazePosition = this.map.Cells[mazePosition.Row, mazePosition.Column - 1];
					direct = Adj.V;
					moved = true;
				}
				else if(mazePosition.Row < this.LevelHeight - 1 && direct == Adj.N)
				{
					mazePosition = this.map.Cells[mazePosition.Row + 1, mazePosition.Column];
					direct = Adj.S;
					moved = true;
				}
				else if(mazePosition.Column < this.LevelWidth - 1 && direct == Adj.V)
				{
					mazePosition = this.map.Cells[mazePosition.Row, mazePosition.Column + 1];
					direct = Adj.E;
					moved = true;
				}
			}
			
			position++;
		}while(position < wallsCounter * 4);
		
		// Indices follow vertex order, so the strip joins consecutive top/bottom pairs into one
		// continuous wall ribbon.
		for(int i = 0; i < wallsCounter * 8; i++)
		{
			indices[i] = i;
		}
		
		mesh.vertices = vertices;
		mesh.SetTriangleStrip(indices, 0);
		
		// The mesh goes only into a MeshCollider on the CollisionMesh layer; nothing renders it.
		GameObject collider = new GameObject();
		
		collider.name = "Wall";
		collider.layer = UnityEngine.LayerMask.NameToLayer("CollisionMesh");

		collider.AddComponent<MeshCollider>();
		collider.GetComponent<MeshCollider>().sharedMesh = mesh;
		
		this._generatedObjects.Add(collider);
		
		// Places the portal at the exit cell's centre, 20 up, with its pickup disabled.
		this.portal = this.GenerateObject(this.portalItem, "Portal Item", finishPosition.Row * _spacing + w, 20.0f, finishPosition.Column * _spacing + w);
		this.portal.GetComponent<PickupItem>().IsEnabled = false;

		Renderer[] portalRenderers = this.portal.GetComponentsInChildren<Renderer>();
		
		// If several renderers have _GlowFactor, the last one found is the one Glow animates.
		foreach(Renderer renderer in portalRenderers)
		{
			if(renderer.material.HasProperty("_GlowFactor"))
			{
				this._portalMaterial = renderer.material;
			}
		}

		Light[] lights = this.portal.GetComponentsInChildren<Light>();

		foreach(Light light in lights)
		{
			// The first child light named Point light is the one Glow drives.
			if(light.name == "Point light")
			{
				this._portalLight = light;

				break;
			}
		}

		// The guide is placed at the guide cell's corner rather than its centre, since no w offset
		// is added, and it also becomes stats.Target.
		this.stats.Target = this.GenerateObject(this.guide, "Guide", guidePosition.Row * _spacing, _spacing + wallHeight, guidePosition.Column * _spacing);
	}
}
