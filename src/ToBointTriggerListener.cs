/*
 * When ToBoint is called, moves every listed body node's GameObject to layer 8 and turns the
 * renderer's material white.
 */
using UnityEngine;

namespace Z
{
	public class ToBointTriggerListener : MonoBehaviour
	{
		[SerializeField] private BodyNode[] _nodes;
		[SerializeField] private Renderer _renderer;
				
		public void ToBoint()
		{
			for (int i = 0; i < _nodes.Length; ++i)
			{
				_nodes[i].gameObject.layer = CydaLin.Layers.BiontBody;
			}
			_renderer.material.color = Color.white;
		}
	}
}
