// Stand-in for Unity's uGUI Selectable and Button (UnityEngine.UI) (the real engine cannot be had
// here): interactable, colour tint of the target graphic (normal, highlighted while selected or
// under the pointer, disabled), explicit navigation, and a button whose submit or click invokes onClick.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public struct ColorBlock
	{
		public Color normalColor;
		public Color highlightedColor;
		public Color pressedColor;
		public Color disabledColor;
		public float colorMultiplier;
		public float fadeDuration;

		public static ColorBlock defaultColorBlock
		{
			get
			{
				return new ColorBlock
				{
					normalColor = Color.white,
					highlightedColor = new Color(245f / 255f, 245f / 255f, 245f / 255f),
					pressedColor = new Color(200f / 255f, 200f / 255f, 200f / 255f),
					disabledColor = new Color(200f / 255f, 200f / 255f, 200f / 255f, 128f / 255f),
					colorMultiplier = 1f,
					fadeDuration = 0.1f
				};
			}
		}
	}

	// Only Explicit navigation is followed; the other modes find nothing.
	public struct Navigation
	{
		[Flags]
		public enum Mode { Automatic = 3, Explicit = 4 }

		public Mode mode;
		public Selectable selectOnUp;
		public Selectable selectOnDown;
		public Selectable selectOnLeft;
		public Selectable selectOnRight;

		public static Navigation defaultNavigation
		{
			get { return new Navigation { mode = Mode.Automatic }; }
		}
	}

	public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler, IPointerEnterHandler
	{
		public Navigation navigation = Navigation.defaultNavigation;
		public Graphic targetGraphic;
		[SerializeField]
		ColorBlock m_Colors = ColorBlock.defaultColorBlock;
		[SerializeField]
		bool m_Interactable = true;
		bool _hasSelection;
		bool _pointerInside;

		public ColorBlock colors
		{
			get { return m_Colors; }
			set
			{
				m_Colors = value;
				UpdateTint();
			}
		}

		// Turning it off drops the selection if this object holds it, as Unity does.
		public bool interactable
		{
			get { return m_Interactable; }
			set
			{
				if (m_Interactable == value)
					return;
				m_Interactable = value;
				if (!value && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
					EventSystem.current.SetSelectedGameObject(null);
				UpdateTint();
			}
		}

		public virtual bool IsInteractable()
		{
			return m_Interactable;
		}

		public Selectable FindSelectableOnUp() { return Find(navigation.selectOnUp); }
		public Selectable FindSelectableOnDown() { return Find(navigation.selectOnDown); }
		public Selectable FindSelectableOnLeft() { return Find(navigation.selectOnLeft); }
		public Selectable FindSelectableOnRight() { return Find(navigation.selectOnRight); }

		Selectable Find(Selectable explicitTarget)
		{
			return navigation.mode == Navigation.Mode.Explicit ? explicitTarget : null;
		}

		public virtual void OnSelect(BaseEventData eventData)
		{
			_hasSelection = true;
			UpdateTint();
		}

		public virtual void OnDeselect(BaseEventData eventData)
		{
			_hasSelection = false;
			UpdateTint();
		}

		public virtual void OnPointerEnter(PointerEventData eventData)
		{
			_pointerInside = true;
			UpdateTint();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			UpdateTint();
		}

		// Unity clears the state and the tint on disable.
		protected override void OnDisable()
		{
			_hasSelection = _pointerInside = false;
			if (targetGraphic)
				targetGraphic.CrossFadeColor(Color.white, 0f, true, true);
			base.OnDisable();
		}

		void UpdateTint()
		{
			if (!targetGraphic || !isActiveAndEnabled)
				return;
			Color c = !IsInteractable() ? m_Colors.disabledColor : _hasSelection || _pointerInside ? m_Colors.highlightedColor : m_Colors.normalColor;
			targetGraphic.CrossFadeColor(c * m_Colors.colorMultiplier, m_Colors.fadeDuration, true, true);
		}
	}

	public class Button : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		void Press()
		{
			if (IsActive() && IsInteractable())
				onClick.Invoke();
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			Press();
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			Press();
		}
	}
}
