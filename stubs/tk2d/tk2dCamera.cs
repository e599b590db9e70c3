// Stand-in for 2D Toolkit's camera and UI item (tk2d): plain components.
using UnityEngine;

public class tk2dCamera : MonoBehaviour {
    // There is no projection to rebuild here.
    public void UpdateCameraMatrix() { }
}

public class tk2dUIItem : MonoBehaviour { }
