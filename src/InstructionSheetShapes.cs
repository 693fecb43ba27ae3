/*
 * Builds three outline shapes as Vectrosity lines: a quarter circle, a rectangle and a square.
 * Each Start override picks the outline from the inherited Direction and scales it by size. It
 * then creates a VectorLine with the inherited lineWidth, fills its points with MakeCurve,
 * MakeRect or MakeSpline plus any extra points, draws it in 3D and finally calls SetState(state).
 */
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

public class QuarterCircle : VectorBase
{

	public override void Start()
	{
		// The reserved capacity grows with size clamped to 1..10, plus 2 for the corner points
		// added after the curve; size 3.7 gives (int)3, so 25 * 3 + 2 = 77.
		List<Vector3> points = new System.Collections.Generic.List<Vector3>(25 * Mathf.Clamp((int)size, 1, 10) + 2);
		line = new VectorLine("QuarterCircle", points, lineWidth, LineType.Continuous, Joins.Weld);
		line.textureScale = textureScale;
		line.drawTransform = DrawTransform;
	    
	    
	    Vector3[] vectors = new Vector3[4];

	    // A Direction matching none of these four branches leaves the line without points before
	    // Draw3D.
	    if (Direction == ShapeDirection.UP_RIGHT) { 
	        // the tricky bit is, when making a round shape using MakeCurve, it only goes halfway around 
	        vectors[0] = new Vector3(-1.0f * size, size);
	        // The first two entries are the same point, and the curve's two anchors are vectors[0]
	        // and vectors[2], diagonal corners of the square from -size to size.
	        vectors[1] = new Vector3(-1.0f * size, size);
	        vectors[2] = new Vector3(size, -1.0f * size);
	        vectors[3] = new Vector3(size, size);
	        line.MakeCurve(vectors);
	        // which leaves the corner of the square empty, so fill it in before drawing
	        line.points3.Add(new Vector3(-1.0f * size, -1.0f * size));
	        line.points3.Add(new Vector3(-1.0f * size, size));
	    } else if (Direction == ShapeDirection.UP_LEFT) {
	        vectors[0] = new Vector3(size, size); 
	        vectors[1] = new Vector3(size, size);
	        vectors[2] = new Vector3(-1.0f * size, -1.0f * size);
	        vectors[3] = new Vector3(-1.0f * size, size);
	        line.MakeCurve(vectors);
	        // which leaves the corner of the square empty, so fill it in before drawing
	        line.points3.Add(new Vector3(size, -1.0f * size)); 
	        line.points3.Add(new Vector3(size, size));        
	    } else if (Direction == ShapeDirection.DOWN_RIGHT) {
	        vectors[0] = new Vector3(-1.0f * size, -1.0f * size);
	        vectors[1] = new Vector3(-1.0f * size, -1.0f * size);
	        vectors[2] = new Vector3(size, size);
	        vectors[3] = new Vector3(size, -1.0f * size);
	        line.MakeCurve(vectors);
	        // which leaves the corner of the square empty, so fill it in before drawing
	        line.points3.Add(new Vector3(-1.0f * size, size));
	        line.points3.Add(new Vector3(-1.0f * size, -1.0f * size));
	    } else if (Direction == ShapeDirection.DOWN_LEFT) {
	        vectors[0] = new Vector3(-1.0f * size, size); 
	        vectors[1] = new Vector3(-1.0f * size, size);
	        vectors[2] = new Vector3(size, -1.0f * size);
	        vectors[3] = new Vector3(-1.0f * size, -1.0f * size);
	        line.MakeCurve(vectors);
	        // which leaves the corner of the square empty, so fill it in before drawing
	        line.points3.Add(new Vector3(size, size)); 
	        line.points3.Add(new Vector3(-1.0f * size, size));
	    }
	    
		line.Draw3D();
		SetState(state);
	}

}

public class Rectangle : VectorBase
{

	public override void Start()
	{
		List<Vector3> points = new System.Collections.Generic.List<Vector3>(5);
		line = new VectorLine("Rectangle", points, lineWidth, LineType.Continuous, Joins.Weld);
		line.textureScale = textureScale;
		line.drawTransform = DrawTransform;
	    
	    if (Direction == ShapeDirection.HORIZONTAL) {
	        // Rect takes x, y, width and height, centred on the origin; with size 1, HORIZONTAL
	        // spans x -2..2 and y -1..1, and the narrow variants halve the short side.
	        line.MakeRect(new Rect(-2.0f * size, -1.0f * size, 4.0f * size, 2.0f * size));
	    } else if (Direction == ShapeDirection.HORIZONTAL_NARROW) {
	        line.MakeRect(new Rect(-2.0f * size, -0.5f*size, 4.0f * size, 1.0f * size));
	    } else if (Direction == ShapeDirection.VERTICAL_NARROW) {
	        line.MakeRect(new Rect(-0.5f * size, -2.0f * size, 1.0f * size, 4.0f * size));
	    } else if (Direction == ShapeDirection.VERTICAL) {
	        line.MakeRect(new Rect(-1.0f * size, -2.0f * size, 2.0f * size, 4.0f * size));
	    }
	    
		line.Draw3D();
		SetState(state);
	}

}

public class Square : VectorBase
{

	public override void Start()
	{
		// ROTATED gives a diamond whose corners lie on the axes at distance size; any other
		// Direction gives an axis-aligned square of side 2 * size.
		if (Direction == ShapeDirection.ROTATED) {
			List<Vector3> points = new System.Collections.Generic.List<Vector3>(4);
			line = new VectorLine("Square", points, lineWidth, LineType.Continuous, Joins.Weld);
			
            Vector3[] vectors = new Vector3[4];  
			vectors[0] = new Vector3(0, size);
        	vectors[1] = new Vector3(size, 0);
        	vectors[2] = new Vector3(0, -1.0f*size);
        	vectors[3] = new Vector3(-1.0f * size, 0); 
        	
        	// Appending vectors[0] after the spline returns the line to the top corner.
        	line.MakeSpline(vectors);
        	// Hack: add an extra point so that it's closed
        	line.points3.Add(vectors[0]);
		} else { 
			List<Vector3> points = new System.Collections.Generic.List<Vector3>(5);
			line = new VectorLine("Square", points, lineWidth, LineType.Continuous, Joins.Weld);
			line.MakeRect(new Rect(-1.0f * size, -1.0f * size, 2.0f * size, 2.0f * size));
		}
    
		line.textureScale = textureScale;
		line.drawTransform = DrawTransform;
		line.Draw3D();
		SetState(state);
	}

}
