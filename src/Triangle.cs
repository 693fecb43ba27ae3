/*
 * Builds a triangle outline as a Vectrosity line. Start creates the line with the widths that
 * VectorBase scaled in Awake. It then picks three corners inside a square from minus size to size
 * according to Direction, draws the shape and passes the serialized state to SetState for material
 * and colour.
 */
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

public class Triangle : VectorBase
{
	
	public override void Start ()
	{
		// Starts empty with room for six points; MakeSpline fills the line from the corner array
		// below.
		var linePoints = new List<Vector3> (6);
		
		// A discrete line draws each pair of points as its own segment, and Weld joins segments
		// where they meet.
		line = new VectorLine("Triangle", linePoints, lineWidth, LineType.Discrete, Joins.Weld);

		line.textureScale = textureScale;
		// The line is drawn relative to DrawTransform.
		line.drawTransform = DrawTransform;

		// Holds three corners plus a repeat of the first. If Direction matches none of the eight
		// cases, all four stay at the origin.
		Vector3[] points = new Vector3[4];

				// UP
				if (Direction == ShapeDirection.UP) {
						// With size 1, the UP case gives (-1,-1), (1,-1), (0,1) and back to the
						// start, which puts the apex at the top centre.
						points [0] = new Vector3 (-1f * size, -1f * size);
						points [1] = new Vector3 (size, -1f * size);
						points [2] = new Vector3 (0, size);
						points [3] = new Vector3 (-1f * size, -1f * size); // Last point to close the shape
				} else if (Direction == ShapeDirection.LEFT) {
						points [0] = new Vector3 (-1f * size, 0);
						points [1] = new Vector3 (size, -1f * size);
						points [2] = new Vector3 (size, size);
						points [3] = new Vector3 (-1f * size, 0); // Last point to close the shape
				} else if (Direction == ShapeDirection.RIGHT) {
						points [0] = new Vector3 (-1f * size, -1f * size);
						points [1] = new Vector3 (size, 0);
						points [2] = new Vector3 (-1f * size, size);
						points [3] = new Vector3 (-1f * size, -1f * size); // Last point to close the shape
				} else if (Direction == ShapeDirection.DOWN) {
						points [0] = new Vector3 (-1f * size, size);
						points [1] = new Vector3 (0, -1f * size);
						points [2] = new Vector3 (size, size);
						points [3] = new Vector3 (-1f * size, size); // Last point to close the shape
				} else if (Direction == ShapeDirection.UP_LEFT) {
						points [0] = new Vector3 (-1f * size, size);
						points [1] = new Vector3 (size, size);
						points [2] = new Vector3 (-1f * size, -1f * size);
						points [3] = new Vector3 (-1f * size, size); // Last point to close the shape
				} else if (Direction == ShapeDirection.UP_RIGHT) {
						points [0] = new Vector3 (-1f * size, size);
						points [1] = new Vector3 (size, size);
						points [2] = new Vector3 (size, -1f * size);
						points [3] = new Vector3 (-1f * size, size); // Last point to close the shape
				} else if (Direction == ShapeDirection.DOWN_LEFT) {
						points [0] = new Vector3 (-1f * size, size);
						points [1] = new Vector3 (size, -1f * size);
						points [2] = new Vector3 (-1f * size, -1f * size);
						points [3] = new Vector3 (-1f * size, size); // Last point to close the shape
				} else if (Direction == ShapeDirection.DOWN_RIGHT) {
						points [0] = new Vector3 (size, size);
						points [1] = new Vector3 (size, -1f * size);
						points [2] = new Vector3 (-1f * size, -1f * size);
						points [3] = new Vector3 (size, size); // Last point to close the shape
				}
		
		line.MakeSpline (points);
		line.Draw3D ();

		// This takes effect because shapeState still holds UNINITIALIZED from construction, so any
		// other serialized state differs from it.
		SetState(state);

	}

}
