/*
 * When ToRobot is called, moves every listed body node's GameObject to layer 9 and turns the
 * renderer's material blue.
 */
using UnityEngine;

namespace Z
{
	public class ToRobotTriggerListener : MonoBehaviour
	{
		[SerializeField] private BodyNode[] _nodes;
		[SerializeField] private Renderer _renderer;
		
		public void ToRobot()
		{
			for (int i = 0; i < _nodes.Length; ++i)
			{
				_nodes[i].gameObject.layer = CydaLin.Layers.RobotBody;
			}
			_renderer.material.color = Color.blue;
		}
	}
}
