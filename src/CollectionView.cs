/*
 * Draws a row of icons as a counter. Icons are ordered by name, and the first count icons get the
 * active sprite and colour while the rest get the normal ones.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public class CollectionView : MonoBehaviour
{
	public Color32 NormalColor = new Color32(255, 255, 255, 255);
	public Color32 ActiveColor = new Color32(255, 255, 255, 255);

	public Sprite NormalImage;
	public Sprite ActiveImage;

	public int Count;

	private Image[] _images;
	
	private void Awake()
	{
		_images = GetComponentsInChildren<Image>();
		_images = _images.OrderBy(image => image.name).ToArray();

		SetCount(Count);
	}

	public void SetCount(int count)
	{
		int current = 1;

		foreach (var image in _images) {
			// GetComponentsInChildren includes an Image on this object itself, which is skipped by
			// name; count 2 over four icons fills the first two.
			if(image.name == gameObject.name) continue;

			image.sprite = (current > count) ? NormalImage : ActiveImage;
			image.color = (current > count) ? NormalColor : ActiveColor;
			
			current++;
		}
	}
}
