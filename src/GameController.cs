/*
 * Runs one play session of a level. It loads the level scene additively, sets up its orbitals and
 * obstacles, turns finger touches into spheres dropped onto orbitals, and moves a state machine
 * held in GameStateManager forward. Start registers for five event names, and HandleEvent reacts
 * to them. The start, finish and game-over handlers each check for the state the previous step set
 * (STARTING, FINISHING, FAILING) before moving it on, so a late or repeated event is logged and
 * ignored. Crash counts, orbit counts and the timer checked in Update decide between finishing and
 * failing. The result is saved, sent to analytics and shown through HUD and modal events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using SmartLocalization;

public class GameController : MonoBehaviour, IEventListener
{
	#region Constants

	#endregion

	#region Delegates

	#endregion

	#region Public properties
	
	/// <summary>
	/// Prefab used both for spheres dropped onto orbitals and for the sphere that scales out on
	/// game over.
	/// </summary>
	[SerializeField]
	private GameObject SphericalObject;

	/// <summary>
	/// Prefab placed on each non-obstacle orbital only when isCalibrating is true.
	/// </summary>
	public GameObject ArrowObject;

	/// <summary>
	/// Prefab placed on each non-obstacle orbital when not calibrating.
	/// </summary>
	public GameObject DropPointObject;
	#endregion

	#region Private properties
	private AudioClip _add = null;

	private AudioClip _crash = null;

	private AudioClip _error = null;

	private AudioClip _camera = null;

	/// <summary>
	/// Instance ID of the orbital GameObject that last received a sphere; -1 means none is held
	/// back. SequencedDropAllowed and CheckForInactiveOrbitals read it.
	/// </summary>
	private int _lastInstanceId = -1;

	private ApplicationController _applicationController = null;

	/// <summary>
	/// Spheres currently in play: added on each drop and removed when a DESTROYED event arrives.
	/// The finish and orbit checks iterate over it.
	/// </summary>
	private IList<Spherical> _sphericals = null;

	/// <summary>
	/// Every Spline found on an Orbital-tagged object during SetLevel, obstacle splines included,
	/// so most loops filter on IsObstacle.
	/// </summary>
	private IList<Spline> _splines = null;

	private IList<GameObject> _obstacles = null;

	/// <summary>
	/// Level component of the loaded scene; it stays null until SetLevel finds it, and StartLevel
	/// returns early while it is null.
	/// </summary>
	private Level _level = null;

	/// <summary>
	/// Spawn positions handed out in turn by GetNextInstantiatePlacement for new spheres, drop
	/// points and arrows.
	/// </summary>
	private Vector3[] placements = new Vector3[12] {
		new Vector3(-20, -50, 0),
		new Vector3(-20, -48, 0),
		new Vector3(-20, -46, 0),
		new Vector3(-20, -44, 0),
		new Vector3(-20, -42, 0),
		new Vector3(-20, -40, 0),
		new Vector3(-22, -50, 0),
		new Vector3(-24, -50, 0),
		new Vector3(-26, -50, 0),
		new Vector3(-28, -50, 0),
		new Vector3(-30, -50, 0),
		new Vector3(-32, -50, 0)
	};
	#endregion

	#region Public fields
	/// <summary>
	/// Inspector level to load. An empty value or "0" means no override, and GameStateManager's own
	/// LevelOverride takes precedence because Start applies it afterwards.
	/// </summary>
	[Tooltip("Scene file name.")]
	public string LevelOverride;

	/// <summary>
	/// Selects arrow followers instead of drop points when orbitals are set up in SetLevel.
	/// </summary>
	public bool isCalibrating = false;
	#endregion

	#region Private fields
	private Spherical _gameOverSphere = null;

	/// <summary>
	/// Time.time when GameStartedEvent was handled. Both the running elapsed time and the saved
	/// play time are measured from it.
	/// </summary>
	private float _levelStartedAt = 0f;

	private float _levelFinishedAt = 0f;

	private float _timeSpentOnLevel = 0f;

	/// <summary>
	/// Time.time of the first sphere drop. -1 means none yet, which keeps the level timer from
	/// running before the player acts.
	/// </summary>
	private float _firstSpherePlacedAt = -1f;

	private int _orbitLimit = 0;

	/// <summary>
	/// The single sphere being scrubbed between a finger down on it and the next finger up.
	/// </summary>
	private Spherical _scrubbingSphere = null;

	/// <summary>
	/// Counts orbitals that received a drop point or an arrow in SetLevel.
	/// </summary>
	private int _orbitalCount = 0;

	/// <summary>
	/// Attempt counter for SetLevel's search for the Level-tagged object; GetLevel resets it to 0.
	/// </summary>
	private int retries = 0;

	/// <summary>
	/// Index into placements for the next spawn; it wraps back to 0 once it reaches 10.
	/// </summary>
	private int nextPlacement = 0;
	#endregion

	#region Interface implementations
	#region IEventListener
	/// <summary>
	/// Dispatches the five registered events by name and always returns true. The save-data level
	/// record is looked up fresh from GameStateManager.Instance.Level on every event, and data is
	/// only read for SphericalEvent.
	/// </summary>
	bool IEventListener.HandleEvent(IEvent evt)
	{
		Hashtable data = evt.GetData() as Hashtable;
		Hashtable eventData = new Hashtable();
		Hashtable hashData = new Hashtable();
		Lvl level = SaveManager.User.GetLevel(GameStateManager.Instance.Level);
		switch(evt.GetName())
		{
			case "GameStartedEvent":
				if(GameStateManager.Instance.State != GameState.STARTING)
				{
					Logger.Info("GameOverEvent went off while !GameState.STARTING...");
					break;
				}
				// A play time of zero or less means the level has never been finished, so the
				// analytics start event is sent only on a first attempt. Level numbers are
				// zero-padded: 7 becomes "007".
				if(level.PlayTime <= 0)
				{
					if (level.IsBonus)
					{
						GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GA_Progression.GAProgressionStatus.GAProgressionStatusStart, level.Number.ToString("D3"), "bonus");
					}
					else 
					{
						GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GA_Progression.GAProgressionStatus.GAProgressionStatusStart, level.Number.ToString("D3"), "level");
					}
				}
				Time.timeScale = 1;
				BlurOff();
				EveryplayManager.Instance.StartRecording();
				_levelStartedAt = Time.time;
				_timeSpentOnLevel = _levelStartedAt;
				GameStateManager.Instance.LevelStartedTime = _levelStartedAt;
				GameStateManager.Instance.MaxSpheresCurrentLevel = _level.SphereCount;
				GameStateManager.Instance.Crashes = 0;
				// Timed bonus levels hide the star count because crashes do not cost stars there;
				// every other level starts with 3 stars shown.
				if(level.IsBonus && _level.SecondsToComplete > 0)
				{
					eventData.Add("hideStarCount", true);
				}
				else
				{
					eventData.Add("stars", 3);
				}
				if(_level.SecondsToComplete > 0)
				{
					eventData.Add("secondsToCompleteLevel", (float)(_level.SecondsToComplete));
				}
				HUDEvent gameStartedEvent = new HUDEvent(eventData);
				EventManager.instance.TriggerEvent(gameStartedEvent);
				// STARTED is what Update, FixedUpdate, the touch handlers and the CRASHED and
				// ORBIT branches check for, so play only begins here.
				GameStateManager.Instance.State = GameState.STARTED;
				break;
			// Skipping has no state guard. It grants 3 stars, unlocks and saves the level, resets
			// the time spent to 0, and then shows the LevelSkipped modal.
			case "SkippedLevelEvent":
				_levelFinishedAt = Time.time;
				hashData = new Hashtable();
				hashData.Add("hide", true);
				HUDEvent skipeedLevelEvent = new HUDEvent(hashData);
				EventManager.instance.TriggerEvent(skipeedLevelEvent);
				level.Stars = 3;
				_timeSpentOnLevel = 0;
				level.Locked = false;
				SaveManager.User.UpdateLevel(level, true);
				GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Skipped:Level:" + level.Number.ToString("D3"), 1);
				StartCoroutine("HandleAftermath");
				eventData.Add("name", "LevelSkipped");
				eventData.Add("levelNumber", level.Number);
				ModalEvent skipedLevelEvent = new ModalEvent(eventData);
				EventManager.instance.TriggerEvent(skipedLevelEvent);
				SoundManager.PlaySFX("level_cleared");
				break;
			case "LevelFinishedEvent":
				if(GameStateManager.Instance.State != GameState.FINISHING)
				{
					Logger.Info("LevelFinishedEvent went off while !GameState.FINISHING...");
					break;
				}
				ModalEvent modalEvent;
				// Set to FINISHED straight away so that a second LevelFinishedEvent fails the
				// FINISHING guard.
				GameStateManager.Instance.State = GameState.FINISHED;
				_levelFinishedAt = Time.time;
				// Spheres are detached and stopped rather than destroyed, because they are
				// animated to the centre further down before the modal opens.
				foreach(Spherical finishedSpherical in _sphericals)
				{
					finishedSpherical.gameObject.transform.parent = null;
					finishedSpherical.Disable();
					finishedSpherical.Halt();
				}
				foreach(Spline spline in _splines)
				{
					spline.Hide();
					Destroy(spline.gameObject);
				}
				foreach(GameObject obstacle in _obstacles)
				{
					Destroy(obstacle);
				}
				hashData = new Hashtable();
				hashData.Add("hide", true);
				HUDEvent finishedEvent = new HUDEvent(hashData);
				EventManager.instance.TriggerEvent(finishedEvent);
				// Coins are awarded from the old and new star counts before level.Stars is
				// overwritten. Bonus levels earn no coins.
				int previousStars = level.Stars;
				if(!level.IsBonus)
				{
					SaveManager.User.GainCoins(previousStars, GetStars());
				}
				int newStars = GetStars();
				if(level.IsBonus)
				{
					level.Stars = 3;
				}
				else
				{
					// Stars only ever increase: with 3 stars saved, a 1-star replay keeps 3.
					if(level.Stars < newStars)
					{
						level.Stars = newStars;
					}
				}
				_timeSpentOnLevel = _levelFinishedAt - _levelStartedAt;
				// Keeps the best time. 0 means no time saved yet; a saved 40s followed by a 35s
				// run stores 35, while a 50s run leaves 40.
				if(level.PlayTime == 0 || level.PlayTime > _timeSpentOnLevel)
				{
					level.PlayTime = _timeSpentOnLevel;
				}
				level.Locked = false;
				SaveManager.User.UpdateLevel(level, true);
				if (level.IsBonus)
				{
					GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GA_Progression.GAProgressionStatus.GAProgressionStatusComplete, level.Number.ToString("D3"), "bonus", string.Empty, 0);
				}
				else 
				{
					GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GA_Progression.GAProgressionStatus.GAProgressionStatusComplete, level.Number.ToString("D3"), "level", string.Empty, level.Stars);
				}
				StartCoroutine("HandleAftermath");
				int sphereCount = _sphericals.Count;
				eventData.Add("name", "LevelCompleted");
				eventData.Add("levelNumber", level.Number);
				if (level.IsBonus)
				{
					eventData.Add("starCount", 3);
				}
				else
				{
					eventData.Add("starCount", newStars);
				}
				eventData.Add("prevStarCount", previousStars);
				eventData.Add("isBonus", level.IsBonus);
				modalEvent = new ModalEvent(eventData);
				SoundManager.PlaySFX("level_cleared");
				// With spheres left, the callback that stops recording and shows the modal goes to
				// every MoveToCenter call; the first argument is true only for the last sphere in
				// the list. With no spheres, both happen at once.
				if(sphereCount > 0)
				{
					int centerCounter = 0;
					foreach(Spherical finishedSpherical in _sphericals)
					{
						centerCounter++;
						finishedSpherical.MoveToCenter(centerCounter == sphereCount, delegate()
						{
							EveryplayManager.Instance.StopRecording();
							EventManager.instance.TriggerEvent(modalEvent);
						});
					}
				}
				else
				{
					EveryplayManager.Instance.StopRecording();
					EventManager.instance.TriggerEvent(modalEvent);
				}
				break;
			case "GameOverEvent":
				if(GameStateManager.Instance.State != GameState.FAILING)
				{
					Logger.Info("GameOverEvent went off while !GameState.FAILING...");
					break;
				}
				// Reached after the sixth crash once a sphere is destroyed, or from UpdateTimeBar
				// when time runs out. Both of those set FAILING first.
				GameStateManager.Instance.State = GameState.FAILED;
				EveryplayManager.Instance.StopRecording();
				foreach(Spline spline in _splines)
				{
					spline.Hide();
					Destroy(spline.gameObject);
				}
				foreach(GameObject obstacle in _obstacles)
				{
					Destroy(obstacle);
				}
				if(level.IsBonus)
				{
					GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GA_Progression.GAProgressionStatus.GAProgressionStatusFail, level.Number.ToString("D3"), "bonus");
				}
				else 
				{
					GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GA_Progression.GAProgressionStatus.GAProgressionStatusFail, level.Number.ToString("D3"), "level");
				}
				hashData = new Hashtable();
				hashData.Add("hide", true);
				HUDEvent levelFailedEvent = new HUDEvent(hashData);
				EventManager.instance.TriggerEvent(levelFailedEvent);
				// Spawns a separate sphere at a fixed point. The LevelFailed modal is built inside
				// its ScaleOut callback, so it appears only once that animation reports back.
				GameObject sphericalObject = Instantiate(SphericalObject, new Vector3(0f, 5.5f, 0f), Quaternion.identity) as GameObject;
				_gameOverSphere = sphericalObject.GetComponent(typeof(Spherical)) as Spherical;
				_gameOverSphere.ScaleOut(true, delegate()
				{
					eventData.Add("name", "LevelFailed");
					eventData.Add("levelNumber", level.Number);
					eventData.Add("isBonus", level.IsBonus);
					modalEvent = new ModalEvent(eventData);
					EventManager.instance.TriggerEvent(modalEvent);
				});
				SoundManager.PlaySFX("level_failed");
				break;
			case "SphericalEvent":
				// SphericalEvent data must contain a Spherical under "spherical" and a boxed int
				// under "type" holding a SphericalEventType value.
				Spherical spherical = data["spherical"] as Spherical;
				SphericalEventType type = (SphericalEventType)((int)data["type"]);
				switch(type)
				{
					case SphericalEventType.CRASHED:
						if(GameStateManager.Instance.State != GameState.STARTED)
						{
							break;
						}
						// Crashes count only when the level is not a timed bonus level. Each one
						// lowers the HUD stars through GetStars, for example 2 crashes show 2
						// stars.
						if(!level.IsBonus || _level.SecondsToComplete <= 0)
						{
							GameStateManager.Instance.Crashes++;
							eventData.Add("stars", GetStars());
							HUDEvent levelFinishedEvent = new HUDEvent(eventData);
							EventManager.instance.TriggerEvent(levelFinishedEvent);
							// At 6 crashes the level is set to FAILING and every spline is
							// deactivated, but GameOverEvent is raised only by the next DESTROYED
							// event.
							if(GameStateManager.Instance.Crashes >= 6)
							{
								GameStateManager.Instance.State = GameState.FAILING;
								foreach (Spline spline in _splines)
								{
									spline.SetCrossState(false);
									spline.Activate(false);
								}
							}
						}
						SoundManager.PlaySFX(_crash);
						break;
					case SphericalEventType.DESTROYED:
						// The sphere is removed from the list before its GameObject is destroyed,
						// so later loops over _sphericals never reach a destroyed object.
						_sphericals.Remove(spherical);
						Destroy(spherical.gameObject);
						SaveManager.User.SpheresDestroyed++;
						// Timed bonus levels never fail through crashes; their failure comes from
						// UpdateTimeBar.
						if(level.IsBonus && _level.SecondsToComplete > 0)
						{
							break;
						}
						if(GameStateManager.Instance.Crashes >= 6 && GameStateManager.Instance.State == GameState.FAILING)
						{
							GameOverEvent gameOverEvent = new GameOverEvent();
							EventManager.instance.TriggerEvent(gameOverEvent);
						}
						break;
					case SphericalEventType.ORBIT:
						if(GameStateManager.Instance.State != GameState.STARTED)
						{
							break;
						}
						// Sphere-target mode: the level is finished once enough spheres have
						// completed at least one orbit. For example, with SpheresToComplete 4, the
						// fourth sphere to complete an orbit ends the level.
						if(_level.SpheresToComplete > 0)
						{
							int spheresOrbitedEnough = 0;
							foreach(Spherical gameSpherical in _sphericals)
							{
								if(gameSpherical.OrbitCount >= 1)
								{
									spheresOrbitedEnough++;
								}
							}
							if(spheresOrbitedEnough >= _level.SpheresToComplete)
							{
								GameStateManager.Instance.State = GameState.FINISHING;
								LevelFinishedEvent levelFinishedEvent1 = new LevelFinishedEvent();
								EventManager.instance.TriggerEvent(levelFinishedEvent1);
							}
							else
							{
								// Not finished yet: a sphere that has completed
								// OrbitsBeforeDestruction orbits is destroyed. A value of 0 means
								// spheres never expire this way.
								if(_level.OrbitsBeforeDestruction > 0 && spherical.OrbitCount >= _level.OrbitsBeforeDestruction)
								{
									spherical.DestroySphere();
								}
							}
							spherical.Trace(false);
						}
						else
						{
							// Fill mode: every non-obstacle orbital must hold at least SphereCount
							// spheres, and enough spheres must have completed at least one orbit.
							spherical.Trace(false);
							bool completed = true;
							int orbitalLines = 0;
							foreach(Spline spline in _splines)
							{
								if(!spline.IsObstacle)
								{
									orbitalLines++;
									if(spline.CurrentSphereCount < _level.SphereCount)
									{
										completed = false;
									}
								}
							}
							if(completed)
							{
								int totalOrbitCount = 0;
								foreach(Spherical gameSpherical in _sphericals)
								{
									if(gameSpherical.OrbitCount >= 1)
									{
										totalOrbitCount++;
									}
								}
								// For example, with 2 orbital lines and SphereCount 3, finishing
								// needs at least 6 spheres that have each completed one orbit.
								if(_level.SpheresToComplete <= 0 && totalOrbitCount < (_level.SphereCount * orbitalLines))
								{
									completed = false;
								}
								if(completed)
								{
									GameStateManager.Instance.State = GameState.FINISHING;
									LevelFinishedEvent levelFinishedEvent1 = new LevelFinishedEvent();
									EventManager.instance.TriggerEvent(levelFinishedEvent1);
								}
								else
								{
									if(_level.OrbitsBeforeDestruction > 0 && spherical.OrbitCount >= _level.OrbitsBeforeDestruction)
									{
										spherical.DestroySphere();
									}
								}
							}
							else
							{
								if(_level.OrbitsBeforeDestruction > 0 && spherical.OrbitCount >= _level.OrbitsBeforeDestruction)
								{
									spherical.DestroySphere();
								}
							}
						}
						break;
				}
				break;
		}
		return true;
	}
	#endregion
	#endregion

	#region MonoBehaviour
	/// <summary>
	/// Makes sure GameStateManager is loaded before Start reads its Level and LevelOverride.
	/// </summary>
	void Awake()
	{
		_applicationController = ApplicationController.Instance;
		GameStateManager.Instance.EnsureLoaded();
	}

	// Use this for initialization
	void Start ()
	{
		// The listeners and lists are set up before the level coroutine starts, because the event
		// handlers and the per-frame checks iterate over these lists.
		_add = SoundManager.Load("add_sphere");
		_crash = SoundManager.Load("sphere_crash");
		_error = SoundManager.Load("error");
		_camera = SoundManager.Load("camera");
		EventManager.instance.AddListener(this, "GameStartedEvent");
		EventManager.instance.AddListener(this, "GameOverEvent");
		EventManager.instance.AddListener(this, "LevelFinishedEvent");
		EventManager.instance.AddListener(this, "SkippedLevelEvent");
		EventManager.instance.AddListener(this, "SphericalEvent");
		_sphericals = new List<Spherical>(0);
		_splines = new List<Spline>(0);
		_obstacles = new List<GameObject>(0);
		if(!string.IsNullOrEmpty(LevelOverride) && LevelOverride != "0")
		{
			GameStateManager.Instance.Level = LevelOverride;
		}
		if(!string.IsNullOrEmpty(GameStateManager.Instance.LevelOverride) && GameStateManager.Instance.LevelOverride != "0")
		{
			GameStateManager.Instance.Level = GameStateManager.Instance.LevelOverride;
		}
		// With no level name nothing is loaded, so the state never leaves its current value and
		// the per-frame checks stay idle.
		if(GameStateManager.Instance.Level != null && GameStateManager.Instance.Level != string.Empty)
		{
			Logger.Info("GameController: Loading " + GameStateManager.Instance.Level);
			StartCoroutine(GetLevel(GameStateManager.Instance.Level));
		}
	}

	void OnApplicationPause(bool pause)
	{
	}

	void OnApplicationQuit()
	{
	}

	void OnDestroy()
	{

	}

	// Update is called once per frame
	void Update ()
	{
		// The time bar only runs on timed levels after the first sphere is placed. The time before
		// the first drop does not count against SecondsToComplete.
		if (GameStateManager.Instance.State == GameState.STARTED)
		{
			_timeSpentOnLevel = Time.time - _levelStartedAt;
			if(_level != null && _level.SecondsToComplete > 0 && _firstSpherePlacedAt >= 0f)
			{
				UpdateTimeBar();
			}
		}
		//ESC to back
		if(Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
		{
			// On Android the Escape key returns to the map, but only while the loaded scene is
			// named "Game".
			string levelName = Path.GetFileName(Application.loadedLevelName);
			if(levelName == "Game")
			{
				GoToMap();
			}
		}
	}

	/// <summary>
	/// Runs every physics step so a held-back orbital is reactivated as soon as no other orbital is
	/// free.
	/// </summary>
	void FixedUpdate ()
	{
		if (GameStateManager.Instance.State == GameState.STARTED)
		{
			CheckForInactiveOrbitals();
		}
	}
	#endregion

	#region Private methods
	/// <summary>
	/// Sends the seconds elapsed since the first drop to the HUD and fails the level once they
	/// reach SecondsToComplete. For example, with a 60s limit and the first sphere at t=10, failure
	/// comes at t=70. Switching to FAILING stops Update from calling this again.
	/// </summary>
	private void UpdateTimeBar()
	{
		float timeForCurrentLevel = Time.time - _firstSpherePlacedAt;
		Hashtable eventData = new Hashtable();
		eventData.Add("timeSpentOnLevelSinceFirstSphere", timeForCurrentLevel);
		HUDEvent starNumberEvent = new HUDEvent(eventData);
		EventManager.instance.TriggerEvent(starNumberEvent);
		if(timeForCurrentLevel >= _level.SecondsToComplete)
		{
			GameStateManager.Instance.State = GameState.FAILING;
			GameOverEvent gameOverEvent = new GameOverEvent();
			EventManager.instance.TriggerEvent(gameOverEvent);
		}
	}

	/// <summary>
	/// Both blur methods expect a BlurEffect component on Camera.main.
	/// </summary>
	public void BlurOn()
	{
		BlurEffect blurEffect = Camera.main.GetComponent<BlurEffect>();
		blurEffect.enabled = true;
	}

	public void BlurOff()
	{
		BlurEffect blurEffect = Camera.main.GetComponent<BlurEffect>();
		blurEffect.enabled = false;
	}

	/// <summary>
	/// Loads the level scene additively, waits for the end of the frame, then resets the retry
	/// counter and hands over to SetLevel to find the scene's contents.
	/// </summary>
	private IEnumerator GetLevel(string id)
	{
		if(id == null || id == string.Empty)
		{
			yield return null;
		}
		Application.LoadLevelAdditive(id);
		yield return new WaitForEndOfFrame();
		retries = 0;
		StartCoroutine(SetLevel());
	}

	/// <summary>
	/// Restores the time scale, marks the start view as not to be shown, and leaves for the Map
	/// scene.
	/// </summary>
	public void GoToMap()
	{
		EndGame();
		SaveManager.User.ShowStartView = false;
		SwitchScene("Map");
	}

	/// <summary>
	/// Stops recording and fades to a fixed colour over 0.3s. The scene load and the switch to
	/// STOPPED happen only in the fade's completion callback.
	/// </summary>
	private void SwitchScene(string name)
	{
		EveryplayManager.Instance.StopRecording();
		CameraFade.StartAlphaFade(new Color32(255, 246, 226, 255), false, 0.3f, 0.0f, delegate()
		{
			Handheld.StartActivityIndicator();
			Application.LoadLevel(name);
			GameStateManager.Instance.State = GameState.STOPPED;
		});
	}

	public void EndGame()
	{
		Time.timeScale = 1;
	}

	/// <summary>
	/// Looks for the Level-tagged object, starting a fresh coroutine one frame later if it is
	/// missing. Because retries++ &lt; 5 is tested, there are six lookups in all: on the sixth miss
	/// retries becomes 6 and an error notification is shown before returning to the map.
	/// </summary>
	private IEnumerator SetLevel()
	{
		GameObject level = GameObject.FindWithTag("Level");
		if(level == null && retries++ < 5)
		{
			yield return new WaitForEndOfFrame();
			StartCoroutine(SetLevel());
			yield break;
		}
		if(level == null)
		{
			NotificationManager.Instance.ShowNotification(LanguageManager.Instance.GetTextValue("Notification.LevelLoading.Failed"), NotificationStyle.ERROR);
			Debug.LogError("Unable to load level!!!!");
			yield return new WaitForSeconds(1.0f);
			GoToMap();
		}
		else
		{
			_level = level.GetComponentInChildren<Level>();
			// The Level component gets one more frame before loading is treated as failed.
			if(_level == null)
			{
				yield return new WaitForEndOfFrame();
				_level = level.GetComponentInChildren<Level>();
				if(_level == null)
				{
					NotificationManager.Instance.ShowNotification(LanguageManager.Instance.GetTextValue("Notification.LevelLoading.Failed"), NotificationStyle.ERROR);
					Debug.LogError("_level is still null, unable to load");
					yield return new WaitForSeconds(1.0f);
					GoToMap();
				}
			}
			if(_level != null)
			{
				// Every orbital with a Spline is shown. Non-obstacle ones get a drop point, or an
				// arrow when calibrating, and all of them go into _splines.
				foreach(GameObject orbital in GameObject.FindGameObjectsWithTag("Orbital"))
				{
					Spline spline = orbital.GetComponent<Spline>();
					if(spline == null)
					{
						continue;
					}
					spline.Show();
					if(spline.IsObstacle)
					{
						spline.SetAsObstacle(false);
					}
					else
					{
						if(!isCalibrating)
						{
							GameObject dropPoint = Instantiate(DropPointObject, GetNextInstantiatePlacement(), Quaternion.identity) as GameObject;
							dropPoint.transform.parent = orbital.transform;
							DropPoint dp = dropPoint.GetComponent<DropPoint>();
							dp.Initialize(spline.Vector);
							_orbitalCount++;
							spline.DropPointGreenDot = dropPoint;
							spline.Activate(true);
						}
						else
						{
							GameObject arrow = Instantiate(ArrowObject, GetNextInstantiatePlacement(), Quaternion.identity) as GameObject;
							arrow.transform.parent = orbital.transform;
							Follower follower = arrow.GetComponent<Follower>();
							follower.speed = spline.OrbitSpeed;
							follower.size = spline.Size;
							follower.Initialize(spline.Vector);
							// The arrow length scales with orbit speed: OrbitSpeed 2 gives a y
							// scale of 0.7.
							arrow.transform.localScale = new Vector3(0.15f, spline.OrbitSpeed * 0.35f, 1);
							_orbitalCount++;
							spline.Arrow = arrow;
							spline.Activate(true);
						}
					}
					_splines.Add(spline);
				}
				foreach(GameObject obstacle in GameObject.FindGameObjectsWithTag("Obstacle"))
				{
					Renderer r = obstacle.GetComponent<Renderer>();
					if(r != null)
					{
						// Each obstacle with a renderer is given a grey tint, and every obstacle
						// is tracked so it can be destroyed when the level ends.
						r.material.color = new Color32(137, 137, 137, 255);
					}
					_obstacles.Add(obstacle);
				}
				StartLevel();
			}
		}
		yield return null;
	}

	/// <summary>
	/// Copies the level limits into GameStateManager and sets STARTING before raising
	/// GameStartedEvent, whose handler ignores the event in any other state. A call made while
	/// already STARTING does nothing.
	/// </summary>
	public void StartLevel()
	{
		if(_level == null)
		{
			return;
		}
		if(GameStateManager.Instance.State != GameState.STARTING)
		{
			GameStateManager.Instance.SecondsToCompleteCurrentLevel = _level.SecondsToComplete;
			GameStateManager.Instance.SpheresToCompleteCurrentLevel = _level.SpheresToComplete;
			GameStateManager.Instance.State = GameState.STARTING;
			GameStartedEvent gameStartedEvent = new GameStartedEvent();
			EventManager.instance.TriggerEvent(gameStartedEvent);
		}
	}

	/// <summary>
	/// Stops the player dropping twice in a row on the same orbital. With two or more droppable
	/// orbitals, the one in _lastInstanceId is refused; with one or none, any drop is allowed.
	/// </summary>
	private bool SequencedDropAllowed(int id)
	{
		int availableOrbitalCount = 0;
		foreach(Spline spline in _splines)
		{
			if(spline.CanDrop() && !spline.IsObstacle)
			{
				availableOrbitalCount++;
			}
		}
		if(availableOrbitalCount <= 1)
		{
			return true;
		}
		if(id != _lastInstanceId)
		{
			return true;
		}
		return false;
	}

	private int GetFreeOrbitalCount()
	{
		int count = 0;
		foreach(Spline spline in _splines)
		{
			if(!spline.IsObstacle && spline.IsFree())
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Reactivates every free, non-obstacle orbital except the one last dropped on. If that leaves
	/// none active, it clears _lastInstanceId and reactivates the held-back orbital, so play cannot
	/// stall.
	/// </summary>
	private void CheckForInactiveOrbitals()
	{
		int freeOrbitalCount = 0;
		foreach(Spline spline in _splines)
		{
			if(spline != null && !spline.IsObstacle && spline.gameObject.GetInstanceID() != _lastInstanceId && spline.IsFree())
			{
				spline.Activate(true);
				freeOrbitalCount++;
			}
		}
		if(freeOrbitalCount == 0)
		{
			foreach(Spline spline in _splines)
			{
				if(spline != null && !spline.IsObstacle && spline.gameObject.GetInstanceID() == _lastInstanceId && spline.IsFree())
				{
					_lastInstanceId = -1;
					spline.Activate(true);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Handles a touch during STARTED only. Touching a sphere starts scrubbing it, and touching an
	/// orbital's child drops a new sphere onto the parent orbital if SequencedDropAllowed and
	/// CanDrop agree; otherwise the error sound plays.
	/// </summary>
	void OnFingerDown(FingerDownEvent e)
	{
		if (GameStateManager.Instance.State != GameState.STARTED)
		{
			return;
		}
		GameObject go = e.Selection;
		if(go == null)
		{
			return;
		}
		if(go.tag == "Spherical")
		{
			if(_scrubbingSphere == null)
			{
				Spherical spherical = go.GetComponent<Spherical>();
				if(!spherical.IsObstacle)
				{
					_scrubbingSphere = spherical;
					_scrubbingSphere.ScrubOn();
				}
			}
		}
		else if(go.tag.StartsWith("Orbital") && SequencedDropAllowed(go.transform.parent.gameObject.GetInstanceID()))
		{
			Logger.Info("Touched orbital.");
			Spline spline = go.GetComponentInParent<Spline>();
			if(!spline.IsObstacle)
			{
				if(spline.CanDrop())
				{
					go = go.transform.parent.gameObject;
					Logger.Info("Dropping sphere.");
					// The parent orbital is remembered here and its spline is deactivated below,
					// so it stays unavailable until CheckForInactiveOrbitals frees it.
					_lastInstanceId = go.GetInstanceID();
					SoundManager.PlaySFX(_add);
					GameObject sphericalObject = Instantiate(SphericalObject, GetNextInstantiatePlacement(), Quaternion.identity) as GameObject;
					sphericalObject.transform.parent = go.transform;
					Spherical spherical = sphericalObject.GetComponent<Spherical>();
					spherical.Vector = spline.Vector;
					spherical.ObjectToOrbit = go;
					spherical.OrbitsBeforeDestruction = _level.OrbitsBeforeDestruction;
					_sphericals.Add(spherical);
					spline.CurrentSphereCount++;
					spline.Activate(false);
					SaveManager.User.SpheresCreated++;
					spherical.Trace(true);
					// Only the first drop sets this time, which starts the level timer.
					if(_firstSpherePlacedAt < 0f)
					{
						_firstSpherePlacedAt = Time.time;
					}
				}
				else
				{
					SoundManager.PlaySFX(_error);
				}
			}
		}
	}

	/// <summary>
	/// Returns the current placement and advances. At 10 the index wraps to 0, so entries 0 to 9
	/// are reused in turn.
	/// </summary>
	private Vector3 GetNextInstantiatePlacement()
	{
		if(nextPlacement == 10)
		{
			nextPlacement = 0;
		}
		return placements[nextPlacement++];
	}

	void OnFingerUp(FingerUpEvent e)
	{
		if (GameStateManager.Instance.State != GameState.STARTED)
		{
			return;
		}
		if(_scrubbingSphere != null)
		{
			_scrubbingSphere.ScrubOff();
			_scrubbingSphere = null;
		}
	}

	/// <summary>
	/// Checks that every level in a 1-based inclusive range has 3 stars. For example, (1, 30)
	/// checks list indices 0 to 29, so the list must hold at least maxLevel entries.
	/// </summary>
	private bool IsMapAreaPerfect(int minLevel, int maxLevel)
	{
		List<Lvl> levels = SaveManager.User.GetAllLevels();
		for(int currLvl = minLevel - 1; currLvl <= maxLevel - 1; currLvl ++ )
		{
			if(levels[currLvl].Stars < 3)
			{
				return false;	
			}
		}
		return true;
	}
	
	/// <summary>
	/// True only when no bonus level is locked; an empty bonus list also gives true.
	/// </summary>
	private bool IsMapBonusAreaCompleted()
	{
		List<Lvl> levels = SaveManager.User.GetBonusLevels();
		foreach(Lvl level in levels)
		{
			if(level.Locked)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Totals the stars of the normal levels, reports them and the current level index, and unlocks
	/// each achievement whose condition is met and that is not already unlocked. The conditions are
	/// perfect map areas, a fully unlocked bonus area, and counts of spheres created or destroyed.
	/// </summary>
	private void HandleAftermath()
	{
		List<Lvl> wLevels = SaveManager.User.GetNormalLevels();

		int stars = 0;
		foreach(Lvl wlevel in wLevels)
		{
			stars += wlevel.Stars;
		}

		FacebookManager.Instance.PublishScore(SaveManager.User.GetCurrentLevelIndex());
		AchievementManager.Instance.reportScore(stars, "com.gameanalytics.hyspherical2.stars");
		if (IsMapAreaPerfect(1, 30) && !AchievementManager.Instance.isUnlocked("com.gameanalytics.hyspherical2.japan"))
		{
			AchievementManager.Instance.unlockAchievement("com.gameanalytics.hyspherical2.japan");
		}
		
		if (IsMapAreaPerfect(31, 70) && !AchievementManager.Instance.isUnlocked("com.gameanalytics.hyspherical2.forest"))
		{
			AchievementManager.Instance.unlockAchievement("com.gameanalytics.hyspherical2.forest");
		}
		
		if (IsMapAreaPerfect(71, 100) && !AchievementManager.Instance.isUnlocked("com.gameanalytics.hyspherical2.country"))
		{
			AchievementManager.Instance.unlockAchievement("com.gameanalytics.hyspherical2.country");
		}
		
		if (IsMapAreaPerfect(1, 100) && !AchievementManager.Instance.isUnlocked("com.gameanalytics.hyspherical2.perfection"))
		{
			AchievementManager.Instance.unlockAchievement("com.gameanalytics.hyspherical2.perfection");
		}
		
		if (IsMapBonusAreaCompleted() && !AchievementManager.Instance.isUnlocked("com.gameanalytics.hyspherical2.borderline"))
		{
			AchievementManager.Instance.unlockAchievement("com.gameanalytics.hyspherical2.borderline");
		}
		
		if (SaveManager.User.SpheresCreated >= 100 && !AchievementManager.Instance.isUnlocked("com.gameanalytics.hyspherical2.casual"))
		{
			AchievementManager.Instance.unlockAchievement("com.gameanalytics.hyspherical2.casual");
		}
		
		if (SaveManager.User.SpheresCreated >= 300 && !AchievementManager.Instance.isUnlocked("com.gameanalytics.hyspherical2.rookie"))
		{
			AchievementManager.Instance.unlockAchievement("com.gameanalytics.hyspherical2.rookie");
		}
		
		if (SaveManager.User.SpheresCreated >= 500 && !AchievementManager.Instance.isUnlocked("com.gameanalytics.hyspherical2.seasoned"))
		{
			AchievementManager.Instance.unlockAchievement("com.gameanalytics.hyspherical2.seasoned");
		}
		
		if (SaveManager.User.SpheresCreated >= 1000 && !AchievementManager.Instance.isUnlocked("com.gameanalytics.hyspherical2.addict"))
		{
			AchievementManager.Instance.unlockAchievement("com.gameanalytics.hyspherical2.addict");
		}
		
		if (SaveManager.User.SpheresDestroyed >= 100 && !AchievementManager.Instance.isUnlocked("com.gameanalytics.hyspherical2.unlucky"))
		{
			AchievementManager.Instance.unlockAchievement("com.gameanalytics.hyspherical2.unlucky");
		}
		
		if (SaveManager.User.SpheresDestroyed >= 500 && !AchievementManager.Instance.isUnlocked("com.gameanalytics.hyspherical2.pwned"))
		{
			AchievementManager.Instance.unlockAchievement("com.gameanalytics.hyspherical2.pwned");
		}
	}

	/// <summary>
	/// Each two crashes cost one star, using integer division, clamped to 0 to 3. For example, 0 or
	/// 1 crash gives 3 stars, 3 crashes give 2, and 6 or more give 0.
	/// </summary>
	private int GetStars()
	{
		int crashes = GameStateManager.Instance.Crashes;
		int _2ndLostStars = Mathf.FloorToInt(crashes / 2);
		int stars = 3 - _2ndLostStars;
		return Mathf.Clamp(stars, 0, 3);
	}

	/// <summary>
	/// Projects a screen position onto the plane through refPos that faces the main camera. If the
	/// ray misses that plane, refPos is returned.
	/// </summary>
	private Vector3 ProjectOnCameraPlane(Vector2 screenPos, Vector3 refPos)
	{
		// Find the game camera
		Camera camera = Camera.main;
		var camTransform = camera.transform;
		
		// Setup a plane that is perpendicular to the cameras forward vector and that goes through the reference point
		var plane = new Plane(-camTransform.forward, refPos);
		
		// Compute the ray corresponding to the screen position
		var ray = camera.ScreenPointToRay(screenPos);
		
		// Raycast the ray agains the plane an find the exact world position
		var hitDist = 0.0f;
		
		// If for some reason the raycast fails, just use the last reference position
		if (!plane.Raycast(ray, out hitDist))
			return refPos;
		
		// Return the world point
		return ray.GetPoint(hitDist);
	}
	#endregion

	#region Public methods
	/// <summary>
	/// Forces completion by setting FINISHING and raising LevelFinishedEvent, so stars come from
	/// the crashes so far.
	/// </summary>
	public void OnDebugButtonClick()
	{
		GameStateManager.Instance.State = GameState.FINISHING;
		LevelFinishedEvent levelFinishedEvent = new LevelFinishedEvent();
		EventManager.instance.TriggerEvent(levelFinishedEvent);
	}
	#endregion

	#region Coroutines

	#endregion
}
