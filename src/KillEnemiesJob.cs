/*
 * Runs a kill-enemies quest step. Enemies are spawned from child spawn points once the
 * Player-tagged object comes within range, and they are ordered to attack when the player gets
 * closer. Update runs about once a second. It drops enemies that are destroyed or have lost their
 * AICharacter, respawns one enemy per loss when _loopSpawn is set, and completes the parent
 * BaseQuest once the list is empty. OnDestroy schedules the removal of any enemies still alive.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;

public class KillEnemiesJob : MonoBehaviour {

	[SerializeField] bool _loopSpawn;
	[SerializeField] float _timeForDestroyAfterEnd = 3;
	[SerializeField]
	public float _distanceAttake = 20;
	[SerializeField]
	public float _distanceSpawnEnemies = 100;
	[SerializeField] bool ifKillAllFinish = true;
	private List<Transform> _enems = new List<Transform>();
	[SerializeField]  List<EnemyItem> enemies;
	private Transform _player;
	private BaseQuest _baseQuest;
	private bool _init;
	private float _timeStamp;
	private float _interval = 1;
	/// <summary>
	/// Stays true until the player first comes within _distanceSpawnEnemies; while it is true,
	/// Update does nothing after the distance check.
	/// </summary>
	private bool _waitMainCharacters = true;

	[SerializeField]
	public UnityEvent _OnSpawnAllEnemies;

	public List<Transform> Enems
	{
		get{ return _enems;}
	}

	/// <summary>
	/// When ifKillAllFinish is set and _loopSpawn is not, this returns the number of enemies with
	/// health above zero. In any other case it calls SpawnBots(true) once for each living enemy and
	/// returns 0. Iterating over ToArray lets those spawns add to _enems without breaking the loop.
	/// </summary>
	public int CountEnemes{
		get{
			if (_enems != null) {
				int countAlive = 0;
				foreach (var enem in _enems.ToArray())
				{
					if (enem != null && enem.GetComponent<CharLife> ()) {
						var charLife = enem.GetComponent<CharLife> ();
						if (charLife.currentHealth > 0) {
							if (ifKillAllFinish && !_loopSpawn) {
								countAlive++;
							} else {
								SpawnBots (true);
							}
						}
					}
				}

				return countAlive;
			} else {
				return GetComponentsInChildren<SpawnPointNPCAsset> ().Length;
			}
		}
	}

	void Start(){

		_baseQuest = GetComponentInParent<BaseQuest>();

		if (_player == null && GameObject.FindGameObjectWithTag ("Player") != null) {
			_player = GameObject.FindGameObjectWithTag ("Player").transform;
		}

	}


	void Update(){

		// Throttles the body to one pass per _interval seconds. Example: with _timeStamp=4.8 and
		// Time.time=5.3, 5.3 < 5.8, so the frame is skipped.
		if(Time.time < _timeStamp + _interval)
			return;

		_timeStamp = Time.time;

		if (_player == null && GameObject.FindGameObjectWithTag ("Player") != null) {
			_player = GameObject.FindGameObjectWithTag ("Player").transform;
			// A newly found player clears _init, so the attack order is issued again against the
			// new transform.
			_init = false;
		}


		if (_player != null) {

			if (_waitMainCharacters) {
				if ((transform.position - _player.position).magnitude <= _distanceSpawnEnemies) {
					_waitMainCharacters = false;

					if (GetComponent<IndicateObjOnMap> ()) {
						GetComponent<IndicateObjOnMap> ().enabled = false;
					}

					// Spawning happens once. The early return leaves the cleanup and completion
					// checks for the next pass.
					SpawnBots ();
					return;
				} else {
					return;
				}
			}
				

			if (!_init) {
				if ((transform.position - _player.position).magnitude < _distanceAttake) {

					for (int i = 0; i < _enems.Count; i++) {
						if (_enems [i] && _enems [i].GetComponent<AICharacter> ()) {
							_enems [i].GetComponent<AICharacter> ().Attack (_player);
						}
					}
					_init = true;
				}

			}
		}



		// RemoveAt(i--) steps the index back so the element that slides into slot i is not
		// skipped. Replacements that SpawnBots(true) adds are checked in this same pass, because
		// the loop reads Count on each iteration.
		for (int i = 0; i < _enems.Count; i++) {
			if (_enems[i] == null) {
				_enems.RemoveAt (i--);
				continue;
			}

			if (_enems[i].GetComponent<AICharacter> () == null) {
				_enems.RemoveAt (i--);

				if (_loopSpawn) {
					SpawnBots (true);
				}
			}

		}

		if (! ifKillAllFinish) {
			return;
		}

		// Completion needs spawning to have happened, so an empty list before the player arrives
		// does not count. The check runs on every throttled pass while the list stays empty.
		if (!_waitMainCharacters && _enems.Count <= 0) {
			_baseQuest.Completed (true);
		}

	}

	void OnDestroy(){

		if (_enems != null) {
			for (int i = 0; i < _enems.Count; i++) {
				if (_enems [i] != null) {
					Destroy (_enems [i].gameObject, _timeForDestroyAfterEnd);
				}
			}
		}

	}

	//Создание ботов/////////////////////////////////////////////////////////////////////////////////////////////////
	void SpawnBots(){
		// Replaces the list, so any earlier references are dropped. Each spawned NPC without a map
		// indicator gets a red one.
		_enems = new List<Transform> ();

		foreach(var item in GetComponentsInChildren<SpawnPointNPCAsset>()){

			Transform enem = item.SpawnNpc ();

			if (!enem.GetComponent<IndicateObjOnMap> ()) {
				IndicateObjOnMap indicator = enem.gameObject.AddComponent<IndicateObjOnMap> ();
				indicator.Color = Color.red;
			}
				
			_enems.Add (enem);
		}

		_OnSpawnAllEnemies.Invoke ();
	}

	/// <summary>
	/// The bool argument only selects this overload. It spawns one NPC at a randomly chosen child
	/// spawn point and appends it to _enems.
	/// </summary>
	void SpawnBots(bool check){

		List<SpawnPointNPCAsset> spawnPoints = new List<SpawnPointNPCAsset> ();

		foreach(var item in GetComponentsInChildren<SpawnPointNPCAsset>()){
			spawnPoints.Add (item);
		}

		int rand = Random.Range (0, spawnPoints.Count);

		_enems.Add (spawnPoints [rand].SpawnNpc ());

	}

}
