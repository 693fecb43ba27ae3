using UnityEngine;

/// <summary>
/// Device support.
/// </summary>
public class DeviceSupport : MonoBehaviour 
{
	/// <summary>
	/// Inspector-set iOS device generations and the objects tied to them.
	/// </summary>
	public UnityEngine.iOS.DeviceGeneration[] Devices;
	public GameObject[] ObjectsToDisable;
	public GameObject[] ObjectsToEnable;
	public GameObject[] AnimatorsToDisable;

	// Use this for initialization
	void Start ()
	{
	}
}
