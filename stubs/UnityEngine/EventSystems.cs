// Stand-in for Unity's UnityEngine.EventSystems (the real engine cannot be had here): the event
// system (selection, the current input module's Process each frame), event data, the handler
// interfaces, ExecuteEvents and EventTrigger. Pointer events come from the host, as an input module
// would send them: ExecuteEvents.Execute(go, new PointerEventData(es), ExecuteEvents.pointerEnterHandler).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void OnEnable() { }
		protected virtual void OnDisable() { }

		public virtual bool IsActive()
		{
			return isActiveAndEnabled;
		}
	}

	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> _systems = new List<EventSystem>();
		GameObject _selected;
		BaseInputModule _module;

		// The first enabled event system, as Unity keeps them in the order they were enabled.
		public static EventSystem current
		{
			get { return _systems.Count > 0 ? _systems[0] : null; }
		}

		public GameObject currentSelectedGameObject
		{
			get { return _selected; }
		}

		// Sends OnDeselect to the old selection, then OnSelect to the new one.
		public void SetSelectedGameObject(GameObject selected)
		{
			if (selected == _selected)
				return;
			BaseEventData data = new BaseEventData(this);
			ExecuteEvents.Execute(_selected, data, ExecuteEvents.deselectHandler);
			_selected = selected;
			ExecuteEvents.Execute(_selected, data, ExecuteEvents.selectHandler);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			_systems.Add(this);
		}

		protected override void OnDisable()
		{
			_module = null;
			_systems.Remove(this);
			base.OnDisable();
		}

		// As Unity: every active module on this object is asked ShouldActivateModule in order; the
		// first that wants to becomes current (else the first one, when none is current yet). A
		// module that has just become current is not processed in that frame.
		protected virtual void Update()
		{
			if (current != this)
				return;
			BaseInputModule[] modules = GetComponents<BaseInputModule>().Where(m => m.IsActive()).ToArray();
			bool changed = false;
			foreach (BaseInputModule m in modules)
				if (m.ShouldActivateModule())
				{
					changed = m != _module;
					_module = m;
					break;
				}
			if (_module == null && modules.Length > 0)
			{
				_module = modules[0];
				changed = true;
			}
			if (!changed && _module != null)
				_module.Process();
		}
	}

	[RequireComponent(typeof(EventSystem))]
	public abstract class BaseInputModule : UIBehaviour
	{
		// Called by the event system each frame on every active module before Process.
		public virtual bool ShouldActivateModule()
		{
			return enabled && gameObject.activeInHierarchy;
		}

		public abstract void Process();
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem)
		{
		}
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}
	}

	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
	public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
	public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
	public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, e) => h.OnPointerEnter((PointerEventData)e);
		public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, e) => h.OnPointerClick((PointerEventData)e);
		public static EventFunction<ISelectHandler> selectHandler { get; } = (h, e) => h.OnSelect(e);
		public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, e) => h.OnDeselect(e);
		public static EventFunction<ISubmitHandler> submitHandler { get; } = (h, e) => h.OnSubmit(e);
		public static EventFunction<ICancelHandler> cancelHandler { get; } = (h, e) => h.OnCancel(e);

		// Calls the handler on every component of an active target that implements it (behaviours
		// only when enabled), the list taken before the first call; a throwing handler is logged.
		// True when any handler was found.
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			if (target == null || !target.activeInHierarchy)
				return false;
			T[] handlers = target.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToArray();
			foreach (T h in handlers)
			{
				try
				{
					functor(h, eventData);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			return handlers.Length > 0;
		}
	}

	public enum EventTriggerType
	{
		PointerEnter, PointerDown = 2, PointerClick = 4, Drag, Select = 9, Deselect, Submit = 15, Cancel
	}

	// Each event it receives invokes the callbacks of its entries with that event's type.
	public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler, ISelectHandler, IDeselectHandler,
		ISubmitHandler, ICancelHandler
	{
		[Serializable]
		public class TriggerEvent : UnityEvent<BaseEventData> { }

		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		[SerializeField]
		List<Entry> m_Delegates;

		public List<Entry> triggers
		{
			get { return m_Delegates ??= new List<Entry>(); }
			set { m_Delegates = value; }
		}

		void Execute(EventTriggerType id, BaseEventData eventData)
		{
			for (int i = 0; i < triggers.Count; i++)
				if (triggers[i].eventID == id)
					triggers[i].callback?.Invoke(eventData);
		}

		public virtual void OnPointerEnter(PointerEventData eventData) { Execute(EventTriggerType.PointerEnter, eventData); }
		public virtual void OnPointerClick(PointerEventData eventData) { Execute(EventTriggerType.PointerClick, eventData); }
		public virtual void OnSelect(BaseEventData eventData) { Execute(EventTriggerType.Select, eventData); }
		public virtual void OnDeselect(BaseEventData eventData) { Execute(EventTriggerType.Deselect, eventData); }
		public virtual void OnSubmit(BaseEventData eventData) { Execute(EventTriggerType.Submit, eventData); }
		public virtual void OnCancel(BaseEventData eventData) { Execute(EventTriggerType.Cancel, eventData); }
	}
}
