/*
 * Checks each physics step for a collider on the configured layers within a radius of a center
 * point, and exposes the visible object of the first one found as triggerObj, which the sentry
 * uses as a fallback target. A material slot on the renderer switches between the enabled and
 * center materials to show whether something is held, and disabling shows the disabled material and
 * lets go of what was held.
 */
using UnityEngine;
using CydaLin;
using CydaLin.Vision;

namespace Z
{
    public class SentryInductor : ScriptableComponent
    {
        [SerializeField]
        private Transform _center;

        private MeshRenderer _renderer;
        private Material[] _materials;

        /// <summary>
        /// Static one-slot buffer shared by all inductors, so only one overlapping collider is ever
        /// looked at; it is read straight after each query.
        /// </summary>
        private static Collider[] _colliders = new Collider[1];

        private VisibleObject _triggerObj;
        public VisibleObject triggerObj { get { return _triggerObj; } }

        private void Awake()
        {
            _renderer = GetComponent<MeshRenderer>();
            // The renderer hands out a copy, so edits go into this array and are assigned back; at
            // least three slots are expected.
            _materials = _renderer.sharedMaterials;
        }

        private void OnDisable()
        {
            _triggerObj = null;
            _materials[0] = ScriptableAssetSingletonWithEditor<CommonSettings>.instance.sentry.inductorDisabledMaterial;
            _materials[2] = ScriptableAssetSingletonWithEditor<CommonSettings>.instance.sentry.inductorCenterMaterial;
            _renderer.sharedMaterials = _materials;
        }

        private void SetInductorActive(bool active)
        {
            if (active)
            {
                _materials[2] = ScriptableAssetSingletonWithEditor<CommonSettings>.instance.sentry.inductorEnabledMaterial;
            }
            else
            {
                _materials[2] = ScriptableAssetSingletonWithEditor<CommonSettings>.instance.sentry.inductorCenterMaterial;
            }
            _renderer.sharedMaterials = _materials;
        }

        private void FixedUpdate()
        {
            int length = Physics.OverlapSphereNonAlloc(_center.position, ScriptableAssetSingletonWithEditor<CommonSettings>.instance.sentry.inductorRadius, _colliders, ScriptableAssetSingletonWithEditor<CommonSettings>.instance.sentry.inductorMask, QueryTriggerInteraction.Ignore);
            if (length > 0) // 当 Cuby 或者 Hook 进入时，监听物体层级
            {
                // The first object is held until the sphere is empty; another object entering
                // meanwhile does not replace it.
                if (!_triggerObj)
                {
                    _triggerObj = _colliders[0].GetComponent<BodyNode>().visibleObject;
                    // If the BodyNode has no visible object, nothing is held and the check repeats
                    // next step.
                    if (_triggerObj)
                    {
                        SetInductorActive(true);
                    }
                }
            }
            else if (_triggerObj) // 监听物体 离开时
            {
                _triggerObj = null;
                SetInductorActive(false);
            }
        }
    }
}
