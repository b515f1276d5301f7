/*
 * Serializable pair of materials for the normal and active looks.
 */
using UnityEngine;
namespace Z
{
    [System.Serializable]
    public struct DitchSettings
    {
        public Material normalMaterial;
        public Material activeMaterial;
    }
}
