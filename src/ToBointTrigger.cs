/*
 * A trigger zone that calls ToBoint on an entering collider's ToBointTriggerListener, if it has
 * one.
 */
using UnityEngine;

namespace Z
{
	public class ToBointTrigger : MonoBehaviour  
	{
		void OnTriggerEnter(Collider other) 
		{
			ToBointTriggerListener listener = other.GetComponent<ToBointTriggerListener>();
			if (listener)
			{
				listener.ToBoint();
			}
		}
	}
}
