using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: `[script-file] [--save DIR]`. Reads commands, one a line, from the file or standard input.
/// </summary>
public static class Program {
	public static void Main(string[] args) {
		string script = null;
		string save = "save";
		for(int i = 0; i < args.Length; i++) {
			if(args[i] == "--save")
				save = args[++i];
			else
				script = args[i];
		}
		Engine.PersistentDataPath = Path.GetFullPath(save);
		Directory.CreateDirectory(Engine.PersistentDataPath);
		Setup.Register();
		Commands.Start();
		TextReader input = script == null ? Console.In : File.OpenText(script);
		string line;
		while((line = input.ReadLine()) != null) {
			line = line.Trim();
			if(line == string.Empty || line.StartsWith("#"))
				continue;
			Console.WriteLine("> " + line);
			try {
				if(!Commands.Run(line))
					break;
			} catch(Exception e) {
				Console.WriteLine(e);
			}
		}
	}
}

/// <summary>
/// The typed commands. Each one that acts is followed by a few frames.
/// </summary>
public static class Commands {
	const float After = 0.1f;
	static GameObject _held;

	/// <summary>
	/// Starts as the player does: the application controller, then the Map scene.
	/// </summary>
	public static void Start() {
		_ = ApplicationController.Instance;
		Application.LoadLevel("Map");
		Engine.Run(After);
	}

	/// <summary>
	/// Runs one command line; false after `quit`.
	/// </summary>
	public static bool Run(string line) {
		string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		switch(words[0]) {
			case "load":
				Application.LoadLevel(words[1]);
				break;
			case "wait":
				Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
				return true;
			case "tap":
				GameObject tapped = Find(words[1]);
				Finger("OnFingerDown", new FingerDownEvent { Selection = tapped });
				Finger("OnFingerUp", new FingerUpEvent { Selection = tapped });
				break;
			case "hold":
				_held = Find(words[1]);
				Finger("OnFingerDown", new FingerDownEvent { Selection = _held });
				break;
			case "release":
				Finger("OnFingerUp", new FingerUpEvent { Selection = _held });
				_held = null;
				break;
			case "click":
				Click(Find(words[1]), words[2].Split(new[] { ' ' }, 2));
				break;
			case "press":
				Button button = Find(words[1]).GetComponent<Button>();
				if(button == null || !button.isActiveAndEnabled)
					throw new ArgumentException("no button to press at " + words[1]);
				button.onClick.Invoke();
				break;
			case "pause":
				Engine.Pause(bool.Parse(words[1]));
				break;
			case "key":
				KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1]);
				Engine.PressKey(key);
				Engine.Step();
				Engine.ReleaseKey(key);
				break;
			case "friend":
				Facebook.Unity.FB.AddFriend(words[1], int.Parse(words[2]));
				break;
			case "show":
				Show(Find(words[1]).transform, string.Empty);
				return true;
			case "user":
				ShowUser();
				return true;
			case "quit":
				Application.Quit();
				return false;
			default:
				Console.WriteLine("unknown command: " + words[0]);
				return true;
		}
		Engine.Run(After);
		return true;
	}

	/// <summary>
	/// The object at a "/"-separated path of names from a root object.
	/// </summary>
	public static GameObject Find(string path) {
		string[] parts = path.Split(new[] { '/' }, 2);
		GameObject root = GameObject.Find(parts[0]);
		Transform found = root == null ? null : parts.Length == 1 ? root.transform : root.transform.Find(parts[1]);
		if(found == null)
			throw new ArgumentException("no object at " + path);
		return found.gameObject;
	}

	/// <summary>
	/// Delivers a finger event where the scene's finger detectors would: to the _GameController.
	/// </summary>
	static void Finger(string message, object fingerEvent) {
		Find("_GameController").SendMessage(message, fingerEvent);
	}

	/// <summary>
	/// A button's call: `Component.Method` (an instance or static method) with at most one argument.
	/// </summary>
	static void Click(GameObject target, string[] call) {
		string[] names = call[0].Split('.');
		Component component = target.GetComponent(names[0]);
		if(component == null)
			throw new ArgumentException(target.name + " has no " + names[0]);
		int count = call.Length - 1;
		MethodInfo method = component.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
			.Where(m => m.Name == names[1] && m.GetParameters().Length >= count && m.GetParameters().Skip(count).All(p => p.IsOptional))
			.OrderBy(m => m.GetParameters().Length).First();
		object[] arguments = method.GetParameters().Select((p, i) => i < count ? Value(call[1], p.ParameterType) : p.DefaultValue).ToArray();
		try {
			method.Invoke(component, arguments);
		} catch(TargetInvocationException e) {
			ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		}
	}

	static object Value(string text, Type type) {
		if(text.StartsWith("@")) {
			GameObject go = Find(text.Substring(1));
			return type == typeof(GameObject) ? (object)go : go.GetComponent(type);
		}
		return type == typeof(string) ? text : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Prints the object and its children: active state, texts (with the size of a rescaled one) and values.
	/// </summary>
	static void Show(Transform transform, string indent) {
		StringBuilder line = new StringBuilder(indent + transform.name);
		if(!transform.gameObject.activeSelf)
			line.Append(" (inactive)");
		Text text = transform.GetComponent<Text>();
		if(text != null)
			line.Append(" \"" + text.text + "\"");
		if(text != null && transform.GetComponent<UITextRescaler>() != null)
			line.Append(" size " + text.fontSize);
		TextMesh mesh = transform.GetComponent<TextMesh>();
		if(mesh != null)
			line.Append(" \"" + mesh.text + "\"");
		Slider slider = transform.GetComponent<Slider>();
		if(slider != null)
			line.Append(string.Format(CultureInfo.InvariantCulture, " value {0:0.##} of {1:0.##}", slider.value, slider.maxValue));
		MapLevelView node = transform.GetComponent<MapLevelView>();
		if(node != null)
			line.Append(" " + node.Properties.State + ", " + node.Properties.Stars + " stars");
		Animator animator = transform.GetComponent<Animator>();
		if(animator != null && animator.Triggers.Count > 0)
			line.Append(" triggers " + string.Join(" ", animator.Triggers));
		if(animator != null && animator.State != null)
			line.Append(" playing " + animator.State);
		Console.WriteLine(line);
		foreach(Transform child in transform)
			Show(child, indent + "  ");
	}

	/// <summary>
	/// Prints the save: its coins and flags, then each level's stars and lock.
	/// </summary>
	static void ShowUser() {
		User user = SaveManager.User;
		Console.WriteLine(string.Join(", ", typeof(User).GetFields().Where(f => f.Name != "Levels").Select(f => f.Name + " " + f.GetValue(user))));
		foreach(var row in user.GetAllLevels().Select((level, i) => new { level, i }).GroupBy(x => x.i / 10)) {
			Console.WriteLine(string.Join("  ", row.Select(x => x.level.ID + " " + x.level.Stars + (x.level.Locked ? " locked" : " open"))));
		}
	}

}
