// Stand-in for Unity's uGUI graphics (UnityEngine.UI Graphic, Text, Image, CanvasScaler; Font,
// RectTransformUtility) (the real engine cannot be had here): values are held, text is measured
// from its length and font size, the canvas scaler sizes and scales its root canvas.
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum FontStyle { Normal }

	public enum HorizontalWrapMode { Wrap, Overflow }

	public class Font : Object
	{
		public Font(string name)
		{
			this.name = name;
		}
	}

	public static class RectTransformUtility
	{
		// Screen-space overlay only (the project passes no camera): the ray from the screen point
		// along +z meets the rect's plane, and the hit is returned in the rect's local space.
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			Vector3 origin = new Vector3(screenPoint.x, screenPoint.y, -100f);
			Vector3 normal = rect.rotation * Vector3.back;
			float along = Vector3.Dot(Vector3.forward, normal);
			if (Mathf.Approximately(along, 0f))
				return false;
			float enter = Vector3.Dot(rect.position - origin, normal) / along;
			if (enter < 0f)
				return false;
			localPoint = rect.InverseTransformPoint(origin + Vector3.forward * enter);
			return true;
		}
	}
}

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		public Color color = Color.white;

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}
	}

	public class Text : Graphic
	{
		[SerializeField]
		string m_Text = "";
		public Font font;
		public int fontSize = 14;
		public FontStyle fontStyle;
		public float lineSpacing = 1f;
		public HorizontalWrapMode horizontalOverflow;

		public string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}

		// The longest line at half the font size per character.
		public float preferredWidth
		{
			get
			{
				int longest = 0;
				foreach (string line in m_Text.Split('\n'))
					longest = Mathf.Max(longest, line.Length);
				return longest * fontSize * 0.5f;
			}
		}
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	// Plays the screen-space overlay canvas it sits on: when enabled and each Update, a root
	// RectTransform is centred on the screen, scaled by the scale factor and sized to the screen
	// divided by it. ScaleWithScreenSize takes the factor from the reference resolution, matching
	// width (0) or height (1) in log space, as Unity does.
	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize }

		public ScaleMode uiScaleMode;
		public float scaleFactor = 1f;
		public Vector2 referenceResolution = new Vector2(800f, 600f);
		public float matchWidthOrHeight;

		protected override void OnEnable()
		{
			base.OnEnable();
			Handle();
		}

		protected virtual void Update()
		{
			Handle();
		}

		void Handle()
		{
			if (transform.parent != null || !(transform is RectTransform rt))
				return;
			float s = scaleFactor;
			if (uiScaleMode == ScaleMode.ScaleWithScreenSize)
				s = Mathf.Pow(2f, Mathf.Lerp(Mathf.Log(Screen.width / referenceResolution.x, 2f),
					Mathf.Log(Screen.height / referenceResolution.y, 2f), matchWidthOrHeight));
			rt.localScale = new Vector3(s, s, s);
			rt.sizeDelta = new Vector2(Screen.width / s, Screen.height / s);
			rt.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
		}
	}
}
