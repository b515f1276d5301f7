/*
 * A trigger zone that calls ToRobot on an entering collider's ToRobotTriggerListener, if it has
 * one.
 */
using UnityEngine;

namespace Z
{
	public class ToRobotTrigger : MonoBehaviour  
	{
		public ToRobotTrigger()
		{
		}
		
		void OnTriggerEnter(Collider other) 
		{
			ToRobotTriggerListener l = other.GetComponent<ToRobotTriggerListener>();
			if (l)
			{
				l.ToRobot();
			}
		}
	}
}
