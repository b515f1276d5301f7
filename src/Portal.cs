/*
 * A two-pad teleporter driven by three tweens. Each pad's InductorTrigger feeds a shared count of
 * occupied pads: the first arrival lights both pads, widens their colliders and runs the trigger
 * tween forward, and the last departure undoes that. Once the trigger tween has finished,
 * BeginTransport runs the transport tween. Reaching its end moves the player to the stored target,
 * and its later return to the start makes EndTransport report the outcome through
 * onTransportFinished. An inductor toggles the whole portal through enabled.
 */
using UnityEngine;
using System;
using CydaLin;
using CydaLin.Tween;

namespace Z
{
    [ExecuteInEditMode]
    public class Portal : InductableSceneObject
    {
        [Serializable]
        public struct Device
        {
            public InductorTrigger trigger;
            public SphereCollider collider;
            public MeshRenderer inductorRenderer;
            public MeshRenderer diskRenderer;
            public MeshRenderer[] lightRenderer;
            public MeshRenderer buttonRenderer;
        }

        public event Action<bool> onTransportFinished;

        [Header("Internal")]

        [SerializeField]
        private Tweener _diskTweener;
        [SerializeField]
        private Tweener _triggerTweener;
        [SerializeField]
        private Tweener _transportTweener;

        [SerializeField]
        private Device _device1;
        [SerializeField]
        private Device _device2;

        private bool _success;
        private bool _working;

        /// <summary>
        /// The number of pads currently reporting contact, from 0 to 2.
        /// </summary>
        private int _activeCount;

        private Vector3 _targetPosition;
        private Quaternion _targetRotation;

        public bool interactable
        {
            get
            {
                // The trigger tween must sit exactly at its end, so a pad must be occupied and the
                // rise finished; a disabled portal, or one in mid-transport, never qualifies.
                return !_working && enabled && _triggerTweener.normalizedTime == 1f;
            }
        }

        private void Awake()
        {
            _transportTweener.onForwardToEnding += () =>
            {
                // This is set only once the tween reaches its end, so a transport reversed before
                // then reports false.
                _success = true;
                Girl.instance.Transport(_targetPosition, _targetRotation);
            };

            _transportTweener.onBackToBeginning += () =>
            {
                EndTransport(_success);
            };

            _device1.trigger.onActive += OnActive;
            _device2.trigger.onActive += OnActive;

            _device1.trigger.onInactive += OnInactive;
            _device2.trigger.onInactive += OnInactive;
        }

        private void OnActive()
        {
            _activeCount++;

            // While a transport runs, new arrivals only change the count.
            if (_activeCount == 1 && !_working)
            {
                UpdateMaterials(true);
                _device1.collider.radius = CommonSettings.instance.portal.activeTriggerRadius;
                _device2.collider.radius = CommonSettings.instance.portal.activeTriggerRadius;
                _triggerTweener.isForward = true;

                _triggerTweener.enabled = true;
            }
        }

        private void OnInactive()
        {
            _activeCount--;

            if (_activeCount == 0)
            {
                // When both pads empty during a transport, the transport tween runs back instead,
                // and its return to the start ends the transport. The materials and collider
                // radius stay as they are.
                if (_working)
                {
                    _transportTweener.isForward = false;
                }
                else
                {
                    _device1.collider.radius = CommonSettings.instance.portal.normalTriggerRadius;
                    _device2.collider.radius = CommonSettings.instance.portal.normalTriggerRadius;
                    UpdateMaterials(false);
                    _triggerTweener.isForward = false;

                    _triggerTweener.enabled = true;
            }
            }
        }

        public override void OnInductorActive()
        {
            enabled = !enabled;
        }

        public override void OnInductorInactive()
        {
            enabled = !enabled;
        }

        private void UpdateMaterials(bool active)
        {
            // A disabled portal shows the disabled material on every part. Otherwise the inductor
            // material follows active, and the lights and disk get their enabled looks.
            Material m = enabled ? CommonSettings.instance.inductor.GetMaterial(InductorType.Biont, active) : CommonSettings.instance.portal.disabledMaterial;
            _device1.inductorRenderer.sharedMaterial = m;
            _device2.inductorRenderer.sharedMaterial = m;
            m = enabled ? CommonSettings.instance.portal.lightEnabledMaterial : CommonSettings.instance.portal.disabledMaterial;
            // Both pads are indexed by the first pad's count, so the second pad must have at least
            // as many light renderers.
            for (int i = 0; i < _device1.lightRenderer.Length; i++)
            {
                _device1.lightRenderer[i].sharedMaterial = m;
                _device2.lightRenderer[i].sharedMaterial = m;
            }
            m = enabled ? CommonSettings.instance.portal.diskEnabledMaterial : CommonSettings.instance.portal.disabledMaterial;
            _device1.diskRenderer.sharedMaterial = m;
            _device2.diskRenderer.sharedMaterial = m;
        }

        private void UpdateButtonsMaterial(bool active)
        {
            // The first pad's button material list, with slot 1 replaced, is given to both
            // buttons, so both must share one layout.
            Material[] ms = _device1.buttonRenderer.sharedMaterials;
            ms[1] = CommonSettings.instance.inductor.GetMaterial(InductorType.Biont, active);
            _device1.buttonRenderer.sharedMaterials = ms;
            _device2.buttonRenderer.sharedMaterials = ms;
        }

        private void OnEnable()
        {
            UpdateMaterials(false);
            _device1.trigger.enabled = true;
            _device2.trigger.enabled = true;

            _diskTweener.enabled = true;
        }

        private void OnDisable()
        {
            UpdateMaterials(false);
            // Disabling the pad triggers makes an active one report inactive, which lowers
            // _activeCount.
            _device1.trigger.enabled = false;
            _device2.trigger.enabled = false;

            _diskTweener.enabled = false;
        }

        public bool BeginTransport(Vector3 targetPosition, Quaternion targetRotation)
        {
            if (interactable)
            {
                _targetPosition = targetPosition;
                _targetRotation = targetRotation;
                // _working fails the interactable check until EndTransport, so a second call in
                // between returns false.
                _working = true;
                _success = false;

                _transportTweener.isForward = true;
                _transportTweener.enabled = true;
                UpdateButtonsMaterial(true);
                return true;
            }
            return false;
        }

        private void EndTransport(bool success)
        {
            _working = false;
            UpdateButtonsMaterial(false);
            if (onTransportFinished != null)
            {
                onTransportFinished(success);
            }
        }
    }
}
