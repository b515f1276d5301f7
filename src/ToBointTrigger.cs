/*
 * A trigger zone that calls ToBoint on an entering collider's ToBointTriggerListener, if it has
 * one.
 */
using UnityEngine;

namespace Z
{
	public class ToBointTrigger : MonoBehaviour  
	{
		public ToBointTrigger()
		{
		}
		
		void OnTriggerEnter(Collider other) 
		{
			ToBointTriggerListener l = other.GetComponent<ToBointTriggerListener>();
			if (l)
			{
				l.ToBoint();
			}
		}
	}
}
