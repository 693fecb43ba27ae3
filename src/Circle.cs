using UnityEngine;
using System.Collections.Generic;
using Vectrosity;

public class Circle : VectorBase
{
	public override void Start ()
	{
		// Size is truncated and clamped to 1..10, so the point count runs from 51 to 501.
		var lineCount = 50 * Mathf.Clamp((int)size, 1, 10) + 1;   // Make one more point than we need, so that the first and last points line up.
		var linePoints = new List <Vector3> (lineCount);
		
		line = new VectorLine ("Circle", linePoints, lineWidth, LineType.Continuous, Joins.Fill);
		
		line.textureScale = textureScale;
		line.drawTransform = DrawTransform;
		
		// Centred on the transform's world position.
		line.MakeCircle (transform.position, size);
		
		line.Draw3D ();
		
		SetState(state);
	}
}
