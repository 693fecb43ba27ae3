using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Achievements and the leaderboard through the platform's Social API. Unlocked ids are kept in
/// memory, so isUnlocked works before Init has signed the player in.
/// </summary>
public class AchievementManager : MonoBehaviour {
	static AchievementManager _instance = null;

	HashSet<string> _unlocked = new HashSet<string>();

	public static AchievementManager Instance {
		get {
			if(_instance == null) {
				GameObject manager = new GameObject("AchievementManager");
				_instance = (AchievementManager)manager.AddComponent(typeof(AchievementManager));
				DontDestroyOnLoad(manager);
			}
			return _instance;
		}
	}

	public void Init() {
		Social.localUser.Authenticate(success => {
			if(success) {
				Social.LoadAchievements(achievements => {
					foreach(IAchievement achievement in achievements) {
						if(achievement.completed) {
							_unlocked.Add(achievement.id);
						}
					}
				});
			}
		});
	}

	public bool isUnlocked(string id) {
		return _unlocked.Contains(id);
	}

	public void unlockAchievement(string id) {
		_unlocked.Add(id);
		Social.ReportProgress(id, 100.0, success => {});
	}

	public void reportScore(int score, string leaderboardId) {
		Social.ReportScore(score, leaderboardId, success => {});
	}

	public void showLeaderBoards() {
		Social.ShowLeaderboardUI();
	}
}
