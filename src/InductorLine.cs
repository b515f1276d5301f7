/*
 * An indicator line linked to an inductor. It swaps its whole material to the robot active look
 * while the inductor is active and back to the normal look when released.
 */
using CydaLin;
using UnityEngine;

namespace Z
{
    public class InductorLine : InductableSceneObject
    {
        private Renderer _renderer;

        private void Awake()
        {
            _renderer = GetComponent<Renderer>();
        }

        public override void OnInductorActive()
        {
            _renderer.sharedMaterial = CommonSettings.instance.inductor.robotActiveMaterial;
        }

        public override void OnInductorInactive()
        {
            _renderer.sharedMaterial = CommonSettings.instance.inductor.robotNormalMaterial;
        }
    }
}
