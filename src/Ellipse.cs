using UnityEngine;
using System.Collections.Generic;
using Vectrosity;

public class Ellipse : VectorBase
{
	public override void Start ()
	{
		var lineCount = 50 * Mathf.Clamp((int)size, 1, 10) + 1;   // Make one more point than we need, so that the first and last points line up.
		var linePoints = new List <Vector3> (lineCount);
		
		line = new VectorLine ("Ellipse", linePoints, lineWidth, LineType.Continuous, Joins.Weld);
		
		line.textureScale = textureScale;
		line.drawTransform = DrawTransform;

		if(Direction == ShapeDirection.HORIZONTAL)
		{
			// Horizontal uses size for the x radius and half of it for y; vertical swaps them. The
			// segment count is lineCount minus one.
			line.MakeEllipse (Vector3.zero, size, 0.5f * size, 50 * Mathf.Clamp((int)size, 1, 10));
		}
		else
		{
			line.MakeEllipse (Vector3.zero, 0.5f * size, size, 50 * Mathf.Clamp((int)size, 1, 10));
		}
		
		line.Draw3D ();
		
		SetState(state);
	}
}
