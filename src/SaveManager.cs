/*
 * Keeps one User in a static field and persists it as JSON under a fixed file name. The User
 * getter loads on first access. Load migrates older versions, tops up the level list, or creates
 * and saves a fresh user when nothing was loaded. Saves run on pause, on quit and on explicit
 * calls.
 */
using UnityEngine;
using Newtonsoft.Json;
using System;
using SmartLocalization;

public class SaveManager : MonoBehaviour {
	static SaveManager _instance = null;
	static string _fileName = "newuser";
	public static string VERSION = "4.0";

	static User _user;
	
	public static SaveManager Instance {
		get {
			if(_instance == null) {
				GameObject loader = new GameObject("SaveManager");
				_instance = (SaveManager)loader.AddComponent(typeof(SaveManager));				
				DontDestroyOnLoad(loader);
			}
			return _instance;
		}
	}

	public static User User {
		get {
			if(_user == null) {
				Logger.Info ("SaveManager Had No User -> Load Before Return!");
				return Load();
			} else return _user;
		}
	}
	
	void Start () {
		Load();
	}
	
	/// <summary>
	/// Awake and Start each call Load, and each load replaces _user with the stored copy.
	/// </summary>
	void Awake() {
		Logger.Info("SaveManager::Awake");
		Load();
	}
	
	void OnApplicationPause(bool pause) {
		Logger.Info("SaveManager::OnApplicationPause");
		
		if(pause) Save();
	}
	
	void OnApplicationQuit() {
		Logger.Info("SaveManager::OnApplicationQuit");
		
		User.ShowStartView = true;
		
		Save();
	}
	
	void OnDestroy() {
		Logger.Info("SaveManager::OnDestroy");
	}
	
	public static void Save() {
		Logger.Info("SaveManager::Save");

		// Reads the field rather than User, so saving never triggers a load.
		if(_user == null) {
			Logger.Info ("ABORT! Trying to save NULLified User.");
			return;
		}
	
		string rawJson = JsonConvert.SerializeObject(_user);
		ES2.Save(rawJson, _fileName);
	}
	
	static User Load()
	{
		Logger.Info("SaveManager::Load");
		
		if(ES2.Exists(_fileName))
		{
			string rawJson = ES2.Load<string>(_fileName);
			_user = JsonConvert.DeserializeObject<User>(rawJson);

			// Migration runs before the level top-up, and levels added by the top-up reach storage
			// only on the next Save.
			if(_user.Version != VERSION)
			{
				Migrate(_user.Version);
			}
			
			// update levels if changed
			if(_user.Levels.Count < 130)
				_user.CreateJungleLevels();
		}

		if(_user == null)
		{
			_user = new User();
			_user.Init();
			Save ();
		}

		return _user;
	}

	static void Migrate(string userVersion)
	{
		// Version 3.0 only needs RemoveAds cleared; any other older version also resets both timer
		// fields to now and turns push off.
		if(userVersion == "3.0") {
			_user.RemoveAds = false;
		} else {
			_user.LuckyCat = DateTime.Now.ToBinary();
			_user.SkipLevelVideo = DateTime.Now.ToBinary();
			_user.PushActivated = false;
			_user.RemoveAds = false;
		}

		_user.Version = VERSION;

		// After saving, the user is reloaded from storage so _user holds the freshly deserialized
		// copy.
		Save();
		
		string rawJson = ES2.Load<string>(_fileName);
		_user = JsonConvert.DeserializeObject<User>(rawJson);
	}

	public static void ResetUser()
	{
		_user = new User();
		_user.Init();
		Save();
	}
}
