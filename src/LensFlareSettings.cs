/*
 * Serializable lens flare settings: a shader and a fade speed.
 */
using UnityEngine;

namespace Z
{
    [System.Serializable]
    public struct LensFlareSettings
    {
        public Shader shader;
        public float fadeSpeed;
    }
}
