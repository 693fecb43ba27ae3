/*
 * Tracks trigger contacts with any object not named Cube2 and logs each enter and exit. Entering
 * clears _hasExited, and leaving records the time and sets it again.
 */
using UnityEngine;

public class ScrollStopper : MonoBehaviour
{
    public float TriggerDelay;

    private float _lastTrigger;
    private bool _hasExited = true;

    // Use this for initialization
    void Start()
    {
        _lastTrigger = 0.0f;
        _hasExited = true;
    }

    void OnTriggerEnter(Collider other)
    {
        Logger.Info("ScrollStopper:OnTriggerEnter");
        if (other.gameObject.name != "Cube2")
        {
            // This holds only when TriggerDelay seconds have passed since the last exit and the
            // previous contact has ended.
            if ((Time.time - _lastTrigger >= TriggerDelay) && _hasExited)
            {

            }
            _hasExited = false;
        }
    }

    void OnTriggerExit(Collider other)
    {
        Logger.Info("ScrollStopper:OnTriggerExit");
        if (other.gameObject.name != "Cube2")
        {
            _lastTrigger = Time.time;
            _hasExited = true;
        }
    }
}
