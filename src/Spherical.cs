/*
 * Runs a sphere that follows a Spline object. Awake colors it and halves its scale. Start
 * registers a non-obstacle in the spline's Spheres list, or delays obstacle setup by 0.1 s, and
 * hands speed, size and Vector to a Follower. When a non-obstacle hits a "Spherical"- or
 * "Obstacle"-tagged collider, it raises CRASHED and then runs DestroySphere. Other methods handle
 * blinking, scrub pauses through the Follower, and tweens toward a fixed center point.
 */
using UnityEngine;
using System.Collections.Generic;

public class Spherical : MonoBehaviour
{
	public Color32[] Colors;

	[SerializeField]
	public GameObject ObjectToOrbit;
	[SerializeField]
	public GameObject RenderedObject;
	
	private SpriteRenderer _renderer;
	[SerializeField]
	public TextMesh Counter;

	public int OrbitsBeforeDestruction;
	public int OrbitCount = -1;
	private Spline Spline;
	private Vector3 _originalScale;
	private SphereCollider _collider;
	private CircleCollider2D _collider2d;

	private bool _stop;
	
	public VectorBase Vector;
	private Follower _f;

	public bool IsObstacle;
	public bool Scrubbing;


	private OrbitChecker _orbitChecker;
	
	private void Awake()
	{
		_renderer = RenderedObject.GetComponent<SpriteRenderer>();
		_collider = GetComponentInChildren<SphereCollider>();
		if (_orbitChecker == null)
		{
			_orbitChecker = GetComponentInChildren<OrbitChecker>();
		}

		if (_orbitChecker != null && _orbitChecker.gameObject != null)
		{
			_orbitChecker.gameObject.SetActive(true);
		}

		if (IsObstacle)
		{
			_renderer.color = new Color32(137, 137, 137, 255);
		}
		else
		{
			// Random.Range with ints excludes the upper bound, so any index of Colors can be
			// picked; Colors must not be empty for non-obstacles.
			_renderer.color = Colors[Random.Range(0, Colors.Length)];
			if (ObjectToOrbit != null)
			{
				LeanTween.alpha(RenderedObject, 0f, 0.1f);
			}

		}

		// Scale is recorded before halving so Start can tween RenderedObject up to it.
		_originalScale = this.transform.localScale;
		transform.localScale = this.transform.localScale * 0.5f;
	}

	private void Start()
	{
		if (ObjectToOrbit != null)
		{
			Spline = ObjectToOrbit.GetComponent<Spline>();

			if (IsObstacle)
			{
				// Obstacles are not added to Spheres; their setup runs by name after 0.1 s.
				Invoke("InitAsObstacle", 0.1f);
			}
			else
			{
				Spline.Spheres.Add(this);

				Counter.color = Color.white;

				StartFollowing();
			}

			LeanTween.alpha(RenderedObject, 1f, 0.1f);
			LeanTween.scale(RenderedObject, _originalScale, 0.1f);
		}
		
	}

	public void SetColor(Color32 color)
	{
		_renderer.color = color;
	}

	private void InitAsObstacle()
	{
		Vector = Spline.Vector;
		OrbitsBeforeDestruction = 0;
		transform.parent = Spline.transform;
		_renderer.sortingLayerName = "Modals";
		_renderer.sortingOrder = 101;
		transform.SetAsLastSibling();
		StartFollowing();
	}

	private void StartFollowing()
	{

		_f = gameObject.GetComponent<Follower>();

		// Following starts only when Follower, Spline and Vector all exist; a non-obstacle relies
		// on Vector already being set.
		if (_f != null && Spline != null && Vector != null)
		{
			_f.speed = Spline.OrbitSpeed;
			_f.size = Spline.Size;
			_f.Initialize(Vector);

		}
	}

	private void Update()
	{
		// Obstacles get OrbitsBeforeDestruction 0, so their counter is not kept upright.
		if (OrbitsBeforeDestruction != 0)
		{
			Counter.gameObject.transform.rotation = Quaternion.identity;
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		if (IsObstacle)
		{
			return;
		}

		if (other.tag == "Spherical" || other.tag == "Obstacle")
		{
			Trace(false);

			Disable();

			if (other.tag == "Obstacle")
			{
				//Obstacle Type Other than Spherical crashed
				GameStateManager.Instance.Crashes++;
			}

			SphericalEvent evt = new SphericalEvent(this, SphericalEventType.CRASHED);
			EventManager.instance.TriggerEvent(evt);

			DestroySphere();

			if (_orbitChecker != null)
			{
				_orbitChecker.gameObject.SetActive(false);				
			}
		}
	}

	private void Blink()
	{
		if (_stop)
		{
			return;
		}

		// Each cycle fades to 0.5 and back over 0.3 s per step, then reschedules itself. _stop is
		// checked only at a cycle's start, so a running cycle finishes.
		LeanTween.alpha(RenderedObject, 0.5f, 0.3f).setEase(LeanTweenType.linear).setOnComplete(() =>
		{
			LeanTween.alpha(RenderedObject, 1f, 0.3f).setEase(LeanTweenType.linear).setOnComplete(() =>
			{
				Invoke("Blink", 0f);

			});
		});
	}

	private void Remove()
	{
		Destroy(gameObject);
	}

	public void MoveToCenter(bool expands = false, System.Action callback = null)
	{
		_stop = true;

		// Cancels blink tweens, restores full alpha, and clears rigidbody motion before moving to
		// (0, 5.5, 0) over 0.45 s. The callback runs only when expands is true; otherwise the
		// object is destroyed.
		LeanTween.cancel(RenderedObject);

		Color32 col = _renderer.color;
		col.a = 255;
		_renderer.color = col;
		Counter.gameObject.SetActive(false);
		GetComponent<Rigidbody>().velocity = Vector3.zero;
		GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
		gameObject.transform.rotation = Quaternion.identity;

		LeanTween.move(gameObject, new Vector3(0, 5.5f, 0), 0.45f).setOnComplete(delegate
		{
			if (expands)
			{
				LeanTween.scale(gameObject, new Vector3(25f, 25f, 0), 0.5f).setOnComplete(() =>
				{
					if (callback != null)
					{
						callback();
					}
				});
			}
			else
			{
				Destroy(gameObject);
			}
		});
	}

	public void ScaleOut(bool trigger = true, System.Action callback = null)
	{
		Disable();
		
		// The callback runs only when trigger is true, and the object is destroyed only when
		// trigger is false.
		LeanTween.scale (gameObject, new Vector3 (25f, 25f, 0), 0.5f).setOnComplete (() =>
		{
			if (trigger)
			{
				if (callback != null)
				{
					callback();
				}
			}
			else
			{
				Destroy(gameObject);
			}
		});
	}

	public void DestroySphere()
	{
		// The spline's count and list are updated at once. DESTROYED is raised after the 0.5 s
		// fade and 1.5× grow; this method does not destroy the object.
		Spline.CurrentSphereCount--;
		Spline.Spheres.Remove(this);

		LeanTween.alpha (RenderedObject, 0f, 0.5f);
		LeanTween.scale(gameObject, new Vector2(transform.localScale.x * 1.5f, transform.localScale.y * 1.5f), 0.5f).setOnComplete (() =>
		{
			SphericalEvent evt = new SphericalEvent(this, SphericalEventType.DESTROYED);
			EventManager.instance.TriggerEvent(evt);	
		});
	}

	public void Trace(bool start)
	{
		if (start)
		{
			_stop = false;
			Blink();
		}
		else
		{
			_stop = true;
			
		}
	}

	public void Enable()
	{
		_collider.enabled = true;
	}

	public void Disable()
	{
		_collider.enabled = false;
	}

	public void Halt()
	{
		if (_f != null)
		{
			_f.Halt();
		}
	}

	public void ScrubOn()
	{
		// The guards make repeated ScrubOn or ScrubOff calls do nothing after the first.
		if (Scrubbing)
		{
			return;
		}

		Scrubbing = true;
		if (_f != null)
		{
			_f.Halt();
		}
	}

	public void ScrubOff()
	{
		if (!Scrubbing)
		{
			return;
		}
		Scrubbing = false;
		if (_f != null)
		{
			_f.Go();
		}
	}
}
