/*
 * Moves cloud sprites rightward across the map and destroys them once they pass its right edge.
 * CloudManager places a first batch at random spots in Start, then a coroutine keeps adding clouds
 * at the left edge, more often on bigger maps and in rain. Clouds only queue themselves through
 * RegisterCloud and DeregisterCloud; the manager's Update applies removals, then additions, then
 * calls ProcessUpdate on each live cloud. Both classes take the play area as the map's tile counts
 * times five.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Cloud : MonoBehaviour
{
	[Header("Setup")]
	public int cloudScale;
	public float cloudSpeedMin;
	public float cloudSpeedMax;

	private Transform _cachedTransform;
	private float _xLimit;
    private float _cloudSpeed;

	private SpriteRenderer _spriteRenderer;
	private Vector3 _currPos;

	private void Awake()
	{
		this._cachedTransform = this.transform;
		// A map 40 tiles wide gives a limit of 200.
		this._xLimit = GameData.GetInstance().map.SizeX * 5;
		this._cachedTransform.localScale = new Vector3(this.cloudScale, this.cloudScale);
		this._cachedTransform.rotation = Quaternion.Euler(0f, 0f, Random.Range(-360f, 360f));
		this._spriteRenderer = this.GetComponent<SpriteRenderer>();
		// Integer Range excludes its upper bound, so any sprite from Cloud0 to Cloud50 can be
		// chosen.
		int cloudsMax = Random.Range(0, 51);
		this._spriteRenderer.sprite = Resources.Load<Sprite>("Clouds/Cloud" + cloudsMax.ToString());
		
        this._cloudSpeed = Random.Range(this.cloudSpeedMin, this.cloudSpeedMax);
    }

	public void ProcessUpdate()
	{
		this._currPos = this._cachedTransform.position;
		// A cloud past the limit stays where it is until the manager's next Update destroys it.
		if (this._currPos.x > this._xLimit)
		{
			CloudManager.instance.DeregisterCloud(this);
		}
		else this._cachedTransform.position = new Vector3(this._currPos.x + this._cloudSpeed * Time.deltaTime, this._currPos.y, this._currPos.z);
	}
}

public class CloudManager : MonoBehaviour
{
	public static CloudManager instance;
	
	[Header("Setup")]
	public Transform cloudParent;
	public int timeMinBetweenSpawn;
	public int timeMaxBetweenSpawn;
	public float cloudOpacity;
	[SerializeField]
	private Cloud _cloudPrefab;

	private float _maxX;
	private float _maxY;
	private int _mapSize;

	private bool _disabled;

	private System.Random _random;

	private List<Cloud> _clouds = new List<Cloud>();
	private List<Cloud> _cloudsRemovals = new List<Cloud>();
	private List<Cloud> _cloudsAdditions = new List<Cloud>();

	private void Awake()
    {
		instance = this;

		// Deactivating in Awake keeps Start from running, so no clouds spawn while the setting is
		// off.
		if (!PlayerSettings.GetInstance().ShowClouds)
        {
			gameObject.SetActive(false);
			return;
		}
	}

    private void Start()
    {
		this._random = new System.Random();
		this._maxX = GameData.GetInstance().map.SizeX * 5;
		this._maxY = GameData.GetInstance().map.SizeY * 5;
		this._mapSize = GameData.GetInstance().map.SizeX * GameData.GetInstance().map.SizeY;

		SpawnCloudsOnStart();
		StartCoroutine(this.SpawnClouds());
    }

    private void OnDisable()
    {
		// Deactivation stops the spawning coroutine; this flag lets OnEnable restart it.
		_disabled = true;
    }

    private void OnEnable()
    {
		// The first enable, before Start has run, returns here, and Start launches the coroutine
		// instead.
		if (!_disabled)
			return;

		if (!PlayerSettings.GetInstance().ShowClouds)
		{
			gameObject.SetActive(false);
			return;
		}

		_disabled = false;

		StartCoroutine(this.SpawnClouds());
	}

    private void Update()
    {
		// DESTROY first
		foreach (var cloud in _cloudsRemovals)
		{
			// Applying the queued changes here, outside the loop over _clouds, keeps that list
			// from changing while it is enumerated.
			_clouds.Remove(cloud);
			Destroy(cloud.gameObject);
		}
		_cloudsRemovals.Clear();

		// ADD after
		foreach (var cloud in _cloudsAdditions)
			_clouds.Add(cloud);
		_cloudsAdditions.Clear();

		// UPDATE
		foreach (var cloud in _clouds)
		{
			cloud.ProcessUpdate();
		}
	}

	private void SpawnCloudsOnStart()
    {
		int spawnedCloudsCount;
		// A 100 by 100 map (10000 tiles) seeds 200 clouds in rain and 50 otherwise.
		if (Turns.isRaining)
			spawnedCloudsCount = this._mapSize / 50;
		else spawnedCloudsCount = this._mapSize / 200;

		for (var i = 0; i < spawnedCloudsCount; i++)
		{
			RegisterCloud(Instantiate(this._cloudPrefab, new Vector3(this._random.Next(0, (int)this._maxX), this._random.Next(0, (int)this._maxY), -50), Quaternion.identity, cloudParent));
		}
	}

	public void RegisterCloud(Cloud p_cloud)
    {
		this._cloudsAdditions.Add(p_cloud);
	}
	public void DeregisterCloud(Cloud p_cloud)
    {
		this._cloudsRemovals.Add(p_cloud);
	}

    private IEnumerator SpawnClouds()
    {
        while (true)
        {
			float timeBetweenSpawn = 0;
			if (Turns.isRaining)
			{
				// For example, a 12000-tile map waits 0.3 s between spawns in rain and 0.8 s when
				// dry.
				if (this._mapSize >= 30000)
					timeBetweenSpawn = .1f;
				else if (this._mapSize >= 20000)
					timeBetweenSpawn = .2f;
				else if (this._mapSize >= 10000)
					timeBetweenSpawn = .3f;
				else if (this._mapSize >= 5000)
					timeBetweenSpawn = .4f;
				else timeBetweenSpawn = .5f;
			}
			else
			{
				if (this._mapSize >= 30000)
					timeBetweenSpawn = .6f;
				else if (this._mapSize >= 20000)
					timeBetweenSpawn = .7f;
				else if (this._mapSize >= 10000)
					timeBetweenSpawn = .8f;
				else if (this._mapSize >= 5000)
					timeBetweenSpawn = .9f;
				else timeBetweenSpawn = 3f;
			}

			yield return new WaitForSeconds(timeBetweenSpawn);
			// New clouds start at x 0 and at a random height inside the map.
			RegisterCloud(Instantiate(_cloudPrefab, new Vector3(0, this._random.Next(0, (int)this._maxY), -50), Quaternion.identity, cloudParent));
        }
    }
}
