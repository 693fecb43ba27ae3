/*
 * Builds a closed half-round outline in one of four orientations. One cubic curve bulges away from
 * a straight base, and the first anchor is then appended again so the line returns along the base.
 * For any other Direction value nothing is added and the line stays empty.
 */
using UnityEngine;
using System.Collections.Generic;
using Vectrosity;

public class HalfCircle : VectorBase
{
    public override void Start()
    {
        // Capacity grows with the clamped whole size. A size of 2.7 truncates to 2 and gives 28 ×
        // 2 + 1 = 57, sizes below 1 count as 1, and sizes above 10 count as 10.
        var lineCount = 28 * Mathf.Clamp((int)size, 1, 10) + 1;

        // Make one more point than we need, so that the first and last points line up.
        var linePoints = new List<Vector3>(lineCount);

        line = new VectorLine("HalfCircle", linePoints, lineWidth, LineType.Continuous, Joins.Weld);

        line.textureScale = textureScale;
        line.drawTransform = DrawTransform;

        Vector3[] controls = new Vector3[4];

        // The array order is anchor, control, anchor, control. Here both anchors sit at y =
        // -size/2, and the controls at y = size pull the curve upward between x = -size and x =
        // size.
        if (Direction == ShapeDirection.UP)
        {
            controls[0] = new Vector3(-1f * size, -1f * size / 2);
            controls[1] = new Vector3(-1f * size, 1f * size);
            controls[2] = new Vector3(1f * size, -1f * size / 2);
            controls[3] = new Vector3(1f * size, 1f * size);
            
            line.MakeCurve(controls);
            
            // Adding the first anchor after MakeCurve draws a straight segment from the curve's
            // end back to its start, which forms the base. Each other branch does the same with
            // its own first anchor.
            line.points3.Add(new Vector3(-1f * size, -1f * size / 2));
        }
        else if (Direction == ShapeDirection.DOWN)
        {
            controls[0] = new Vector3(-1f * size, 1f * size / 2);
            controls[1] = new Vector3(-1f * size, -1.0f * size);
            controls[2] = new Vector3(1f * size, 1f * size / 2);
            controls[3] = new Vector3(1f * size, -1f * size);

            line.MakeCurve(controls);

            line.points3.Add(new Vector3(-1f * size, 1f * size / 2));
        }
        else if (Direction == ShapeDirection.RIGHT)
        {
            controls[0] = new Vector3(-0.5f * size, 1f * size);
            controls[1] = new Vector3(1f * size, 1f * size);
            controls[2] = new Vector3(-0.5f * size, -1f * size);
            controls[3] = new Vector3(1f * size, -1f * size);

            line.MakeCurve(controls);

            line.points3.Add(new Vector3(-0.5f * size, 1f * size));
        }
        else if (Direction == ShapeDirection.LEFT)
        {
            controls[0] = new Vector3(0.5f * size, 1f * size);
            controls[1] = new Vector3(-1f * size, 1f * size);
            controls[2] = new Vector3(0.5f * size, -1f * size);
            controls[3] = new Vector3(-1f * size, -1f * size);
            
            line.MakeCurve(controls);
            
            line.points3.Add(new Vector3(0.5f * size, 1f * size));
        }

        line.Draw3D ();
		
        SetState(state);
    }
}
