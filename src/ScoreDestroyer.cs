using UnityEngine;

/// <summary>
/// Score destroyer. Used to destroy the certain objects. Currently used for score effect prefabs
/// only.
/// </summary>
/// 

public class ScoreDestroyer : MonoBehaviour
{
	[SerializeField]
	GameController _controller;

	// Use this for initialization
	void Start ()
	{
	}
	
	void OnTriggerEnter(Collider other) 
	{
		if(other.gameObject.tag == "ScoreEffect")
		{
			// The layer change happens at once; the object itself is destroyed one second later.
			other.gameObject.layer = 8;
			Destroy (other.gameObject, 1.0f);
		}
	}
}
