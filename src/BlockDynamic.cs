/*
 * Moves a block's center up and down along its local axis in response to inductor signals and
 * hands each physics step to the BlockRigidbody on the center. PingPong blocks shuttle between the
 * limits, pause _stayDuration seconds at each end, and are started or stopped by inductor events.
 * Other blocks reverse direction on each inductor event and rest at whichever limit they reach,
 * because Move returns zero distance there.
 */
using UnityEngine;
using CydaLin;

namespace Z
{
	public class BlockDynamic : BlockBase
	{
		[SerializeField]
		DynamicBlockType _type;
		[SerializeField]
		bool _isMoving;
		[SerializeField]
		bool _isForward;
		[SerializeField]
		float _positionLimit;
		[SerializeField]
		Transform[] _attachedObjects;

		[SerializeField]
		float _stayDuration = 1;
		[SerializeField]
		float _speed = 3;

		float _timeCount;
		float _maxPosition;

		BlockRigidbody _body;

		void Awake()
		{
			// Attached objects are reparented under the center with their world positions kept, so
			// they ride along with it.
			if (!_attachedObjects.IsNullOrEmpty())
			{
				for (int i = 0; i < _attachedObjects.Length; i++)
				{
					_attachedObjects[i].SetParent(_center, true);
				}
			}

			// Starting at _stayDuration means a PingPong block does not pause before its first
			// move.
			_timeCount = _stayDuration;
			// The top of travel in local y equals the height of the center's box collider.
			_maxPosition = _center.GetComponent<BoxCollider>().size.y;
			_body = _center.GetComponent<BlockRigidbody>();
		}

		void SwitchState()
		{
			if (_type != DynamicBlockType.PingPong)
			{
				_isForward = !_isForward;
			}
			else
			{
				_isMoving = !_isMoving;
			}
		}

		public override void OnInductorActive()
		{
			SwitchState();
		}

		public override void OnInductorInactive()
		{
			SwitchState();
		}

		void FixedUpdate()
		{
			var speed = _speed;
			if (_type == DynamicBlockType.PingPong)
			{
				if (_timeCount < _stayDuration)
				{
					speed = 0;
					_timeCount += Time.deltaTime;
				}
				else if (!_isMoving)
				{
					speed = 0;
				}
			}

			bool direction = _body.Move(speed, _positionLimit, _maxPosition, _isForward);
			// Only PingPong uses the returned direction; a flip at a limit resets the timer and so
			// starts the pause.
			if (_type == DynamicBlockType.PingPong && _isForward != direction)
			{
				_isForward = direction;
				_timeCount = 0;
			}
		}
	}
}
