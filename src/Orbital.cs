/*
 * Drives a movable orbital body that comes in three sizes. SetOrbitalSize, called from Start with
 * the serialized Size, finds the Small, Medium and Large child visuals, their fills and the
 * "CROSS" marker by name, so it must run before Activate, Show, Hide or FixedUpdate touch them.
 * EventManager events switch movement on at game start and pause it while scrubbing. Update then
 * moves the transform in one of three modes: back and forth between two points, around
 * DestinationPosition, or through CheckPoints. FixedUpdate and CanDrop/IsFree compare
 * CurrentSphereCount with the level's sphere limit or zero.
 */
using UnityEngine;

using System.Collections;

public class Orbital : MonoBehaviour, IEventListener
{
	[SerializeField]
	public DropArea DropArea;
	[SerializeField]
	public float OrbitSpeed;
	[SerializeField]
	public float OrbitRadius;
	[SerializeField]
	public float[] Radiusses;
	[SerializeField]
	public int Size;
	[SerializeField]
	public Vector3 StartPosition;
	[SerializeField]
	public Vector3 DestinationPosition;
	[SerializeField]
	public Vector3[] CheckPoints;
	[SerializeField]
	public bool IsLinear;
	[SerializeField]
	public bool IsCircularAroundDestination;
	[SerializeField]
	public bool UseCheckPoints;

	public int CurrentSphereCount = 0;
	
	private SphereCollider _collider;
	private GameObject Large;
	private GameObject Medium;
	private GameObject Small;
	private GameObject LargeFill;
	private GameObject MediumFill;
	private GameObject SmallFill;


	private GameObject ActiveVisualization;
	private Vector3 _currentDestination = Vector3.zero;

	public bool IsActive = true;

	private bool _hidden;
	private bool _isFull;
	private bool _isComplete;
	private Transform Parent;

	private bool _GameOn;
	private bool _Scrubbing;

	private int _currentCheckPoint;

	/// <summary>
	/// Always returns true. Only the SCRUBON and SCRUBOFF types of a SphericalEvent change state,
	/// and the spherical it carries is read but not used. Nothing in this class sets _GameOn back
	/// to false.
	/// </summary>
	bool IEventListener.HandleEvent( IEvent evt )
	{
		Hashtable table = evt.GetData() as Hashtable;

		string eventName = evt.GetName();
		switch (eventName)
		{
			case "SphericalEvent":
				Spherical sphericalEvent = table["spherical"] as Spherical;
				SphericalEventType type = (SphericalEventType)table["type"];
				switch (type)
			    {
					case SphericalEventType.SCRUBON:
						_Scrubbing = true;
						break;
					case SphericalEventType.SCRUBOFF:
						_Scrubbing = false;
						break;
			    }
			    break;
			case "GameStartedEvent":
				_GameOn = true;
			    break;
		}



		return true;
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.white;
		Gizmos.DrawWireSphere(transform.position, OrbitRadius);

		if (IsLinear)
		{
			Gizmos.color = Color.red;
			Gizmos.DrawLine(StartPosition, DestinationPosition);
		}
		else if (IsCircularAroundDestination)
		{
			Gizmos.color = Color.blue;
			// The circle's radius is the start-to-destination distance. For example, start (0,3,0)
			// around destination (0,0,0) draws a radius of 3.
			var radius = Mathf.Abs((DestinationPosition - StartPosition).magnitude);
			Gizmos.DrawWireSphere(DestinationPosition, radius);
		}

	}

	private void Start()
	{
		EventManager.instance.AddListener(this, "GameStartedEvent");
		EventManager.instance.AddListener(this, "SphericalEvent");

		Parent = transform;
		SetOrbitalSize(Size);

		if (IsLinear)
		{
			_currentDestination = DestinationPosition;
		}
		else if (UseCheckPoints)
		{
			// Movement heads for CheckPoints[1] first, so CheckPoints needs at least two entries
			// or Update indexes out of range.
			_currentCheckPoint = 1;
		}
	}

	

	private void FixedUpdate()
	{
		if (GameStateManager.Instance.State == GameState.STARTED)
		{
			if (CurrentSphereCount > 0)
			{
				

				// Only the fill matching Size switches layer; a Size outside 0–2 changes nothing.
				// Any spheres present put it on layer 0, none put it on layer 8.
				if (Size == 2)
				{
					LargeFill.layer = 0;
				}
				else if (Size == 1)
				{
					MediumFill.layer = 0;
				}
				else if (Size == 0)
				{
					SmallFill.layer = 0;
				}
			}
			else if (CurrentSphereCount == 0)
			{
				if (Size == 2)
				{
					LargeFill.layer = 8;
				}
				else if (Size == 1)
				{
					MediumFill.layer = 8;
				}
				else if (Size == 0)
				{
					SmallFill.layer = 8;
				}
			}
		}

	}

	public bool CanDrop()
	{
		// Both the drop area must accept and the count must be below the current level's maximum.
		return DropArea.CanDrop() && CurrentSphereCount < GameStateManager.Instance.MaxSpheresCurrentLevel;
	}

	public bool IsFree()
	{
		return CurrentSphereCount < GameStateManager.Instance.MaxSpheresCurrentLevel;
	}

	/// <summary>
	/// Layer and a 0.1 s alpha tween mark the state: 1 when active, 0.5 when not. Only the visual
	/// pair for the current Size is faded.
	/// </summary>
	public void Activate(bool state)
	{
		if (state == true)
		{
			IsActive = true;
			ActiveVisualization.layer = 0;

			if (Size == 0)
			{
				LeanTween.alpha(Small, 1f, 0.1f);
				LeanTween.alpha(SmallFill, 1f, 0.1f);
				
			}

			if (Size == 1)
			{
				LeanTween.alpha(Medium, 1f, 0.1f);
				LeanTween.alpha(MediumFill, 1f, 0.1f);
			}

			if (Size == 2)
			{
				LeanTween.alpha(Large, 1f, 0.1f);
				LeanTween.alpha(LargeFill, 1f, 0.1f);
			}
		}
		else
		{
			IsActive = false;
			ActiveVisualization.layer = 8;
			
			if (Size == 0)
			{
				LeanTween.alpha(Small, 0.5f, 0.1f);
				LeanTween.alpha(SmallFill, 0.5f, 0.1f);
			}

			if (Size == 1)
			{
				LeanTween.alpha(Medium, 0.5f, 0.1f);
				LeanTween.alpha(MediumFill, 0.5f, 0.1f);
			}

			if (Size == 2)
			{
				LeanTween.alpha(Large, 0.5f, 0.1f);
				LeanTween.alpha(LargeFill, 0.5f, 0.1f);
			}
		}
	}

	private void SetAlpha()
	{
		LeanTween.alpha(Small, 1f, 0.5f);
		LeanTween.alpha(Medium, 1f, 0.5f);
		LeanTween.alpha(Large, 1f, 0.5f);
		
		LeanTween.alpha(SmallFill, 1f, 0.5f);
		LeanTween.alpha(MediumFill, 1f, 0.5f);
		LeanTween.alpha(LargeFill, 1f, 0.5f);
	}

	/// <summary>
	/// Hide moves all three size visuals to layer 8. Show restores only the current size's one, and
	/// the _hidden flag keeps SetOrbitalSize from undoing Hide.
	/// </summary>
	public void Hide()
	{
		_hidden = true;
		Small.layer = 8;
		Medium.layer = 8;
		Large.layer = 8;
	}

	public void Show()
	{
		_hidden = false;
		if (Size == 0)
		{
			Small.layer = 0;
		}

		if (Size == 1)
		{
			Medium.layer = 0;
		}
		
		if (Size == 2)
		{
			Large.layer = 0;
		}
	}

	public void SetOrbitalSize(int size)
	{
		Size = size;

		// Radiusses must have an entry at index Size; for example, Size 2 needs a length of at
		// least 3.
		OrbitRadius = Radiusses[Size];

		// Requires a Rigidbody on this object; the spin is about the z axis at OrbitSpeed.
		GetComponent<Rigidbody>().angularVelocity = new Vector3(0, 0, OrbitSpeed);
		SphereCollider collider = gameObject.GetComponentInChildren(typeof(SphereCollider)) as SphereCollider;
		_collider = collider;



		// Every child whose tag starts with "Orbital" is first put on layer 8. Only the outline
		// matching Size returns to layer 0, and only when not hidden. Fills wait for FixedUpdate,
		// and the cross waits for Activate(true).
		foreach (var trans in gameObject.GetComponentsInChildren<Transform>())
		{
			if (trans.gameObject.tag.StartsWith("Orbital"))
			{
				trans.gameObject.layer = 8;

				switch (trans.gameObject.name)
				{
					case "OrbitalLarge":
						Large = trans.gameObject;

						if (Size == 2 && !_hidden)
						{
							Large.layer = 0;
						}
						break;
					case "OrbitalLargeFill":
						LargeFill = trans.gameObject;
						break;
					case "OrbitalMedium":
						Medium = trans.gameObject;

						if (Size == 1 && !_hidden)
						{
							Medium.layer = 0;
						}
						break;
					case "OrbitalMediumFill":
						MediumFill = trans.gameObject;
						break;
					case "OrbitalSmall":
						Small = trans.gameObject;

						if (Size == 0 && !_hidden)
						{
							Small.layer = 0;
						}
						break;
					case "OrbitalSmallFill":
						SmallFill = trans.gameObject;
						break;
					case "CROSS":
						ActiveVisualization = trans.gameObject;
						ActiveVisualization.layer = 8;
						break;
				}
			}
		}

		// Fades all six visuals to full opacity over 0.5 s.
		SetAlpha();
	}

	private void Update()
	{
		if (_GameOn && !_Scrubbing)
		{
			if (IsLinear)
			{
				// Lerp with Time.deltaTime as factor covers a fraction of the remaining gap each
				// frame, so motion eases in near the target.
				Parent.position = Vector3.Lerp(Parent.position, _currentDestination, Time.deltaTime);

				Vector3 distance = Parent.position - _currentDestination;
			
				// Within 0.05 units the target flips. If the current target equals StartPosition,
				// the body heads to DestinationPosition next; otherwise it heads back to
				// StartPosition. Start sets the first target to DestinationPosition.
				if (Mathf.Abs(distance.magnitude) < 0.05f)
				{
					Vector3 calc = _currentDestination - StartPosition;
					if (calc.sqrMagnitude == 0f)
					{
						_currentDestination = DestinationPosition;
					}
					else
					{
						_currentDestination = StartPosition;
					}

				}
			}
			else if (IsCircularAroundDestination)
			{
				// Speed in degrees per second is OrbitSpeed × 15; for example, OrbitSpeed 2 gives
				// 30°/s around the z axis through DestinationPosition. Resetting the rotation
				// keeps the body itself from turning.
				Parent.RotateAround(DestinationPosition, Vector3.forward, OrbitSpeed * 15 * Time.deltaTime);
				Parent.rotation = Quaternion.identity;


			}
			else if (UseCheckPoints)
			{
				Parent.position = Vector3.Lerp(Parent.position, CheckPoints[_currentCheckPoint], Time.deltaTime);

				Vector3 distance = Parent.position - CheckPoints[_currentCheckPoint];
				if (Mathf.Abs(distance.magnitude) < 0.05f)
				{
					// After the last checkpoint the index wraps to 0, so the path loops.
					_currentCheckPoint += 1;
					if (_currentCheckPoint >= CheckPoints.Length)
					{
						_currentCheckPoint = 0;
					}
				}
			}
		}
	}
}
