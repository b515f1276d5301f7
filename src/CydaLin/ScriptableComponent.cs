/*
 * Base of the studio's components. It declares no Unity messages, so subclasses keep their own
 * private Awake, Update and so on. rectTransform is the transform seen as a RectTransform (null
 * on objects outside a canvas).
 */
using UnityEngine;

namespace CydaLin
{
	public class ScriptableComponent : MonoBehaviour
	{
		public RectTransform rectTransform => transform as RectTransform;
	}
}
