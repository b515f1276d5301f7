/*
 * Drives a falling remnant object. StartEffect places it, gives it velocity and gravity, and
 * restores its collider and renderer for reuse; Update then ramps its emission toward a target
 * colour and fades its light, shadow and lens-flare alpha over time. Once the renderer duration
 * passes, the mesh is hidden, emission is restored and the collider is shrunk, while gravity
 * switches to the scaled value. If its Health dies before that point, OnDead hides everything,
 * hands position, rotation, gravity and velocity to a pooled ExplosionEffect, and makes a sound.
 */
using UnityEngine;
using CydaLin;

namespace Z
{
/// <summary>
/// 铁箱子消亡特效物体。
/// </summary>
public class DestroyEffect : ScriptableComponentWithEditor
{
    #pragma warning disable 0649
    [SerializeField] private float _rendererDuration;

    [ColorUsage(false, true, 0, 8, 0.125f, 3), SerializeField]
    private Color _emissionTo;

    [Space, SerializeField] private float _lightDuration;
    [SerializeField] private float _lightTo;
    [SerializeField] private float _lensFlareTo;

    [Space, SerializeField] private float _particleGravityScale;
    #pragma warning restore

    Rigidbody       _rigidbody;
    BoxCollider     _collider;
    MeshRenderer    _renderer;
    FilmLensFlare   _lensFlare;
    Light           _light;
    ParticleSystem  _particle;
    Health          _health;
    Material[]      _cloneMaterials;
    Color[]         _emissions;
    Vector3         _size;
    float           _time;
    Vector3         _gravity;

    private void Awake()
    {
        _rigidbody      = GetComponent<Rigidbody>();
        _collider       = GetComponent<BoxCollider>();
        _renderer       = GetComponent<MeshRenderer>();
        _lensFlare      = GetComponent<FilmLensFlare>();
        _light          = GetComponent<Light>();
        _particle       = GetComponent<ParticleSystem>();
        _health         = GetComponent<Health>();

        // Reading materials gives this renderer its own copies, so the emission edits below don't
        // touch other objects sharing the asset; each copy's starting emission is kept so it can
        // be restored later.
        _cloneMaterials = _renderer.materials;
        _emissions      = new Color[_cloneMaterials.Length];

        for (int i = 0; i < _cloneMaterials.Length; ++i)
        {
            Material material = _cloneMaterials[i];

            material.EnableKeyword("_EMISSION");
            _emissions[i] = material.GetColor(ShaderPropertyID.emissionColor);
        }

        // The original collider size is saved because Update shrinks it and StartEffect restores
        // it when the object is reused.
        _size = _collider.size;

        _health.onDead += OnDead;
    }

    public void StartEffect(Vector3 position, Quaternion rotation, Vector3 gravity, Vector3 velocity)
    {
        // Resetting _time restarts every timed phase in Update and FixedUpdate.
        _time = 0;
        _gravity = gravity;

        transform.position = position;
        transform.rotation = rotation;

        _rigidbody.velocity = velocity;
        _rigidbody.isKinematic = false;
        _renderer.enabled = true;
        _collider.size = _size;
        _collider.enabled = true;
        _lensFlare.enabled = true;

        _health.FullyResurge();

        // Particles get gravity times the scale at once, while the body gets plain gravity until
        // the renderer phase ends (see FixedUpdate).
        gravity *= _particleGravityScale;

        ParticleSystem.ForceOverLifetimeModule module = _particle.forceOverLifetime;
        module.xMultiplier = gravity.x;
        module.yMultiplier = gravity.y;
        module.zMultiplier = gravity.z;
    }

    private void Update()
    {
        _time += Time.deltaTime;

        // renderer
        if (_renderer.enabled)
        {
            if (_time > _rendererDuration)
            {
                _renderer.enabled = false;

                for (int i = 0; i < _cloneMaterials.Length; ++i)
                    _cloneMaterials[i].SetColor(ShaderPropertyID.emissionColor, _emissions[i]);
                // The collider stays enabled but shrinks to 0.01 on each axis.
                _collider.size = 0.01f * Vector3.one;
            }
            else
            {
                for (int i = 0; i < _cloneMaterials.Length; ++i)
                    _cloneMaterials[i].SetColor(ShaderPropertyID.emissionColor, Color.Lerp(_emissions[i], _emissionTo, CydaLin.Tween.Interpolator.Accelerate(_time / _rendererDuration)));
            }
        }

        // light
        float lightFactor = CydaLin.Tween.Interpolator.Sine(Mathf.Clamp01(_time / _lightDuration));

        _light.intensity = lightFactor * _lightTo;
        // Shadows stay at full strength until the renderer phase ends, then fade over a quarter of
        // the light duration: with _lightDuration 2, strength falls from 1 to 0 in 0.5 s.
        _light.shadowStrength = _time > _rendererDuration ? 1 - Mathf.Clamp01((_time - _rendererDuration) * 4 / _lightDuration) : 1;

        // lens flare
        Color color = _lensFlare.color;
        color.a = lightFactor * _lensFlareTo;
        _lensFlare.color = color;
    }

    private void FixedUpdate()
    {
        _rigidbody.AddForce(_time > _rendererDuration ? _gravity * _particleGravityScale : _gravity, ForceMode.Acceleration);
    }

    private void OnDead(Health h)
    {
        // A death after the renderer phase is ignored, because the mesh is already hidden.
        if (_time > _rendererDuration) return;

        _renderer.enabled = false;
        _rigidbody.isKinematic = true;
        _collider.enabled = false;
        _lensFlare.enabled = false;
        _particle.Stop(false, ParticleSystemStopBehavior.StopEmitting);

        var explodeObj = Pools.cubyExplosion.TakeOut().GetComponent<ExplosionEffect>();
        
        explodeObj.StartEffect(transform.position, transform.rotation, _gravity, _rigidbody.velocity);

        CydaLin.Audition.SoundSource.MakeASound(transform.position, CydaLin.Audition.SoundTypes.Explosion,
            ScriptableAssetSingletonWithEditor<CommonSettings>.instance.audition.cubyOrSentryExplosionVolume, 0, 1);
    }
}
}
