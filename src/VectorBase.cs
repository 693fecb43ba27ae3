/*
 * Base for outline shapes drawn with a Vectrosity line. Subclasses create the line in Start, and
 * SetState switches its material, texture, width and colour by state. Update scrolls the texture
 * offset for the dashed states, and LateUpdate redraws the line each frame. Widths scale with the
 * screen in Awake, and the texture scale is read from the user's saved settings.
 */
using System;
using UnityEngine;
using Vectrosity;
using Random = UnityEngine.Random;

public class VectorBase : MonoBehaviour {

	[SerializeField]
	public ShapeDirection Direction;
	[SerializeField]
	public Transform DrawTransform;

	[SerializeField] protected Material lineMaterial;
	[SerializeField] protected Material dashedMaterial;

	[SerializeField] protected Texture lineTexture;
	[SerializeField] protected Texture dashedTexture;

	/// <summary>
	/// Null until a subclass creates it; SetState and LateUpdate do nothing while it is null.
	/// </summary>
	protected VectorLine line;

	/// <summary>
	/// The state last applied to the line, apart from state, which is the initial state set in the
	/// inspector.
	/// </summary>
	private ShapeState shapeState;



	[SerializeField]
	protected ShapeState state = ShapeState.UNINITIALIZED;

	[SerializeField]
	public float size = 1f;
	
	[SerializeField]
	public float speed = 1;
	
	[SerializeField]
	public float dropPoint;
	
	[SerializeField]
	public float Control1;
	
	[SerializeField]
	public float Control2;

	protected float lineWidth = 3;
	protected float dashedLineWidth = 6;
	protected float previewLineWidth = 3;
	protected float textureScale { get { return SaveManager.User.textureScale; } }

	/// <summary>
	/// The same grey as the locked colour but fully opaque; the locked states use alpha 153 of 255.
	/// </summary>
	private Color32 defaultOrEmptyColor = new Color32(137, 137, 137, 255);
	private Color32 lockedColor = new Color32(137, 137, 137, 153);

	private float factor = 1;

	private float speedConstant = 2.6f;

	/// <summary>
	/// Texture offset built up by Update and kept within about one unit of zero by wrapping.
	/// </summary>
	private float dist;

	#region VectorBase Methods
	public VectorBase() {
		// Runs before Unity fills serialized fields, so shapeState starts as UNINITIALIZED and the
		// first SetState with any other state goes through.
		shapeState = state;
	}

	/// <summary>
	/// Widths follow the screen size at creation time; the larger ratio wins, e.g. 640x960 gives
	/// factor 2 and width 6.
	/// </summary>
	private void Awake() {
		float ww = Screen.width / 320f;
		float hh = Screen.height / 480f;

		factor = hh < ww ? ww : hh;
		lineWidth = 3f * factor;
		dashedLineWidth = 6f * factor;
		previewLineWidth = 3f * factor;
	}

	public virtual bool BackAndForth {
		get {
			return false;
		}
	}

	public virtual void SetState(ShapeState newState) {
		
		// Repeating the current state returns early, so nothing is reapplied.
		if(line == null || shapeState == newState) return;
		shapeState = newState;

		// Only HIDDEN switches the line off; every other state turns it back on.
		if(newState != ShapeState.HIDDEN)
			line.active = true;

		line.textureScale = textureScale;
		

		switch(shapeState) {
			case ShapeState.DEFAULT:
				line.material = lineMaterial;
				line.texture = lineTexture;
				line.lineWidth = lineWidth;
				line.SetColor(defaultOrEmptyColor);
				break;

			case ShapeState.EMPTY:
				line.material = dashedMaterial;
				line.texture = dashedTexture;
				line.lineWidth = dashedLineWidth;
				line.SetColor(defaultOrEmptyColor);
				break;

			case ShapeState.LOCKED:
				line.material = lineMaterial;
				line.texture = lineTexture;
				line.lineWidth = lineWidth;
				line.SetColor(lockedColor);
				break;

			case ShapeState.EMPTY_AND_LOCKED:
				line.material = lineMaterial;
				line.texture = lineTexture;
				line.lineWidth = lineWidth;
				line.SetColor(lockedColor);
				break;
				
			case ShapeState.PREVIEW:
				line.material = dashedMaterial;
				line.texture = dashedTexture;
				line.lineWidth = previewLineWidth;
				line.SetColor(new Color32(255, 255, 255, 255));
				break;

			case ShapeState.HIDDEN:
				line.active = false;
				break;
		}

		line.SetDistances();
	}
	#endregion

	#region MonoBehaviour Methods

	public virtual void Start()
	{}

	public virtual void Update()
	{
		// The sign of speed sets the scroll direction. At speed 1 and 60 frames a second, dist
		// falls by about 0.043 per frame and jumps up by 1 once it passes below zero.
		if (speed < 0) {
			if(dist>1)
				dist-=1;
			dist = dist + doIt();
		} else {
			if(dist<0)
				dist+=1;
			dist = dist - doIt();
		}
		
		// Only the dashed states scroll, with PREVIEW at three quarters of the EMPTY rate. The
		// line cannot be null here, since these states are set only after SetState's null check.
		if (shapeState == ShapeState.PREVIEW) {
			line.textureOffset = dist*0.75f;
		} else if (shapeState == ShapeState.EMPTY) {
			line.textureOffset = dist;
		}
	}

	private float doIt ()
	{
		// Frame time times absolute speed times 2.6 gives this frame's offset step.
		return Time.deltaTime * Mathf.Abs(speed) * speedConstant;
	}

	private void LateUpdate()
	{
		if(line != null)
			line.Draw3D ();
	}

	public virtual float GetDropPoint()
	{
		return dropPoint;
	}

	public virtual VectorLine GetLine() {
		return line;
	}

	#endregion

}
