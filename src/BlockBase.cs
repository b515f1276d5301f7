/*
 * Gives inductor-driven blocks a serialized center transform that subclasses build on.
 */
using UnityEngine;

namespace Z
{
	public class BlockBase : InductableSceneObject
	{
		[SerializeField]
		protected Transform _center;
	}
}
