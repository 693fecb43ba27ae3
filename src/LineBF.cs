/*
 * Draws an open curve from (-size, 0) to (size, 0), shaped by the control heights Control1 and
 * Control2, and reports BackAndForth as true.
 */
using UnityEngine;
using System.Collections.Generic;
using Vectrosity;

public class LineBF : VectorBase
{
    public override void Start ()
    {
        var lineCount = 25 * Mathf.Clamp((int)size, 1, 10);

        var linePoints = new List <Vector3> (lineCount);

        line = new VectorLine("LineBF", linePoints, lineWidth, LineType.Continuous, Joins.Weld);
		
        line.textureScale = textureScale;
        line.drawTransform = DrawTransform;
        
        // The control points sit directly above or below each end, at x = -size and x = size.
        line.MakeCurve(new Vector3(-1f * size, 0.0f), new Vector3(-1f * size, Control1), new Vector3(1f * size, 0.0f), new Vector3(1f * size, Control2));

        line.Draw3D ();
		
        SetState (state);
    }
    
    public override bool BackAndForth
    {
        get 
        { 
            return true; 
        }
    }
}
