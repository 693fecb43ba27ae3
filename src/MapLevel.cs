/*
 * Serializable record of one map level: ID, number, stars, state, name, objective, play time and
 * bonus settings.
 */
using UnityEngine;
using System;

public enum MapLevelState { Default, Open, Done, LOCKED, UNLOCKED, CURRENT, BONUS_PLAYABLE, BONUS_DONE, BONUS_LOCKED}

[Serializable]
public class MapLevel {
	public string ID;
	public int Number;
	public int Stars;
	public MapLevelState State;
	
	public string Name;
	public string Objective;
	public float PlayTime;
	public bool IsBonus;
	public int PlayableAtLevel;
}
