/*
 * Looks up the integer IDs of three shader property names once, so material and property-block
 * calls can use them instead of strings.
 */
using UnityEngine;

namespace CydaLin
{
public struct ShaderPropertyID
{
    public static readonly int mainTex = Shader.PropertyToID("_MainTex");

    public static readonly int color = Shader.PropertyToID("_Color");

    public static readonly int emissionColor = Shader.PropertyToID("_EmissionColor");
}
}
