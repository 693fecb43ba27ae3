/*
 * Places this object at the drop-point fraction along a vector's line, turning the world point
 * into a local offset by subtracting the parent's position.
 */
using UnityEngine;

using Vectrosity;

public class DropPoint : MonoBehaviour {

    [SerializeField]
    public VectorBase Vector;

    private float dist;

    private VectorLine line;

    public void Initialize(VectorBase vector) {
		Vector = vector;
		line = vector.GetLine();
		dist = Vector.GetDropPoint();
		
		var v = line.GetPoint3D01(dist);
		var p = v - base.transform.position;
		var v2 = v - base.transform.parent.position;

		base.transform.localPosition = v2;
	}
}
