/*
 * Logs each trigger enter and exit through Logger, then tests whether the other object is named
 * Cube.
 */
using UnityEngine;

public class VisibilitySensor : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        Logger.Info("VisibilitySensor:OnTriggerEnter");
        if (other.gameObject.name != "Cube")
        {

        }
    }

    void OnTriggerExit(Collider other)
    {
        Logger.Info("VisibilitySensor:OnTriggerExit");
        if (other.gameObject.name != "Cube")
        {
        }
    }
}
