/*
 * An empty camera component with no fields and no behaviour.
 */
using UnityEngine;

public class FreeCamera : MonoBehaviour {
    public FreeCamera() {}
}
