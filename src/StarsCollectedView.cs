/*
 * Activates the one child named "from-to" among the first Count children and deactivates the rest.
 * Equal values become 0-to, so SetCount(3, 3) shows "0-3". Count must not exceed the child count,
 * or GetChild fails.
 */
using UnityEngine;

public class StarsCollectedView : MonoBehaviour 
{
	public int Count = 7;

	// Use this for initialization
	void Start () 
	{
		SetCount (0, 3);
	}
	

	public void SetCount (int from, int to)
	{
		if (from == to) 
			from = 0;
		for (int i = 0; i < Count; i++) 
		{
			Transform child = transform.GetChild (i);
			if (child.name == "" + from + "-" + to) {
				child.gameObject.SetActive (true);
			} else {
				child.gameObject.SetActive (false);
			}
		}
	}
}
