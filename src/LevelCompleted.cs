/*
 * Component that stores one level number in its public Level field.
 */
using UnityEngine;

public class LevelCompleted : MonoBehaviour {

	public int Level;
}
