/*
 * Aims and sets up a spark particle burst. StartEffect places it, tilts the given direction by a
 * random angle, picks a random lifetime multiplier, and sets the particle force to the global
 * gravity times a scale.
 */
using UnityEngine;

namespace Z
{
public class SparkEffect : CydaLin.ScriptableComponentWithEditor
{
    #pragma warning disable 0649
    [SerializeField] private ParticleSystem _particle;
    [SerializeField] private float _maxDirectionOffset;

    [SerializeField] private float _gravityScale;
    [SerializeField] private float _minLifeTime;
    [SerializeField] private float _maxLifeTime;
    #pragma warning restore

    public void StartEffect(Vector3 position, Vector3 direction)
    {
        transform.position = position;
        // The direction turns toward a random direction by a random angle between 0 and
        // _maxDirectionOffset degrees.
        transform.forward = Vector3.RotateTowards(direction, Random.onUnitSphere, _maxDirectionOffset * Mathf.Deg2Rad * Random.Range(0, 1f), 1);

        ParticleSystem.MainModule main = _particle.main;
        main.startLifetimeMultiplier = Random.Range(_minLifeTime, _maxLifeTime);

        Vector3 gravity = Gravity.globalAcceleration * _gravityScale;
        ParticleSystem.ForceOverLifetimeModule module = _particle.forceOverLifetime;
        module.xMultiplier = gravity.x;
        module.yMultiplier = gravity.y;
        module.zMultiplier = gravity.z;
    }
}
}
