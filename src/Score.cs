/*
 * Displays a number by putting the sprite from Sprites whose name equals the number's decimal text
 * onto this object's SpriteRenderer.
 */
using UnityEngine;
using System.Collections.Generic;

public class Score : MonoBehaviour
{
	public List<Sprite> Sprites;
	private Sprite _sprite;

	public int Value;

	
	private void Start ()
	{
	
		
	}

	private void Update ()
	{
	
	}

	public void SetSprite(int score)
	{
		Value = score;
		// Value changes even when nothing matches; showing 7 needs a sprite named "7".
		foreach (var sprite in Sprites)
		{
			if (sprite.name == score.ToString())
			{
				SpriteRenderer rend = gameObject.GetComponent<SpriteRenderer>();
				rend.sprite = sprite;
				_sprite = sprite;
				break;
			}
		}

	}
}
