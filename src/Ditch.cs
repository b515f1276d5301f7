/*
 * A hazard floor that an inductor switches on and off. When enabled it shows the active material
 * and its trigger collider kills any body node that enters, spawning a spark at the contact point;
 * when disabled the collider is off. It runs in edit mode, so the editor shows the matching
 * material.
 */
using CydaLin;
using UnityEngine;

namespace Z
{
    [ExecuteInEditMode]
    public class Ditch : InductableSceneObject
    {
        private MeshRenderer _renderer;
        private BoxCollider _collider;

        private void Awake()
        {
            _renderer = GetComponent<MeshRenderer>();
            _collider = GetComponent<BoxCollider>();
            UpdateState();
        }

        private void OnEnable()
        {
            UpdateState();
        }

        private void OnDisable()
        {
            UpdateState();
        }

        public override void OnInductorActive()
        {
            // Both inductor callbacks flip the state, so each activation or release of the linked
            // inductor toggles the ditch rather than setting it.
            enabled = !enabled;
        }

        public override void OnInductorInactive()
        {
            enabled = !enabled;
        }

        private void UpdateState()
        {
            _renderer.sharedMaterial = enabled ? CommonSettings.instance.ditch.activeMaterial : CommonSettings.instance.ditch.normalMaterial;
            _renderer.UpdateGIMaterials();
            _collider.enabled = enabled;
        }

        private void OnTriggerEnter(Collider other)
        {
            BodyNode n = other.GetComponent<BodyNode>();
            if (n && n.health)
            {
                n.health.Kill();
                Vector3 p = Utility.GetContactPoint(other, transform.position, transform.up, 3);
                Pools.ditchTouch.TakeOut().GetComponent<SparkEffect>().StartEffect(p, transform.up);
            }
        }
    }
}
