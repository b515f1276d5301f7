/*
 * Plays a pooled burst of rigid fragments. Awake gives the effect private copies of its materials.
 * StartEffect flings every fragment outward from a jittered centre, adding the given velocity and
 * a random spin, sets particle gravity and plays a sound. Update ramps the copies' emission toward
 * a target colour until the renderer duration ends, then hides the renderers and restores the
 * emission, while the light fades from its starting intensity. OnDisable puts the fragments back
 * at their stored local poses, so the next StartEffect begins from the intact shape.
 */
using UnityEngine;

namespace Z
{
public class ExplosionEffect : CydaLin.ScriptableComponentWithEditor
{
#pragma warning disable 0649
    [Header("Physics")]
    [SerializeField] private float _radius;
    [SerializeField] private float _minSpeed;
    [SerializeField] private float _maxSpeed;
    [SerializeField] private float _maxAngularSpeed;
    [SerializeField] private Rigidbody[] _rigidbodies;
    [SerializeField] private Vector3[] _localPositions;
    [SerializeField] private Quaternion[] _localRotations;

    [Header("Light")]
    [SerializeField] private Light _light;
    [SerializeField] private float _lightDuration;
    [SerializeField] private float _lightFrom;

    [Header("Particles")]
    [SerializeField] private float _particlesGravityScale;
    [SerializeField] private ParticleSystem[] _particlesWithGravity;

    [Header("Renderers")]
    [SerializeField] private float _rendererDuration;

    [ColorUsage(false, true, 0, 8, 0.125f, 3), SerializeField]
    private Color _emissionTo;
    [SerializeField] private Renderer[] _renderers;
    [SerializeField] private Material[] _materials;

    [Header("Sound")]
    [SerializeField] FmodAudioSource _sound;
#pragma warning restore

    Material[]  _cloneMaterials;
    Color[]     _emissions;
    bool        _visible;

    float _time;
    Vector3 _gravity;

    private void Awake()
    {
        // Cloning keeps emission changes from reaching the shared material assets.
        _cloneMaterials = new Material[_materials.Length];
        _emissions = new Color[_materials.Length];
        for (int i = 0; i < _cloneMaterials.Length; ++i)
        {
            _cloneMaterials[i] = Instantiate(_materials[i]);
            _cloneMaterials[i].EnableKeyword("_EMISSION");

            _emissions[i] = _materials[i].GetColor(CydaLin.ShaderPropertyID.emissionColor);
        }

        foreach (Renderer renderer in _renderers)
        {
            Material[] materials = renderer.sharedMaterials;
            for (int i = 0; i < materials.Length; ++i)
                materials[i] = _cloneMaterials[System.Array.IndexOf(_materials, materials[i])];
            renderer.sharedMaterials = materials;
        }
    }

    public void StartEffect(Vector3 position, Quaternion rotation, Vector3 gravity, Vector3 velocity)
    {
        _visible = true;
        _time = 0;
        _gravity = gravity;
        transform.position = position;
        transform.rotation = rotation;

        // physics
        foreach (Rigidbody b in _rigidbodies)
        {
            // The direction runs from a random point within _radius of the centre to the
            // fragment's centre of mass; it normalizes to zero when the two coincide, hence the
            // random fallback below.
            Vector3 direction = (b.worldCenterOfMass - (position + Random.insideUnitSphere * _radius)).normalized;

            if (direction.sqrMagnitude < 1E-6f)
                direction = Random.onUnitSphere;

            b.velocity = velocity + Random.Range(_minSpeed, _maxSpeed) * direction;
            b.angularVelocity = Random.insideUnitSphere * _maxAngularSpeed;
        }

        gravity *= _particlesGravityScale;

        // particles
        foreach (ParticleSystem particle in _particlesWithGravity)
        {
            ParticleSystem.ForceOverLifetimeModule module = particle.forceOverLifetime;
            module.xMultiplier = gravity.x;
            module.yMultiplier = gravity.y;
            module.zMultiplier = gravity.z;
        }

        // sound
        _sound.Play();
    }

    private void OnDisable()
    {
        foreach (Renderer r in _renderers)
            r.enabled = true;

        // _localPositions and _localRotations are matched to _rigidbodies by index and need at
        // least as many entries.
        for (int i = 0; i < _rigidbodies.Length; ++i)
        {
            _rigidbodies[i].transform.localPosition = _localPositions[i];
            _rigidbodies[i].transform.localRotation = _localRotations[i];
        }
    }

    private void Update()
    {
        _time += Time.deltaTime;

        // renderers
        if (_visible)
        {
            if (_time > _rendererDuration)
            {
                _visible = false;
                foreach (Renderer r in _renderers)
                    r.enabled = false;
                for (int i = 0; i < _cloneMaterials.Length; ++i)
                    _cloneMaterials[i].SetColor(CydaLin.ShaderPropertyID.emissionColor, _emissions[i]);
            }
            else
            {
                for (int i = 0; i < _cloneMaterials.Length; ++i)
                    _cloneMaterials[i].SetColor(CydaLin.ShaderPropertyID.emissionColor, Color.Lerp(_emissions[i], _emissionTo, CydaLin.Tween.Interpolator.Accelerate(_time / _rendererDuration)));
            }
        }

        // light
        _light.intensity = (1 - CydaLin.Tween.Interpolator.Accelerate(Mathf.Clamp01(_time / _lightDuration))) * _lightFrom;
    }

    private void FixedUpdate()
    {
        // Gravity is applied by hand on every physics step, as an acceleration that ignores mass.
        foreach (Rigidbody b in _rigidbodies)
            b.AddForce(_gravity, ForceMode.Acceleration);
    }
}
}
