/*
 * Draws a right-triangle outline as a spline through four points whose last point repeats the
 * first, so the line closes on itself.
 */
using UnityEngine;
using System.Collections.Generic;
using Vectrosity;

public class HalfTriangle : VectorBase
{
    public override void Start()
    {
        var linePoints = new List<Vector3>(6);

        line = new VectorLine("HalfTriangle", linePoints, lineWidth, LineType.Discrete, Joins.Weld);

        line.textureScale = textureScale;
        line.drawTransform = DrawTransform;
        
        Vector3[] controls = new Vector3[4];

        // For size 1 the corners are (-1,-1), (1,-1) and (1,1), and the spline then returns to
        // (-1,-1).
        controls[0] = new Vector3(-1f * size, -1f * size);
        controls[1] = new Vector3(1f * size, -1f * size);
        controls[2] = new Vector3(1f * size, 1f * size);
        controls[3] = new Vector3(-1f * size, -1f * size);

        line.MakeSpline(controls);

        line.Draw3D ();
		
        SetState(state);
    }
}
