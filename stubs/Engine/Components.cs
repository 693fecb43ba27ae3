// Stand-in for the Unity engine: camera, renderers, materials, textures, sprites, animator and audio, which draw and play nothing but keep their values.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Camera : Behaviour {
		/// <summary>The active camera tagged MainCamera.</summary>
		public static Camera main { get { return GameObject.FindGameObjectsWithTag("MainCamera").Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null); } }

		/// <summary>For a field of view of 60 degrees.</summary>
		public Ray ScreenPointToRay(Vector3 position) {
			float tan = Mathf.Tan(30 * Mathf.Deg2Rad), aspect = (float)Screen.width / Screen.height;
			var direction = new Vector3((position.x / Screen.width * 2 - 1) * tan * aspect, (position.y / Screen.height * 2 - 1) * tan, 1);
			return new Ray(transform.position, transform.rotation * direction);
		}
	}

	public class Material : Object {
		public Color color = Color.white;
	}

	public class Renderer : Behaviour {
		static readonly List<string> layers = new List<string> { "Default" };
		/// <summary>Not shared: an Instantiate copy gets a new one.</summary>
		[NonSerialized] public Material material = new Material();
		public int sortingLayerID;
		public int sortingOrder;

		public string sortingLayerName {
			get { return sortingLayerID < layers.Count ? layers[sortingLayerID] : ""; }
			set {
				if (!layers.Contains(value)) layers.Add(value);
				sortingLayerID = layers.IndexOf(value);
			}
		}
	}

	public class SpriteRenderer : Renderer {
		public Color color = Color.white;
		public Sprite sprite;
	}

	public class MeshRenderer : Renderer {
	}

	public class TextMesh : Component {
		public string text = "";
		public Color color = Color.white;
	}

	public enum TextureFormat { RGB24 = 3 }

	public class Texture : Object {
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture {
		public Texture2D(int width, int height) {
			this.width = width;
			this.height = height;
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) {
		}

		public void ReadPixels(Rect source, int destX, int destY) {
		}

		public void Apply() {
		}
	}

	public class Sprite : Object {
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) {
			return new Sprite { name = texture.name };
		}
	}

	/// <summary>Plays nothing; keeps the pending triggers and the last state played, so a run can show them.</summary>
	public class Animator : Behaviour {
		public List<string> Triggers = new List<string>();
		public string State;

		public void SetTrigger(string name) {
			if (!Triggers.Contains(name)) Triggers.Add(name);
		}

		public void ResetTrigger(string name) {
			Triggers.Remove(name);
		}

		public void Play(string stateName) {
			State = stateName;
		}
	}

	public class CanvasGroup : Behaviour {
		public float alpha = 1;
		public bool interactable = true;
		public bool blocksRaycasts = true;
	}

	public class AudioClip : Object {
		public bool isReadyToPlay { get { return true; } }
	}

	/// <summary>Plays no sound; isPlaying follows Play and Stop.</summary>
	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool loop;
		public bool playOnAwake = true;
		public bool isPlaying { get; private set; }

		public void Play() {
			isPlaying = clip != null;
		}

		public void Stop() {
			isPlaying = false;
		}
	}
}
