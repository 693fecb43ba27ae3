/*
 * Moves this object each frame along a vector's line, keeping its position as a 0-to-1 fraction in
 * dist and turning it to face its direction of travel.
 */
using UnityEngine;

using Vectrosity;

public class Follower : MonoBehaviour {

	[SerializeField]
	public VectorBase Vector;

	[SerializeField] public float speed = 1f;

	[SerializeField] public float size = 1f;

	private float dist;
	private VectorLine line;
	private bool initialized = false;
	bool _stopped = false;
	float _angle;

	void Update () {
		if(initialized && !_stopped) {
			// At an end, back-and-forth mode flips the speed and skips the frame, while loop mode
			// wraps dist by one.
			if(speed < 0) {
				// Back and Forth
				if(Vector.BackAndForth && dist < 0) {
					speed*=-1;
					return;
				} 
				// Loop
				else {
					if(dist < 0) dist++;
					dist-=doIt();
				}
			} else {
				// Back and Forth
				if(Vector.BackAndForth && dist > 1f) {
					speed*=-1;
					return;
				} 
				// Loop
				else {
					if(dist > 1) dist--;
					dist+=doIt();
				}
			}
			
			var p1 = line.GetPoint3D01(dist);
			var p2 = p1 - transform.position;
			// Points the up axis at the new point by taking the travel angle minus 90 degrees.
			var angle = Mathf.Atan2(p2.y, p2.x) * Mathf.Rad2Deg;			
			transform.rotation = Quaternion.AngleAxis(angle - 90, Vector3.forward);

			var v = p1 - transform.parent.position;

			this.transform.localPosition = v;
		}
	}
	
	/// <summary>
	/// Converts speed into a fraction of the line: length 10, speed 2, size 1 and 0.02 s give 0.004
	/// per frame.
	/// </summary>
	private float doIt()
	{
		return (Time.deltaTime / line.GetLength()) * Mathf.Abs(speed) * size;
	}

    public void Initialize(VectorBase vector) {
		Vector = vector;
		line = vector.GetLine();
		dist = Vector.GetDropPoint();
        initialized = true;
	}

	public void Halt() {
		 _stopped = true;
	}
	public void Go() {
		 _stopped = false;
	}
}
