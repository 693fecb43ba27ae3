/*
 * Shows one of the first Count children, the one named Gained plus the given number, and hides the
 * rest; Start shows three.
 */
using UnityEngine;

public class CoinsCollectedView : MonoBehaviour
{
	public int Count = 3;

	private void Start()
	{
		SetCount(3);
	}

	public void SetCount(int coinsGained)
	{
		for (int i = 0; i < Count; i++) {
			Transform child = transform.GetChild(i);
			if(child.name == "Gained" + coinsGained) {
				child.gameObject.SetActive(true);
			} else {
				child.gameObject.SetActive(false);
			}
		}
	}
}
