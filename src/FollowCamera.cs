/*
 * An empty camera component with no fields and no behaviour.
 */
using UnityEngine;

public class FollowCamera : MonoBehaviour {
	public FollowCamera() {}
}
