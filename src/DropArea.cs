/*
 * Tracks which eligible spheres are inside this trigger volume so CanDrop can report whether the
 * area is empty. OnTriggerEnter and OnTriggerExit add and remove the instance IDs of colliders
 * tagged Spherical that share this object's parent; entering also skips obstacles. HandleEvent
 * purges spheres reported destroyed through the EventManager. Start must run first on an active
 * area, since it creates the list and registers the listener.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Vectrosity;

public class DropArea : MonoBehaviour, IEventListener {
	
	[SerializeField] bool IsDeactived;
	[SerializeField] public bool ShouldDrawGizmo = false;

	/// <summary>
	/// Instance IDs, one entry per trigger enter; duplicates are kept, and a trigger exit removes
	/// only one copy.
	/// </summary>
	IList<int> _objects;

	void OnDrawGizmos() {
		if(!ShouldDrawGizmo)
			return;			

		Gizmos.color = Color.yellow;
		Gizmos.DrawWireCube (this.gameObject.transform.position, this.gameObject.transform.localScale);
	}

	/// <summary>
	/// A deactivated area registers no listener and leaves _objects null.
	/// </summary>
	void Start () {
		if(!IsDeactived)
		{
			EventManager.instance.AddListener(this, "SphericalEvent");
			_objects = new List<int>();
		}
	}

	bool IEventListener.HandleEvent(IEvent evt) {
		Hashtable data = evt.GetData() as Hashtable;
		
		switch(evt.GetName()) {

		case "SphericalEvent":
			data = evt.GetData() as Hashtable;
			
			SphericalEventType eventType = (SphericalEventType)(int)data["type"];
			switch (eventType) {
				
			// A destroyed sphere sends no trigger exit, so every copy of its ID is removed here.
			case SphericalEventType.DESTROYED:
				var spherical = data["spherical"] as Spherical;
				while(_objects.Remove( spherical.gameObject.GetInstanceID()));
				break;
			}
			break;
		}

		return true;
	}
	
	void OnTriggerEnter(Collider other) {
		if(IsDeactived) return;

		try {
			if(other.gameObject.tag == "Spherical" && !other.GetComponent<Spherical>().IsObstacle && 
			   (this.transform.parent).gameObject.GetInstanceID() == 
			   (other.gameObject.transform.parent).gameObject.GetInstanceID() )
			{
				Logger.Info("Add Object");
				_objects.Add(other.gameObject.GetInstanceID());
			}
		}
		
		catch (UnityException e) {
			Logger.Info("Exception Caught!!");
			Logger.Info(e.Message);
		}
	}

	void OnTriggerExit(Collider other) {
		if(IsDeactived) return;

		try {
			if(other.gameObject.tag == "Spherical" && 
			   (this.transform.parent).gameObject.GetInstanceID() == 
			   (other.gameObject.transform.parent).gameObject.GetInstanceID() )
			{
				_objects.Remove(other.gameObject.GetInstanceID());
			}
		}
		
		catch (UnityException e) {
			Logger.Info("Exception Caught!!");
			Logger.Info(e.Message);
		}
	}

	/// <summary>
	/// True only when no tracked sphere remains; depends on _objects having been created in Start.
	/// </summary>
	public bool CanDrop()
	{
		return _objects.Count == 0;
	}
}
