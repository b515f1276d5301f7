/*
 * Casts a ray along the object's forward axis every fixed step. It stretches the beam mesh and
 * moves the end effect to the hit distance, or to the maximum range on a miss, and drains health
 * from any hit collider that carries a BodyNode.
 */
using UnityEngine;
using CydaLin;

namespace Z {

    public class Laser: ScriptableComponent  {
        [SerializeField] MeshRenderer _renderer;
        [SerializeField] Transform _effect;

        /// <summary>
        /// One buffer is shared by every laser; each cast overwrites it before it is read.
        /// </summary>
        static RaycastHit _hit;

        float length {
            set {
                _renderer.transform.localScale = new Vector3(1.0f, 1.0f, value);
                _effect.localPosition = new Vector3(0.0f, 0.0f, value - 0.02f);
            }
        }

        void UpdateLength(bool hurt) {
            if (Physics.Raycast(
                transform.position,
                transform.forward,
                out _hit,
                CommonSettings.instance.laser.maxDistance,
                CommonSettings.instance.laser.attackMask,
                QueryTriggerInteraction.Ignore
            )) {
                length = _hit.distance;
                if (hurt) {
                    BodyNode node = _hit.collider.GetComponent<BodyNode>();
                    if (node) {
                        // Damage per step is deltaTime times hurtSpeed, so hurtSpeed is the health
                        // lost per second.
                        node.health.LoseHealth(Time.deltaTime * CommonSettings.instance.laser.hurtSpeed);
                    }
                }
            } else {
                length = CommonSettings.instance.laser.maxDistance;
            }
        }

        void OnEnable() {
            _renderer.enabled = true;
            _effect.gameObject.SetActive(true);
            // Sizes the beam at once without dealing damage.
            UpdateLength(false);
        }

        void OnDisable() {
            _renderer.enabled = false;
            _effect.gameObject.SetActive(false);
        }

        void FixedUpdate() {
            UpdateLength(true);
        }
    }
}
