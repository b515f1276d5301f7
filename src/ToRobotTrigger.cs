/*
 * A trigger zone that calls ToRobot on an entering collider's ToRobotTriggerListener, if it has
 * one.
 */
using UnityEngine;

namespace Z
{
	public class ToRobotTrigger : MonoBehaviour  
	{
		void OnTriggerEnter(Collider other) 
		{
			ToRobotTriggerListener listener = other.GetComponent<ToRobotTriggerListener>();
			if (listener)
			{
				listener.ToRobot();
			}
		}
	}
}
