/*
 * Places a shape prefab in the scene for the player to drop spheres into, and moves it. On Start
 * it loads the prefab that matches SplineType from Resources and copies its settings into the
 * prefab's VectorBase. It also finds the CROSS visualization and, one physics step later, moves
 * the drop area and checkpoint to the shape's drop point. Each Update, once the game has started,
 * the start delay has passed and no sphere is scrubbing, the transform ping-pongs between two
 * points, orbits DestinationPosition, or loops through CheckPoints. Activate, Hide, Show and
 * SetAsObstacle set the shape's visual state. CanDrop, IsFree and IsEmpty compare the sphere count
 * with the level's limit.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Spline : MonoBehaviour, IEventListener
{
	[SerializeField]
	public SplineType Type;

	[SerializeField]
	public ShapeDirection Direction;
	
	[SerializeField]
	public GameObject SplineAsset;
	
	[SerializeField]
	public GameObject _DropArea;
	
	private DropArea DropArea;
	
	[SerializeField]
	public GameObject _CheckPoint;

	[SerializeField]
	public float OrbitSpeed;
	
	[SerializeField]
	public float Size;
	
	[SerializeField]
	public float Control1;
	
	[SerializeField]
	public float Control2;
	
	[SerializeField]
	public Vector3 StartPosition;
	
	[SerializeField]
	public Vector3 DestinationPosition;
	
	[SerializeField]
	public Vector3[] CheckPoints;
	
	[SerializeField]
	public AnimationCurve Curve;
	
	[SerializeField]
	public float AnimationTime;
	
	[SerializeField]
	public float AnimationDelay;
	
	[SerializeField]
	public float CurrentAnimationDuration;
	
	[SerializeField]
	public bool IsLinear;
	
	[SerializeField]
	public bool IsCircularAroundDestination;
	
	[SerializeField]
	public bool UseCheckPoints;

	[SerializeField]
	public VectorBase Vector;
	
	[SerializeField]
	public float DropPoint;

    /// <summary>
    /// Start replaces this with an empty list, so entries set before play are discarded; Update
    /// scans it every frame for scrubbing spheres.
    /// </summary>
    public List<Spherical> Spheres;
    /// <summary>
    /// CanDrop, IsFree and IsEmpty compare this against GameStateManager's MaxSpheresCurrentLevel.
    /// </summary>
    public int CurrentSphereCount = 0;

    private SphereCollider _collider;
	private GameObject ActiveVisualization;
	private bool _hidden;
	private bool _isFull;
	private bool _isComplete;
	private bool _motionEnabled;

	private Transform Parent;
    private bool _GameOn = false;
	private bool _Scrubbing = false;

	// These Vectors define the current target to which 
	// the spline will travel towards when IsLinear
	// is true.
    public bool IsActive = true;  // Is this spline the chosen one by the player?

	/// <summary>
	/// In linear mode, holds the endpoint the transform is heading toward.
	/// </summary>
	private Vector3 _currentDestination = Vector3.zero;

	// Checkpoints
	private int _currentCheckPoint;

	// Center of circle gizmo
	private Transform _cross;

	public bool IsObstacle = false;
	public GameObject Arrow;
	public GameObject DropPointGreenDot;

    #region IEventListener Members

    /// <summary>
    /// Only GameStartedEvent has an effect: it sets _GameOn, which gates both motion in Update and
    /// CanDrop; every event returns true.
    /// </summary>
    bool IEventListener.HandleEvent(IEvent evt)
    {
        Hashtable data = evt.GetData() as Hashtable;
        string name = evt.GetName();

        switch (name)
        {
            case "GameStartedEvent":
                {
                    _GameOn = true;
                    break;
                }
        }

        return true;
    }

    #endregion

    /// <summary>
    /// Editor drawing only: the white sphere shows Size. In circular mode, the blue sphere's radius
    /// is the distance from StartPosition to DestinationPosition. In checkpoint mode, the red path
    /// is closed back to StartPosition.
    /// </summary>
    void OnDrawGizmos()
	{
		Gizmos.color = Color.white;
		Gizmos.DrawWireSphere(transform.position, Size);
		
		if(IsLinear) {
			Gizmos.color = Color.red;
			Gizmos.DrawLine(StartPosition, DestinationPosition);
		} else {
			if(IsCircularAroundDestination) {
				Gizmos.color = Color.blue;
				Gizmos.DrawWireSphere(DestinationPosition, Mathf.Abs((DestinationPosition - StartPosition).magnitude));
			} else if(UseCheckPoints) {
				Gizmos.color = Color.red;
				Vector3 previousPoint = StartPosition;
				foreach(Vector3 currentPoint in CheckPoints) {
					Gizmos.DrawLine(previousPoint, currentPoint);
					previousPoint = currentPoint;
				}
				Gizmos.DrawLine(previousPoint, StartPosition);
			}
		}
	}
	
	// Use this for initialization
	void Start ()
	{
        Spheres = new List<Spherical>();

        _cross = transform.Find("CROSS");
		if (_cross != null) {
			_cross.GetComponent<SpriteRenderer>().color = new Color32(137, 137, 137, 255);
		}
		
		EventManager.instance.AddListener(this, "GameStartedEvent");
		EventManager.instance.AddListener(this, "SphericalEvent");

		// A zero delay enables motion at once; otherwise Update enables it once more than
		// AnimationDelay seconds have passed since LevelStartedTime.
		if (AnimationDelay==0) _motionEnabled = true;
		
		// LoadAsset must assign Vector before SetOrbitalSize runs, because SetAlpha there calls
		// Vector.SetState.
		LoadAsset();
		
		DropArea = gameObject.GetComponentInChildren<DropArea>();
		Parent = transform;
		SetOrbitalSize(Size);

		// Checkpoint mode starts at index 1, so CheckPoints needs at least two entries, and
		// CheckPoints[0] is reached only after wrapping.
		if (IsLinear) {
			_currentDestination = DestinationPosition;
		} else if(UseCheckPoints) {
			_currentCheckPoint = 1;
		}

		CurrentAnimationDuration = 0;

		StartCoroutine(AdjustCheckAndDropPoints());
	}

	IEnumerator AdjustCheckAndDropPoints()
	{
		// The shape's line is read after the first fixed step rather than in Start. Both objects
		// are then moved to the point at the drop-point fraction along it; if either reference is
		// unset, only log lines are written.
		yield return new WaitForFixedUpdate();

		if (_DropArea && _CheckPoint) {
			var line = Vector.GetLine();
			var point = line.GetPoint3D01(Vector.GetDropPoint());
			
			_DropArea.transform.position = point;
			_CheckPoint.transform.position = point;
		} else {
			Logger.Info("Got no _DropArea or _CheckPoint: " +  gameObject.name);
			Logger.Info(_DropArea == null);
			Logger.Info(_CheckPoint == null);
		}
	}

	VectorBase InstantiateShape(string theType)
	{
		// The prefab path and the component name are the same string, so "HalfCircle" loads
		// Splines/HalfCircle and returns its HalfCircle component as a VectorBase.
		SplineAsset = Resources.Load(string.Format("Splines/{0}", theType), typeof(GameObject)) as GameObject;
		var _asset = Instantiate(SplineAsset, Vector3.zero, Quaternion.identity) as GameObject;
		
		return _asset.GetComponent(theType) as VectorBase;
	}
	
	void LoadAsset()
	{
		VectorBase _vector = null;
		
		switch (Type) {
			case SplineType.CIRCLE:
				_vector = InstantiateShape("Circle");
				break;
			case SplineType.ELLIPSE:
				_vector = InstantiateShape("Ellipse");
				break;
			case SplineType.HALF_CIRCLE:
				_vector = InstantiateShape("HalfCircle");
				break;
			case SplineType.HALF_TRIANGLE:
				_vector = InstantiateShape("HalfTriangle");
				break;
			case SplineType.QUARTER_CIRCLE:
				_vector = InstantiateShape("QuarterCircle");
				break;
			case SplineType.SQUARE:
				_vector = InstantiateShape("Square");
				break;
			case SplineType.TRIANGLE:
				_vector = InstantiateShape("Triangle");
				break;
			case SplineType.RECTANGLE:
				_vector = InstantiateShape("Rectangle");
				break;
			case SplineType.LINE_BACK_AND_FORTH:
				_vector = InstantiateShape("LineBF");
				break;
			case SplineType.LINE_REPEATING:
				_vector = InstantiateShape("LineR");
				break;
		}
		
		// An unmatched SplineType leaves _vector null, so Vector is never assigned.
		if (_vector != null) {

			_vector.Direction = Direction;
			_vector.size = Size;
			_vector.DrawTransform = transform;
			_vector.speed = OrbitSpeed;
			_vector.dropPoint = DropPoint;
			_vector.Control1 = Control1;
			_vector.Control2 = Control2;
			Vector = _vector;

		}
	}

	void FixedUpdate()
	{
	}

    public bool CanDrop()
    {
        // All three must hold: the drop area accepts, the count is below the level maximum, and
        // the game has started. For example, with a maximum of 3 and a count of 3 it returns
        // false.
        return DropArea.CanDrop() && CurrentSphereCount < GameStateManager.Instance.MaxSpheresCurrentLevel && _GameOn == true;
    }

	public bool IsFree()
	{
		return CurrentSphereCount < GameStateManager.Instance.MaxSpheresCurrentLevel;
	}

	public bool IsEmpty()
	{
		return CurrentSphereCount <= 0;
	}

    public void Activate(bool state)
    {
		ActiveVisualization.layer = 0;
        IsActive = state;
        UpdateVectorState();

		if (DropPointGreenDot != null) {
			DropPointGreenDot.SetActive(state);
		}
    }

    private void UpdateVectorState()
    {
        // Free and empty gives EMPTY with the arrow shown, and free with spheres gives DEFAULT.
        // Both full and empty, which happens only when the maximum is 0 or less, gives
        // EMPTY_AND_LOCKED; a full shape holding spheres keeps its previous state. An inactive
        // shape fades to half alpha and is LOCKED, with its cross and arrow hidden.
        if (IsActive == true)
        {
			LeanTween.alpha(ActiveVisualization, 1.0f, 0.1f);
			SetCrossState(true);
			SetArrowState(false);
			if (IsFree() && IsEmpty()) {
				Vector.SetState(ShapeState.EMPTY);
				SetArrowState(true);
			} else if (IsFree()) {
				Vector.SetState(ShapeState.DEFAULT);
			} else if (IsEmpty()) {
				Vector.SetState(ShapeState.EMPTY_AND_LOCKED);
			}
        }
        else
        {
			LeanTween.alpha(ActiveVisualization, 0.5f, 0.1f);
			Vector.SetState(ShapeState.LOCKED);
			SetCrossState(false);
			SetArrowState(false);
        }
    }

	/// <summary>
	/// Only sets EMPTY_AND_LOCKED, which serves as the starting state after SetOrbitalSize.
	/// </summary>
	private void SetAlpha()
    {
        Vector.SetState(ShapeState.EMPTY_AND_LOCKED);
    }
	
	public void Hide()
	{
		_hidden = true;
		Vector.SetState(ShapeState.HIDDEN);
	}
	
	public void Show()
	{
		_hidden = false;
		Vector.SetState(ShapeState.EMPTY);
	}

	public void SetOrbitalSize(float size)
	{
		Size = size;
		
		var _collider = gameObject.GetComponentInChildren(typeof(SphereCollider)) as SphereCollider;
		this._collider = _collider;
		
		var _components = gameObject.GetComponentsInChildren<Transform>();
		// Children whose tag starts with "Orbital" move to layer 8 until the one named CROSS is
		// reached. It becomes ActiveVisualization and the loop stops, so later children keep their
		// layer. Activate and UpdateVectorState depend on it being found here.
		foreach (var t in _components) {
			if (t.gameObject.tag.StartsWith("Orbital")) {
				t.gameObject.layer = 8;
				
				if (t.gameObject.name == "CROSS") {
					ActiveVisualization = t.gameObject;
					ActiveVisualization.layer = 8;
					break;
				}
				
			}
		}

		SetAlpha();
	}

	public void SetArrowState(bool state)
	{
		if (Arrow != null) {
			Arrow.SetActive(state);
		}
	}

	public void SetCrossState(bool state)
	{
		if (_cross != null) {
			_cross.gameObject.SetActive(state);
		}
	}

	public void SetAsObstacle(bool isPreview = false)
	{
		// An obstacle is never the player's active shape; a preview shows OBSTACLE_PREVIEW, and
		// otherwise the shape is LOCKED.
		IsObstacle = true;
		IsActive = false;
		Vector.SetState(isPreview ? ShapeState.OBSTACLE_PREVIEW : ShapeState.LOCKED);

		LeanTween.alpha(ActiveVisualization, 1.0f, 0.1f);
	}

	void Update()
	{
		if (!_motionEnabled && (Time.time - GameStateManager.Instance.LevelStartedTime > AnimationDelay)) {
			_motionEnabled = true;
		}

		// A single scrubbing sphere pauses all motion for the whole frame.
		_Scrubbing = false;
		for (int i = 0 ; i < Spheres.Count ; i++)
		{
			if (Spheres[i].Scrubbing == true)
			{
				_Scrubbing = true;
				break;
			}
		}

		if(_GameOn && _Scrubbing == false && _motionEnabled) {

            CurrentAnimationDuration += Time.deltaTime;
			if(IsLinear) {
				// Each frame moves a curve-valued fraction of the remaining distance: a curve
				// value of 0.5 covers half the gap. Within 0.05 units the timer resets and the
				// target swaps: StartPosition leads next to DestinationPosition, and any other
				// target leads to StartPosition.
				Parent.localPosition = Vector3.Lerp(Parent.localPosition, _currentDestination, Curve.Evaluate(CurrentAnimationDuration/AnimationTime));
				Vector3 diff = Parent.localPosition - _currentDestination;
				if(Mathf.Abs(diff.magnitude) < 0.05f) {
					CurrentAnimationDuration = 0;
					Vector3 diff2 = _currentDestination - StartPosition;
					if(diff2.sqrMagnitude == 0) {
						_currentDestination = DestinationPosition;
					} else {
						_currentDestination = StartPosition;
					}
				}
			} else if(IsCircularAroundDestination) {
				// The curve value is the angle in degrees for this frame around the z axis through
				// DestinationPosition. Resetting rotation keeps the object orbiting without
				// spinning. The timer wraps at AnimationTime.
				Parent.RotateAround(DestinationPosition, Vector3.forward, Curve.Evaluate(CurrentAnimationDuration/AnimationTime));
				Parent.rotation = Quaternion.identity;
				if(CurrentAnimationDuration >= AnimationTime) {
					CurrentAnimationDuration = 0;
				}
			} else if(UseCheckPoints) {
				// Uses the same easing toward the current checkpoint. On arrival the index
				// advances and wraps after the last one, so three points are visited as 1, 2, 0,
				// 1.
				Parent.localPosition = Vector3.Lerp(Parent.localPosition, CheckPoints[_currentCheckPoint] , Curve.Evaluate(CurrentAnimationDuration/AnimationTime));
				if(Mathf.Abs((Parent.localPosition - CheckPoints[_currentCheckPoint]).magnitude) < 0.05f) {
					CurrentAnimationDuration = 0;
					_currentCheckPoint++;
					if(_currentCheckPoint >= CheckPoints.Length) {
						_currentCheckPoint = 0;
					}
				}
			}
		}
	}
}
