/*
 * Draws a straight horizontal line from (-size, 0) to (size, 0), built as a curve whose control
 * points coincide with its ends.
 */
using UnityEngine;
using System.Collections.Generic;
using Vectrosity;

public class LineR : VectorBase
{
	public override void Start ()
	{
		// Capacity is 25 per whole size unit, clamped to 1..10, so size 4.5 gives 100.
		var lineCount = 25 * Mathf.Clamp((int)size, 1, 10);
		
		var linePoints = new List <Vector3> (lineCount);
		
		line = new VectorLine("LineR", linePoints, lineWidth, LineType.Continuous, Joins.Weld);
		
		line.textureScale = textureScale;
		line.drawTransform = DrawTransform;
        
		line.MakeCurve(new Vector3(-1f * size, 0.0f), new Vector3(-1f * size, 0.0f), new Vector3(1f * size, 0.0f), new Vector3(1f * size, 0.0f));
		
		line.Draw3D ();
		
		SetState(state);
	}
}
