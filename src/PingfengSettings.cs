/*
 * Serializable struct holding one Material; copies of it share that Material reference.
 */
using UnityEngine;

namespace Z
{
    [System.Serializable]
    public struct PingfengSettings
    {
        public Material material;
    }
}
