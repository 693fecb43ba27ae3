using UnityEngine;

/// <summary>
/// Replay recording and sharing through the recording plug-in. Stop, Pause and Resume do nothing
/// when there is nothing to stop, pause or resume.
/// </summary>
public class EveryplayManager : MonoBehaviour {
	static EveryplayManager _instance = null;

	public static EveryplayManager Instance {
		get {
			if(_instance == null) {
				GameObject manager = new GameObject("EveryplayManager");
				_instance = (EveryplayManager)manager.AddComponent(typeof(EveryplayManager));
				DontDestroyOnLoad(manager);
			}
			return _instance;
		}
	}

	public void StartRecording() {
		Everyplay.StartRecording();
	}

	public void StopRecording() {
		if(Everyplay.IsRecording()) {
			Everyplay.StopRecording();
		}
	}

	public void PauseRecording() {
		if(Everyplay.IsRecording() && !Everyplay.IsPaused()) {
			Everyplay.PauseRecording();
		}
	}

	public void ResumeRecording() {
		if(Everyplay.IsPaused()) {
			Everyplay.ResumeRecording();
		}
	}

	public void ShowSharingModal(Lvl level) {
		Everyplay.SetMetadata("level", level.Number);
		Everyplay.ShowSharingModal();
	}

	public void PlayLastRecording(Lvl level) {
		Everyplay.SetMetadata("level", level.Number);
		Everyplay.PlayLastRecording();
	}

	/// <summary>
	/// Opens the game's replay feed, where other players' runs of the level can be watched.
	/// </summary>
	public void ShowHelp(Lvl level) {
		Everyplay.SetMetadata("level", level.Number);
		Everyplay.ShowWithPath("/feed/game");
	}
}
