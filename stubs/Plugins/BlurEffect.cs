// Stand-in for the BlurEffect image effect service: the component the Game scene's camera holds; nothing is blurred.
using UnityEngine;

public class BlurEffect : MonoBehaviour {
}
