/*
 * Colours the Graphic on its object with one colour of a Selectable's colour block, for UI parts
 * that are not the Selectable's own target graphic: index 0 normal, 1 highlighted, 2 pressed,
 * 3 disabled, each times the block's colour multiplier as the Selectable's own tint does.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CydaLin
{
	public class GraphicColorChanger : ScriptableComponent
	{
		public Selectable selectable;

		public void SetColor(int index)
		{
			ColorBlock colors = selectable.colors;
			Color color = index == 0 ? colors.normalColor : index == 1 ? colors.highlightedColor : index == 2 ? colors.pressedColor : colors.disabledColor;
			GetComponent<Graphic>().color = color * colors.colorMultiplier;
		}
	}
}
