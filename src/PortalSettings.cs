/*
 * Serializable portal settings: normal and active trigger radii, plus materials for the enabled
 * disk, enabled light and disabled states.
 */
using UnityEngine;

namespace Z
{
    [System.Serializable]
    public struct PortalSettings
    {
        public float normalTriggerRadius;
        public float activeTriggerRadius;
        public Material diskEnabledMaterial;
        public Material lightEnabledMaterial;
        public Material disabledMaterial;
    }
}
