/*
 * Plays the impact event for a rigid body while it collides, shaped by how hard it hits and on how
 * many distinct points. OnInit adds one FmodAudioSource to the body transform, and both physics
 * callbacks feed HandleCollision. HandleCollision adds spin to linear speed, keeps only the part
 * along the contact normal, and counts contacts after merging ones that lie close together. A
 * sound fires only when that count differs from the count on the previous call, so a body resting
 * in the same pose stays silent.
 */
using UnityEngine;

namespace Z
{
    public class CubyFmodSoundCmpt : FmodSoundCmptBase
    {
        [SerializeField]
        private Transform _bodyTrans;
        [SerializeField]
        private Rigidbody _cubyRigidbody;

        private FmodAudioSource _cubySourceAS;

        /// <summary>
        /// Contact count from the latest call that passed the speed check; it is compared with
        /// _lastPointCount to detect a change in contact shape.
        /// </summary>
        private int _pointCount = 0;
        private float _relativeSpeed;
        private int _lastPointCount = 0;

        protected override void OnInit()
        {
            _cubySourceAS = _bodyTrans.gameObject.AddComponent<FmodAudioSource>();
            _cubySourceAS.Init(CydaLin.ScriptableAssetSingletonWithEditor<SoundEffectSettings>.instance.cuby.impact, false);
        }

        protected override void OnUpdate() { }

        private void OnCollisionEnter(Collision c)
        {
            // Zeroing here makes the first contact frame always count as a change, so a new
            // collision can sound even if its count equals the end of the last one.
            _lastPointCount = 0;
            HandleCollision(c);
        }

        private void OnCollisionStay(Collision c)
        {
            HandleCollision(c);
        }

        /// <summary>
        /// Compacts the array in place so its first entries are points no two of which are within
        /// 0.25 units (0.0625 is 0.25 squared), and returns how many were kept; for example, points
        /// at x = 0, 0.1 and 1 keep 0 and 1 and return 2.
        /// </summary>
        private int ValidateContacts(ContactPoint[] cs)
        {
            if (cs.Length == 0) return 0;

            var count = 1;
            for (var i = 1; i < cs.Length; ++i)
            {
                var p = cs[i].point;
                int j;
                for (j = 0; j < count; ++j)
                {
                    if ((cs[j].point - p).sqrMagnitude < 0.0625f) break;
                }
                if (j == count)
                {
                    cs[count++] = cs[i];
                }
            }

            return count;

        }
        private void HandleCollision(Collision c)
        {
            if (c.gameObject.layer == CydaLin.Layers.BiontSmoothCollider)
            {
                return;
            }
            // Angular speed times rotationRadius turns spin into a surface speed. For example, a
            // relative velocity of 2, an angular speed of 3 and a radius of 0.5 give 2 + 1.5 =
            // 3.5.
            _relativeSpeed = c.relativeVelocity.magnitude + _cubyRigidbody.angularVelocity.magnitude * CydaLin.ScriptableAssetSingletonWithEditor<SoundEffectSettings>.instance.cuby.rotationRadius;
            if (_relativeSpeed > CydaLin.ScriptableAssetSingletonWithEditor<SoundEffectSettings>.instance.cuby.impactMinRelativeSpeed)
            {
                var contactPoints = c.contacts;
                _pointCount = ValidateContacts(contactPoints);
                switch (_pointCount)
                {
                    case 0: break;
                    default:
                        {
                            // Scales by the absolute cosine between the first contact normal and
                            // the impact direction, so a glancing hit at 60 degrees keeps half its
                            // speed and may then fall below the minimum checked next.
                            _relativeSpeed *= Mathf.Abs(Vector3.Dot(contactPoints[0].normal, c.relativeVelocity.normalized));
                            if (_pointCount != _lastPointCount && _relativeSpeed >= CydaLin.ScriptableAssetSingletonWithEditor<SoundEffectSettings>.instance.cuby.impactMinRelativeSpeed)
                            {
                                using (_cubySourceAS.PreparePlay())
                                {
                                    // Four or more merged contacts are reported as 3.
                                    _cubySourceAS.SetParameter("CollisionState", Mathf.Clamp(_pointCount, 1, 3));
                                    // Speed is normalised by maxSpeed and clamped, so a speed of 6
                                    // with a maxSpeed of 4 still sends 1.
                                    _cubySourceAS.SetParameter("Speed", Mathf.Clamp01((_relativeSpeed) / CydaLin.ScriptableAssetSingletonWithEditor<SoundEffectSettings>.instance.cuby.maxSpeed));
                                }
                            }
                            break;
                        }
                }
            }
            // When the speed check failed, _pointCount still holds its value from an earlier call,
            // and that stale count is what gets stored here.
            _lastPointCount = _pointCount;

        }
    }
}
