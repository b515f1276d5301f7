/*
 * A barrier switched by an inductor. When enabled, both faces get the configured material and the
 * kill trigger and camera collider are on; when disabled, the renderers get empty material lists
 * so nothing is drawn, and both colliders are off. Each inductor activation or release flips the
 * enabled state, and edit mode keeps the editor look in step.
 */
using CydaLin;
using UnityEngine;

namespace Z
{
    [ExecuteInEditMode]
    public class Pingfeng : InductableSceneObject
    {
        [SerializeField]
        private MeshRenderer _backRenderer;
        [SerializeField]
        private MeshRenderer _frontRenderer;
        [SerializeField]
        private BoxCollider _trigger;
        [SerializeField]
        private BoxCollider _cameraCollider;

        private void OnEnable()
        {
            Material[] ms = new Material[] { CommonSettings.instance.pingfeng.material };
            _backRenderer.sharedMaterials = ms;
            _frontRenderer.sharedMaterials = ms;
            _backRenderer.UpdateGIMaterials();
            _frontRenderer.UpdateGIMaterials();
            _trigger.enabled = true;
            _cameraCollider.enabled = true;
        }

        private void OnDisable()
        {
            Material[] ms = new Material[] { };
            _backRenderer.sharedMaterials = ms;
            _frontRenderer.sharedMaterials = ms;
            _backRenderer.UpdateGIMaterials();
            _frontRenderer.UpdateGIMaterials();
            _trigger.enabled = false;
            _cameraCollider.enabled = false;
        }

        public override void OnInductorActive()
        {
            enabled = !enabled;
        }

        public override void OnInductorInactive()
        {
            enabled = !enabled;
        }
    }
}
