/*
 * Looks up objects by name. Find scans every loaded object of a type, including those
 * Resources.FindObjectsOfTypeAll returns beyond the active scene. GameObjectHardFind searches
 * Transform hierarchies depth first.
 */
using UnityEngine;

/// <summary>
/// Helpers.
/// </summary>
public class Helpers
{
	public static Object Find(string name, System.Type type)
	{
		foreach (Object obj in Resources.FindObjectsOfTypeAll(type))
		{
			if (obj.name == name)
			{
				return obj;
			}
		}
		
		return null;
	}
	
	//finds the GameObject with the name
	public static GameObject GameObjectHardFind(string str)
	{
		GameObject gameObject = null;
		// A search starts only at root transforms, and each one covers its whole subtree. The
		// first match ends the loop, and with no match the result is null.
		foreach(object o in Object.FindObjectsOfType(typeof(Transform)))
		{
			GameObject item=((Transform)o).gameObject;
			if (item.transform.parent==null)
			{
				gameObject = GameObjectHardFind(item, str, 0);
				if(gameObject != null)
				{
					break;
				}
			}
		}
		return gameObject;
	}
	
	public static GameObject GameObjectHardFind(string str, string tag)
	{
		GameObject gameObject = null;
		foreach(object o in GameObject.FindGameObjectsWithTag(tag))
		{
			GameObject item=(GameObject)o;
			
			gameObject = GameObjectHardFind(item, str, 0);
			if(gameObject != null)
			{
				break;
			}
		}
		return gameObject;
	}
	
	/// <summary>
	/// Index 0 tests item itself. Each call then searches child number index and, on a miss,
	/// recurses with the next index, so the recursion depth grows with both tree depth and child
	/// count.
	/// </summary>
	public static GameObject GameObjectHardFind(GameObject item, string str, int index)
	{
		if (index==0&&item.name==str)
		{
			return item;
		}
		else if (index<item.transform.childCount)
		{
			GameObject gameObject = GameObjectHardFind(item.transform.GetChild(index).gameObject, str, 0);
			if(gameObject == null)
			{
				return GameObjectHardFind(item, str, ++index);
			}
			else
			{
				return gameObject;
			}
		}
		return null;
	}
}
