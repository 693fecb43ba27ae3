using UnityEngine;

/// <summary>
/// The pause menu; its BaseModalView on the same object does the showing.
/// </summary>
public class MenuView : MonoBehaviour {
}
