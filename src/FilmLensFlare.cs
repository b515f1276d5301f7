/*
 * Draws a lens flare for this object's position on the main camera every LateUpdate. Draw computes
 * a target visibility from distance, the camera's view angle, an optional spotlight cone and a
 * raycast against blocking layers, then moves a stored visibility toward that target at a fade
 * speed from shared settings. Each Element is drawn as a quad placed along the line from the view
 * centre to the source, with its own colour and texture held in a per-element property block. The
 * material and quad mesh are static and shared by every instance.
 */
using System;
using UnityEngine;
using CydaLin;

namespace Z
{
/// <summary>
/// 摄影机镜头眩光效果。
/// </summary>
public class FilmLensFlare : ScriptableComponent
{
    /// <summary>
    /// 每一个眩光元素的参数。
    /// </summary>
    [Serializable]
    public class Element
    {
        public Texture texture;
        public Vector2 size;

        public Vector2 position;
        public bool rotate;
        
        /// <summary>
        /// Element size grows with the source's distance from the view axis: the scale is
        /// (entendScale times that distance plus 1) times size.
        /// </summary>
        public float entendScale;

        /// <summary>
        /// 与眩光颜色相乘的颜色，用于简单调色。
        /// </summary>
        [ColorUsage(true, true, 0, 8, 0.125f, 3)]
        public Color multiplyColor;

        /// <summary>
        /// 额外叠加的颜色，用于提亮。
        /// </summary>
        [ColorUsage(true, true, 0, 8, 0.125f, 3)]
        public Color additiveColor;

        /// <summary>
        /// Created on the first draw and reused on every later frame.
        /// </summary>
        public MaterialPropertyBlock block;
    }

    #pragma warning disable 0649

    [ColorUsage(true, true, 0, 8, 0.125f, 3)]
    public Color    color = Color.white;

    [Range(1, 180)] public float viewAngle = 180;

    public LayerMask blockMask;
    public float     radius;

    public bool     isSpotLight = true;
    [Range(1, 360)] public float  spotAngle   = 60;

    [SerializeField, GetSet(nameof(minDistance))] private float _minDistance = 15;
    [SerializeField, GetSet(nameof(maxDistance))] private float _maxDistance = 30;

    [SerializeField] private Element[] _flares;
    #pragma warning restore

    float _visibility;

    /// <summary>
    /// 眩光完全可见的最远距离。
    /// </summary>
    public float minDistance
    {
        get => _minDistance;
        set
        {
            // Both setters keep 0 <= minDistance <= maxDistance: setting minDistance to 40 while
            // maxDistance is 30 lifts maxDistance to 40.
            _minDistance = Mathf.Max(0, value);
            if (_maxDistance < _minDistance)
                _maxDistance = _minDistance;
        }
    }

    /// <summary>
    /// 眩光完全不可见的最近距离。
    /// </summary>
    public float maxDistance
    {
        get => _maxDistance;
        set
        {
            _maxDistance = Mathf.Max(0, value);
            if (_minDistance > _maxDistance)
                _minDistance = _maxDistance;
        }
    }

    static Matrix4x4    _matrix;
    static Material     _material;
    static Mesh         _quadMesh;

    private static void CreateStaticObjects()
    {
        _material = new Material(ScriptableAssetSingletonWithEditor<CommonSettings>.instance.lensFlare.shader);

        _quadMesh = new Mesh();
        _quadMesh.vertices   = new[]
        {
            new Vector3(-0.5f, -0.5f, 0),
            new Vector3(-0.5f, 0.5f, 0), 
            new Vector3(0.5f, 0.5f, 0), 
            new Vector3(0.5f, -0.5f, 0),
        };
        _quadMesh.uv        = new[]
        {
            new Vector2(0, 0),
            new Vector2(0, 1), 
            new Vector2(1, 1),
            new Vector2(1, 0)
        };
        _quadMesh.triangles = new[] {0, 1, 2, 0, 2, 3};
        _quadMesh.RecalculateBounds();
    }

    private void Awake()
    {
        // The shared material and mesh are built once, by the first instance that wakes.
        if (!_material)
            CreateStaticObjects();
    }

    private void Draw(Camera camera)
    {
        if (_flares.IsNullOrEmpty() || !camera) return;

        Transform t = camera.transform;

        Vector3 O1 = t.position, O2 = transform.position, toSource = O2 - O1;
        float distance = toSource.magnitude;

        // 计算眩光可视度
        float nearPlane = camera.nearClipPlane;
        float visibility;

        // distance
        if (distance <= nearPlane || distance >= _maxDistance)
        {
            visibility = 0;
        }
        else
        {
            // Visibility is full up to minDistance and falls linearly to zero at maxDistance: with
            // 15 and 30, a distance of 22.5 gives 0.5.
            visibility = Mathf.Clamp01(1 - (distance - _minDistance) / (_maxDistance - _minDistance));
        }

        // view angle
        if (visibility > 0)
        {
            toSource /= distance;
            // The angle is measured against half the view angle, and the factor is 1 minus its
            // square: with viewAngle 180, a source 45 degrees off-axis keeps 0.75, and at 90
            // degrees or more the factor drops to 0 or below, which the later checks and the final
            // clamp treat as hidden.
            float angle = Vector3.Angle(t.forward, toSource) * 2 / viewAngle;
            visibility *= 1 - angle * angle;
        }

        // spot angle
        if (isSpotLight && visibility > 0)
        {
            // -toSource points from the source back toward the camera, so this compares the
            // camera's direction with the source's forward axis, using the same falloff.
            float angle = Vector3.Angle(transform.forward, -toSource) * 2 / spotAngle;
            visibility *= 1 - angle * angle;
        }

        // ray cast
        if (visibility > 0 && Physics.Raycast(O1 + toSource * nearPlane, toSource, distance - nearPlane - radius, blockMask, QueryTriggerInteraction.Ignore))
            visibility = 0;

        // The stored visibility moves toward the target by fadeSpeed per second: with fadeSpeed 4,
        // going from 0 to 1 takes 0.25 s.
        _visibility = Mathf.Clamp01(Mathf.MoveTowards(_visibility, visibility, Time.deltaTime * ScriptableAssetSingletonWithEditor<CommonSettings>.instance.lensFlare.fadeSpeed));

        // 绘制 Mesh
        if (_visibility > 0)
        {
            Color visibleColor = color;
            visibleColor.a *= _visibility;

            // In camera space, distance becomes the source's offset from the view axis, and the
            // rotate option turns an element to line up with that offset.
            O2 = t.InverseTransformPoint(O2);
            distance = Mathf.Sqrt(O2.x * O2.x + O2.y * O2.y);
            Quaternion lookRotation = distance < 1E-6f ? t.rotation : t.rotation * Quaternion.LookRotation(Vector3.forward, O2);

            foreach (var flare in _flares)
            {
                // position scales the x and y offset per element while the depth is kept, so 1
                // places an element on the source, 0 at the view centre and -1 mirrored across it.
                Vector3 localOffset = new Vector3(O2.x * flare.position.x, O2.y * flare.position.y, O2.z);
                _matrix.SetTRS(t.TransformPoint(localOffset), flare.rotate ? lookRotation : t.rotation, (flare.entendScale * distance + 1) * flare.size);

                if (flare.block == null)
                    flare.block = new MaterialPropertyBlock();

                // The additive alpha is scaled by visibility for this draw only and then restored,
                // so the serialized value stays unchanged.
                float additiveAlpha = flare.additiveColor.a;
                flare.additiveColor.a *= _visibility;
                flare.block.SetColor(ShaderPropertyID.color, flare.multiplyColor * visibleColor + flare.additiveColor);
                flare.additiveColor.a = additiveAlpha;

                if (flare.texture) flare.block.SetTexture(ShaderPropertyID.mainTex, flare.texture);
                
                Graphics.DrawMesh(_quadMesh, _matrix, _material, 0, camera, 0, flare.block, false);
            }
        }
    }

    private void LateUpdate()
    {
        Draw(Camera.main);
    }
}
}
