using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets a fresh world: the host's scenes and assets, an empty save folder, the log captured,
/// and the game's process-wide statics as a new launch has them.
/// </summary>
public abstract class World : IDisposable {
	readonly StringWriter _log = new StringWriter();
	readonly TextWriter _console = Console.Out;

	protected World() {
		Setup.Register();
		Restart();
		Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "orbits-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Engine.PersistentDataPath);
		Console.SetOut(_log);
	}

	public void Dispose() {
		Console.SetOut(_console);
		Engine.Reset();
		Directory.Delete(Engine.PersistentDataPath, true);
	}

	static void SetStatic(Type type, string field, object value) {
		type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
	}

	/// <summary>Ends the world as a killed app does (no quit, no pause), keeping the save folder.</summary>
	protected static void Restart() {
		Engine.Reset();
		SetStatic(typeof(SaveManager), "_user", null);
		SetStatic(typeof(PurchaseManager), "_isInited", false);
	}

	/// <summary>What the game and the stand-ins have printed so far.</summary>
	protected string Log { get { return _log.ToString(); } }

	/// <summary>Launches as the player does: the managers, then the Map scene.</summary>
	protected void Launch() {
		Commands.Start();
	}

	/// <summary>Runs host commands, one a line, as a player types them.</summary>
	protected void Play(params string[] lines) {
		foreach (string line in lines)
			Commands.Run(line);
	}

	/// <summary>How many log lines hold text.</summary>
	protected int Count(string text) {
		return Log.Split('\n').Count(line => line.Contains(text));
	}

	protected static string Text(string path) {
		return Find<Text>(path).text;
	}

	protected static T Find<T>(string path) where T : Component {
		return Commands.Find(path).GetComponent<T>();
	}
}
