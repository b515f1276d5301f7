/*
 * Runs a dispenser that produces one cube at a time and registers itself by ID so a save can put
 * its cube back. NewCuby refuses while a cycle is running; otherwise it destroys the old cube with
 * an effect, resets it under the agent tweener and starts the main tween. TweenerForwardToEnding
 * then starts the agent tween, and CubyAgentTweenerForwardToEnding restarts the main tween without
 * delay and releases the cube to world-space physics. TweenerBackToBegining ends the cycle and is
 * the only place isWorking is cleared.
 */
using UnityEngine;
using CydaLin;
using CydaLin.Tween;

namespace Z
{
	public class Cum : InductableSceneObject
	{
		static System.Collections.Generic.List<Cum> _list = new System.Collections.Generic.List<Cum>();

		[SerializeField]
		Rigidbody _cubyRigidbody;
		[SerializeField]
		Tweener _tweener;
		[SerializeField]
		Tweener _cubyAgentTweener;

		[SerializeField]
		MeshRenderer _centerRenderer;
		[SerializeField]
		MeshRenderer _borderRenderer;

		[SerializeField]
		int _id;

		bool _isWorking;

		Material[] _borderMaterials;

		public bool isWorking
		{
			get
			{
				return _isWorking;
			}
			private set
			{
				_isWorking = value;

				// Changing state swaps the indicator material on the center and in border slot 2.
				// The cached array is assigned back because editing it alone does not update the
				// renderer.
				Material material = CommonSettings.instance.inductor.GetMaterial(InductorType.Biont, value);
				_centerRenderer.sharedMaterial = material;
				_borderMaterials[2] = material;
				_borderRenderer.sharedMaterials = _borderMaterials;
			}
		}

		public int ID
		{
			get
			{
				return _id;
			}
		}

		public static void RestoreSave(int cumID, Vector3 cubyPosition)
		{
			foreach (Cum cum in _list)
			{
				if (cum._id == cumID)
				{
					cum._cubyRigidbody.transform.SetParent(null, false);
					cum._cubyRigidbody.gameObject.SetActive(true);
					cum._cubyRigidbody.isKinematic = false;
					// Picks the first enabled dispenser with a matching ID and places its cube
					// 0.15 above the saved position along world up; an unknown ID does nothing.
					cum._cubyRigidbody.transform.position = cubyPosition + Vector3.up * 0.15f;
					break;
				}
			}
		}

		void Awake()
		{
			_borderMaterials = _borderRenderer.sharedMaterials;
			_tweener.onForwardToEnding += TweenerForwardToEnding;
			_tweener.onBackToBeginning += TweenerBackToBegining;
			_cubyAgentTweener.onForwardToEnding += CubyAgentTweenerForwardToEnding;
		}

		void OnEnable()
		{
			_list.Add(this);
		}

		void OnDisable()
		{
			_list.Remove(this);
		}

		public bool NewCuby()
		{
			if (isWorking)
			{
				return false;
			}

			ResetCuby();
			_tweener.startDelay = CommonSettings.instance.cumNewCubyStartDelay;
			_tweener.enabled = true;

			isWorking = true;

			return true;
		}

		public override void OnInductorActive()
		{
			NewCuby();
		}

		public void TweenerForwardToEnding()
		{
			_cubyAgentTweener.enabled = true;
		}

		public void TweenerBackToBegining()
		{
			isWorking = false;
		}

		public void CubyAgentTweenerForwardToEnding()
		{
			_tweener.startDelay = 0;
			_tweener.enabled = true;
			_cubyRigidbody.transform.SetParent(null, true);
			_cubyRigidbody.isKinematic = false;
		}

		void ResetCuby()
		{
			GameObject obj = _cubyRigidbody.gameObject;
			Transform transform = obj.transform;
			Health health = obj.GetComponent<Health>();
			Gravity gravity = obj.GetComponent<Gravity>();
			// Only a cube still active in the world gets the destroy effect; an inactive one is
			// reset silently.
			if (obj.activeSelf)
			{
				DestroyEffect destroyEffect = Pools.cubyDestroy.TakeOut().GetComponent<DestroyEffect>();
				destroyEffect.StartEffect(transform.position, transform.rotation, gravity.acceleration, _cubyRigidbody.velocity);
				if (Gravity.reversedObject == gravity)
				{
					Gravity.reversedObject = null;
				}
			}
			// The cube is parented under the agent tweener with a zeroed local transform, so the
			// agent tween carries it from its start.
			transform.SetParent(_cubyAgentTweener.transform, false);
			transform.ResetLocal();
			health.FullyResurge();
			_cubyRigidbody.isKinematic = true;
			obj.SetActive(true);
			_cubyAgentTweener.normalizedTime = 0;
		}
	}
}
