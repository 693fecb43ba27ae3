using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]

/// <summary>
/// UI sorting layer. Used to synchronise a sprite with a UI
/// sorting layer and order.
/// </summary>
public class UISortingLayer : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
		SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer> ();
		// Reads from the SpriteRenderer and writes through the first Renderer found on this
		// object.
		this.gameObject.GetComponent<Renderer>().sortingLayerID = spriteRenderer.sortingLayerID;
		this.gameObject.GetComponent<Renderer>().sortingOrder = spriteRenderer.sortingOrder; 
	}
}
