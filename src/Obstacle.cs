/*
 * When a non-obstacle sphere's Spherical2D collider enters, stops its trace, disables it and
 * destroys the sphere, in that order.
 */
using UnityEngine;
using Vectrosity;

public class Obstacle : MonoBehaviour {

	void OnTriggerEnter2D(Collider2D other) {
		var component = other.GetComponentInParent<Spherical>();

		if(component == null || component.IsObstacle) return;

		if(other.tag == "Spherical2D")
		{
			component.Trace(false);
			component.Disable();
			component.DestroySphere();
		}
	}
}
