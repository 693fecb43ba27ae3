/*
 * Keeps one persistent controller that picks the UI language on first launch, caches the other
 * manager singletons, quits from the Map scene on the Android back key, and switches music and
 * sound preferences. On the web player, music is loaded into this object's own looping
 * AudioSource; on other platforms music and effects are muted or unmuted through SoundManager.
 * LoadAudioFromServer reads SaveManager.User.PlayMusic only after loading, so StartMusic and
 * StopMusic set that flag before anything is played or stopped.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Vectrosity;
using SmartLocalization;

public class ApplicationController : MonoBehaviour
{
	private SoundManager _sm;
	private PurchaseManager _pm;
	private AchievementManager _am;
	private NativeManager _nm;
	private EveryplayManager _em;
	private InputManager _input;
	private FacebookManager _face;
	
	private bool _dontRedirect = true;

	private int _backCount;
	private float _lastBack;
	private bool _isLoading;
	public int LASTLIVESCOUNT = 0;

	private static ApplicationController s_Instance;
	
	/// <summary>
	/// Lazily creates a GameObject that carries this component and a looping, non-autoplay
	/// AudioSource, and keeps it across scene loads; later calls return the same instance.
	/// </summary>
	public static ApplicationController Instance
	{
		get
		{
			if (s_Instance == null)
			{
				var obj = new GameObject("_ApplicationController");
				s_Instance = (ApplicationController) obj.AddComponent(typeof(ApplicationController));
				obj.AddComponent<AudioSource>();
				var audio = obj.GetComponentInChildren (typeof(AudioSource)) as AudioSource;
				audio.loop = true;
				audio.playOnAwake = false;
				DontDestroyOnLoad(obj);
			}
			return s_Instance;
		}
	}
	
	public string TIMETOSPAWN = "30:00";
	public string Version = "1.0.2";
	public bool IsPollReadyToShow = false;
	
    private void Awake()
    {
		SaveManager save = SaveManager.Instance;
		GameStateManager gm = GameStateManager.Instance;

		// Runs only while no language is stored. It falls back to "en" unless the system language
		// is supported, then saves the choice so later launches skip detection.
		if (!SaveManager.User.IsLanguageSet || SaveManager.User.Language == null) {
			SmartCultureInfo systemLanguage = LanguageManager.Instance.GetSupportedSystemLanguage();
			string systemISOLanguage = "en";
			if(systemLanguage != null &&  LanguageManager.Instance.IsLanguageSupported(systemLanguage)) {
				systemISOLanguage = systemLanguage.languageCode;
			}
			SaveManager.User.IsLanguageSet = true;
			SaveManager.User.Language= systemISOLanguage;
			SaveManager.Save();
		}
		
		// Applied on every launch, including when the stored value came from an earlier run.
		LanguageManager.Instance.ChangeLanguage(SaveManager.User.Language);
		Logger.Info("Language: " + SaveManager.User.Language);
    }
	
	private void Start()
	{
		Application.targetFrameRate = 60;
		_backCount = 0;
		_lastBack = 0;
		
		Handheld.SetActivityIndicatorStyle(
									AndroidActivityIndicatorStyle.Small);
		
		_sm = SoundManager.Instance;
		_pm = PurchaseManager.Instance;
		_nm = NativeManager.Instance;
		_am = AchievementManager.Instance;
		_em = EveryplayManager.Instance;
		_input = InputManager.Instance;
		_face = FacebookManager.Instance;

		// Only the web player loads music at start; other platforms leave music to SoundManager.
		if(Application.isWebPlayer)
		{
			StartCoroutine(LoadAudioFromServer());
		}
	}

	private void SetInit()
	{
		enabled = true;

		InitEvent e = new InitEvent();
		EventManager.instance.TriggerEvent(e);
	}
	
	private void OnHideUnity(bool isGameShown)
	{
		// A timeScale of 0 freezes time-scaled game updates while hidden, and 1 restores normal
		// speed.
		if(!isGameShown) {
			// pause the game - we will need to hide
			Time.timeScale = 0;
		} else {
			// start the game back up - we're getting focus again
			Time.timeScale = 1;
		}
	}

    void SwitchScene(string name)
    {
        // Fades to white over 0.3 seconds; the activity indicator and the level load happen only
        // once the fade completes.
        CameraFade.StartAlphaFade(Color.white, false, 0.3f, 0f, () =>
        {
            Handheld.StartActivityIndicator();
            Application.LoadLevel(name);
        });
    }

	private void Update()
	{
		if(Application.platform == RuntimePlatform.Android)
    	{
			// Checked on every frame the key is held, but it quits only when the loaded level's
			// file name is exactly "Map".
			if(Input.GetKey(KeyCode.Escape)) //If Back Button Pressed
			{
				string name = Path.GetFileName(Application.loadedLevelName);

		        if(name == "Map")
		        {
                    Application.Quit();
		        }
			}
        }
	}
	
	public bool ShouldRedirect()
	{
		// Returns true once at least one level has been completed.
		if(SaveManager.User.LevelsCompleted != 0)
		    return true; 

		return false;
	}
	
	private IEnumerator LoadAudioFromServer()
	{
		// Prevents overlapping loads; every exit path below clears the flag again.
		if(_isLoading)
			 yield break;

		_isLoading = true;
		// With a clip already present: if it is playing, nothing changes; if it is ready, only the
		// PlayMusic preference is applied; otherwise the clip is loaded again.
		if(GetComponent<AudioSource>() && GetComponent<AudioSource>().clip)
		{
			if(GetComponent<AudioSource>().isPlaying)
			{
				_isLoading = false;
				yield break;
			}

			if(GetComponent<AudioSource>().clip.isReadyToPlay)
			{
				if(SaveManager.User.PlayMusic)
					GetComponent<AudioSource>().Play();
				else
					GetComponent<AudioSource>().Stop();

				_isLoading = false;
				yield break;
			}
		}

		string fileType = "mp3";
		if(Application.isWebPlayer)
			fileType = "ogg";

		// For example, on mobile this is persistentDataPath + "/music.mp3".
		string fileName = Application.persistentDataPath + "/music." + fileType;

		// A file cached by an earlier download is read from disk; otherwise the clip is fetched
		// from the server.
		if(!Application.isWebPlayer && File.Exists(fileName))
		{
			WWW audioLoader = new WWW("file://" + fileName);
			while (!audioLoader.isDone)
				yield return null;

			GetComponent<AudioSource>().clip = audioLoader.GetAudioClip( false , false );
		}
		else
		{
			WWW audioLoader = new WWW("https://music-files.example/music." + fileType);
			while (!audioLoader.isDone)
				yield return null;

			GetComponent<AudioSource>().clip = audioLoader.GetAudioClip( false , false );
			// Caches the downloaded bytes so the next launch can load from persistentDataPath; the
			// web player may not write local files.
			if(!Application.isWebPlayer)
				File.WriteAllBytes(fileName, audioLoader.bytes);
		}

		// Plays only if the preference still asks for music, since StopMusic may clear it while
		// loading is under way.
		if(SaveManager.User.PlayMusic && !GetComponent<AudioSource>().isPlaying)
			GetComponent<AudioSource>().Play();

		_isLoading = false;
	}
	
	private void OnApplicationPause(bool pause)
	{
		Logger.Info("ApplicationController::OnApplicationPause");
	}

	private void OnApplicationQuit()
	{
		Logger.Info("ApplicationController::OnApplicationQuit");
	}

	private void OnDestroy()
	{
		Logger.Info("ApplicationController::OnDestroy");
	}


	public void StartMusic(string level)
	{
		// The flag is set first so a web load that is running or about to start honours it; other
		// platforms unmute through SoundManager.
		SaveManager.User.PlayMusic = true;
		if(Application.isWebPlayer)
		{
			StartCoroutine(LoadAudioFromServer());
		}
		else
		{
			bool musicMuted = SoundManager.MuteMusic(false);
		}
	}
	
	public void StopMusic()
	{
		// On the web player the AudioSource is stopped directly; elsewhere music is muted through
		// SoundManager.
		SaveManager.User.PlayMusic = false;
		if(Application.isWebPlayer)
		{
			if(GetComponent<AudioSource>() && GetComponent<AudioSource>().isPlaying)
				GetComponent<AudioSource>().Stop();
		}
		else
		{
			bool musicMuted = SoundManager.MuteMusic(true);
		}
	}

	//SFX turning off
	public void StartSFX()
	{
		// Stores the sound preference and unmutes effects through SoundManager; StopSFX mirrors
		// this by muting them.
		SaveManager.User.PlaySound = true;
		bool sfxMuted = SoundManager.MuteSFX(false);
	}
	
	public void StopSFX()
	{
		SaveManager.User.PlaySound = false;
		bool sfxMuted = SoundManager.MuteSFX(true);
	}



}
