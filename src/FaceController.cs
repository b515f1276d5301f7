/*
 * Drives the heroine's eye and brow blend shapes through a two-state machine built in Awake.
 * Girl's start-playing event switches to the normal state, which sets all four shapes to their
 * normal weights on entry. Girl's death event switches to the dead state, which eases eyes toward
 * closed and brows toward the dead weight every frame. LateUpdate feeds the machine the frame
 * time, so the face is updated after animation for that frame.
 */
using CydaLin;
using CydaLin.FSM;
using UnityEngine;

namespace Z {
    public class FaceController : BaseStateMachine {
        [SerializeField]
        SkinnedMeshRenderer _renderer;
#pragma warning disable 0649
        [SerializeField]
        float _normalEyeWeight;
        [SerializeField]
        float _closeEyeWeight;
        [SerializeField]
        float _closeEyeSpeed;
        [SerializeField]
        float _normalBrowWeight;
        [SerializeField]
        float _deadBrowWeight;
        [SerializeField]
        float _deadBrowSpeed;
#pragma warning restore 0649
        SerializableState _normalState;
        SerializableState _deadState;

        /// <summary>
        /// Blend shape indices on _renderer, fixed in code, so the mesh must keep this shape order.
        /// </summary>
        const int _leftEyeIndex = 3;
        const int _rightEyeIndex = 2;
        const int _leftBrowIndex = 1;
        const int _rightBrowIndex = 0;

        void Awake() {
            _normalState = new SerializableState();
            _normalState.onEnter += EnterNormalState;
            _normalState.onUpdate += UpdateNormalState;

            _deadState = new SerializableState();
            _deadState.onUpdate += UpdateDeadState;

            // Girl.instance is assigned in Girl's Awake, so Girl must have awoken before this
            // component.
            Girl.instance.onStartPlaying += () => currentState = _normalState;
            Girl.instance.onDead += () => currentState = _deadState;
        }

        void EnterNormalState() {
            _renderer.SetBlendShapeWeight(_leftEyeIndex, _normalEyeWeight);
            _renderer.SetBlendShapeWeight(_rightEyeIndex, _normalEyeWeight);

            _renderer.SetBlendShapeWeight(_leftBrowIndex, _normalBrowWeight);
            _renderer.SetBlendShapeWeight(_rightBrowIndex, _normalBrowWeight);
        }

        /// <summary>
        /// The normal state keeps the weights set on entry and changes nothing per frame.
        /// </summary>
        void UpdateNormalState(float deltaTime) {
        }

        void UpdateDeadState(float deltaTime) {
            // Speed is weight per second: with _closeEyeSpeed 100 and a 0.02 s frame each step
            // moves at most 2, so going from 0 to 100 takes 50 frames.
            WeightMoveTowards(_leftEyeIndex, _closeEyeWeight, deltaTime * _closeEyeSpeed);
            WeightMoveTowards(_rightEyeIndex, _closeEyeWeight, deltaTime * _closeEyeSpeed);

            WeightMoveTowards(_leftBrowIndex, _deadBrowWeight, deltaTime * _deadBrowSpeed);
            WeightMoveTowards(_rightBrowIndex, _deadBrowWeight, deltaTime * _deadBrowSpeed);
        }

        /// <summary>
        /// Mathf.MoveTowards never passes the target, so weights settle exactly on it.
        /// </summary>
        void WeightMoveTowards(int index, float target, float maxDelta) {
            _renderer.SetBlendShapeWeight(index, Mathf.MoveTowards(_renderer.GetBlendShapeWeight(index), target, maxDelta));
        }

        void LateUpdate() {
            OnUpdate(Time.deltaTime);
        }
    }
}
