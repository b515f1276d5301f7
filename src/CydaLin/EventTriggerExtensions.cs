/*
 * EventTrigger.AddListener: adds an entry for one event type whose callback runs the given action.
 */
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace CydaLin
{
	public static class EventTriggerExtensions
	{
		public static void AddListener(this EventTrigger trigger, EventTriggerType type, UnityAction<BaseEventData> action)
		{
			EventTrigger.Entry entry = new EventTrigger.Entry { eventID = type };
			entry.callback.AddListener(action);
			trigger.triggers.Add(entry);
		}
	}
}
