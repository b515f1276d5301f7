// Stand-in for InControl's InControlInputModule (the real input library cannot be had here): drives UI
// selection from its move action (with repeat), and sends submit/cancel to the selected object.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace InControl
{
	public class InControlInputModule : BaseInputModule
	{
		const float AnalogMoveThreshold = 0.5f;

		public float moveRepeatFirstDuration = 0.8f;
		public float moveRepeatDelayDuration = 0.1f;

		// Left null, the module reads Return / Escape / arrows and the active device's Action1 / Action2 /
		// d-pad / left stick.
		public PlayerAction SubmitAction { get; set; }
		public PlayerAction CancelAction { get; set; }
		public PlayerTwoAxisAction MoveAction { get; set; }

		protected bool thisSubmitState;
		protected bool lastSubmitState;
		protected bool thisCancelState;
		protected bool lastCancelState;
		Vector2 _thisVectorState;
		Vector2 _lastVectorState;
		float _nextMoveTime;

		bool SubmitWasPressed => thisSubmitState && !lastSubmitState;
		bool CancelWasPressed => thisCancelState && !lastCancelState;

		// Called by the EventSystem each frame before Process, as Unity does; input state is read here.
		public override bool ShouldActivateModule()
		{
			if (!base.ShouldActivateModule())
				return false;
			UpdateInputState();
			return SubmitWasPressed || CancelWasPressed || _thisVectorState != Vector2.zero;
		}

		void UpdateInputState()
		{
			var device = InputManager.ActiveDevice;
			lastSubmitState = thisSubmitState;
			thisSubmitState = SubmitAction != null ? SubmitAction.IsPressed
				: Input.GetKey(KeyCode.Return) || device.GetControl(InputControlType.Action1).IsPressed;
			lastCancelState = thisCancelState;
			thisCancelState = CancelAction != null ? CancelAction.IsPressed
				: Input.GetKey(KeyCode.Escape) || device.GetControl(InputControlType.Action2).IsPressed;

			Vector2 v = MoveAction != null ? MoveAction.Value : device.LeftStick.Value + new Vector2(
				Side(KeyCode.RightArrow, KeyCode.LeftArrow) + device.GetControl(InputControlType.DPadRight).Value - device.GetControl(InputControlType.DPadLeft).Value,
				Side(KeyCode.UpArrow, KeyCode.DownArrow) + device.GetControl(InputControlType.DPadUp).Value - device.GetControl(InputControlType.DPadDown).Value);
			_lastVectorState = _thisVectorState;
			_thisVectorState = new Vector2(Step(v.x), Step(v.y));
		}

		static float Side(KeyCode positive, KeyCode negative) => (Input.GetKey(positive) ? 1f : 0f) - (Input.GetKey(negative) ? 1f : 0f);

		static float Step(float value) => value > AnalogMoveThreshold ? 1f : value < -AnalogMoveThreshold ? -1f : 0f;

		public override void Process()
		{
			var selected = EventSystem.current.currentSelectedGameObject;
			if (!selected)
				return;
			if (MoveWasPressed())
				Move(selected.GetComponent<Selectable>());
			if (SubmitWasPressed)
				ExecuteEvents.Execute(selected, new BaseEventData(EventSystem.current), ExecuteEvents.submitHandler);
			if (CancelWasPressed)
				ExecuteEvents.Execute(selected, new BaseEventData(EventSystem.current), ExecuteEvents.cancelHandler);
		}

		// A new direction moves at once, a held one again after the first delay, then every repeat delay.
		bool MoveWasPressed()
		{
			if (_thisVectorState == Vector2.zero)
				return false;
			float now = Time.unscaledTime;
			if (_thisVectorState != _lastVectorState)
				_nextMoveTime = now + moveRepeatFirstDuration;
			else if (now >= _nextMoveTime)
				_nextMoveTime = now + moveRepeatDelayDuration;
			else
				return false;
			return true;
		}

		void Move(Selectable current)
		{
			if (!current)
				return;
			var v = _thisVectorState;
			Selectable next = Mathf.Abs(v.x) > Mathf.Abs(v.y)
				? (v.x > 0f ? current.FindSelectableOnRight() : current.FindSelectableOnLeft())
				: (v.y > 0f ? current.FindSelectableOnUp() : current.FindSelectableOnDown());
			if (next && next.IsActive())
				EventSystem.current.SetSelectedGameObject(next.gameObject);
		}
	}
}
