// Stand-in for Unity's uGUI Selectable and Button (UnityEngine.UI) (the real engine cannot be had
// here): interactable, the colour block, explicit navigation, and a button whose submit or click
// invokes onClick.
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
					colorMultiplier = 1f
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

	public class Selectable : UIBehaviour
	{
		public Navigation navigation = Navigation.defaultNavigation;
		public Graphic targetGraphic;
		[SerializeField]
		ColorBlock m_Colors = ColorBlock.defaultColorBlock;
		[SerializeField]
		bool m_Interactable = true;

		public ColorBlock colors
		{
			get { return m_Colors; }
			set { m_Colors = value; }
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
			}
		}

		/// <summary>
		/// Unity also returns false when a parent CanvasGroup blocks interaction; this stub checks
		/// only its own flag.
		/// </summary>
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

		/// <summary>
		/// Unity's button ignores clicks that are not from the left pointer button; this stub
		/// presses on any click and ignores eventData.
		/// </summary>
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
