/*
 * Counts orbits for the parent Spherical by detecting CheckPoint triggers that belong to the
 * object it orbits, then updates the countdown label and raises ORBIT events.
 */
using UnityEngine;

public class OrbitChecker : MonoBehaviour {

	Spherical _spherical;
	SphereCollider _collider;

	// Use this for initialization
	void Start () {
		_spherical = transform.parent.GetComponent<Spherical>();
		_collider = GetComponent<SphereCollider>();
		Invoke("ShrinkCollider", 0.4f);
	}
	
	void Update () {
	}

	void ShrinkCollider(){
		if(_collider != null)
			_collider.radius = 0.1f;
	}

	void OnTriggerEnter(Collider other) {
		if(_spherical.IsObstacle) return;
		
		if(other.tag == "CheckPoint" && 
		   other.transform.parent.gameObject.GetInstanceID() == _spherical.ObjectToOrbit.GetInstanceID()) 
		{
			Logger.Info("Passed Checkpoint");
			_spherical.OrbitCount++;
			
			// A limit of 0 means no countdown. Otherwise the label shows the remaining orbits once
			// five or fewer are left; for example, limit 12 and count 8 show 4.
			if(_spherical.OrbitsBeforeDestruction != 0 && (_spherical.OrbitsBeforeDestruction - _spherical.OrbitCount) <= 5) {
				Logger.Info ("Set Counter");
				_spherical.Counter.text = (_spherical.OrbitsBeforeDestruction - _spherical.OrbitCount).ToString();
			}

			if(_spherical.OrbitCount >= 1) {
				SphericalEvent evt = new SphericalEvent(_spherical, SphericalEventType.ORBIT);
				EventManager.instance.TriggerEvent(evt);
			}
		}
	}
}
