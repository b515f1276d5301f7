/*
 * Tracks a health value between zero and a maximum, and raises events when it rises, falls,
 * reaches zero or is restored from zero. Only LoseHealth, GainHealth and Resurge change it; Kill
 * and FullyResurge go through them. The component's enabled flag switches the regeneration loop on
 * only while alive with a positive recover speed. Every hit restarts the delay before regeneration
 * resumes.
 */
using System;
using UnityEngine;
using CydaLin;

namespace Z {

    [DisallowMultipleComponent]
    public class Health: ScriptableComponentWithEditor {

        float _currentHealth;
        float _recoverCountDown;

        [SerializeField] float _maxHealth = 1.0f;
        [SerializeField, Tooltip("正值表示会自动回复生命")] float _recoverSpeed = -1.0f;
        [SerializeField, Tooltip("遭受攻击后自动回复生命的延迟时间")] float _recoverDelay = 1.0f;

        public event Action<Health> onGainHealth;
        public event Action<Health> onLoseHealth;
        public event Action<Health> onDead;
        public event Action<Health> onResurge;

        public bool isDead {
            // An exact comparison holds because LoseHealth clamps to exactly zero.
            get { return _currentHealth == 0.0f; }
        }

        public float maxHealth {
            get { return _maxHealth; }
        }

        public float percentage {
            get { return _currentHealth / _maxHealth; }
        }

        public void LoseHealth(float delta) {
            if (_currentHealth > 0.0f && delta != 0.0f) {
                // The sign of delta is ignored. With a maximum of 1, LoseHealth(-0.3) leaves 0.7,
                // and LoseHealth(2) clamps to 0 and raises onDead.
                _currentHealth -= Mathf.Abs(delta);
                if (_currentHealth < 0.0f) {
                    _currentHealth = 0.0f;
                }
                if (onLoseHealth != null) {
                    onLoseHealth(this);
                }
                if (_currentHealth == 0.0f) {
                    // Stops FixedUpdate, so a dead object does not regenerate.
                    enabled = false;
                    if (onDead != null) {
                        onDead(this);
                    }
                } else {
                    _recoverCountDown = _recoverDelay;
                }
            }
        }

        public void GainHealth(float delta) {
            // Does nothing when dead or already full, so healing can never revive.
            if (_currentHealth > 0.0f && _currentHealth < _maxHealth && delta != 0.0f) {
                _currentHealth += Mathf.Abs(delta);
                if (_currentHealth > _maxHealth) {
                    _currentHealth = _maxHealth;
                }
                if (onGainHealth != null) {
                    onGainHealth(this);
                }
            }
        }

        public void Resurge(float health) {
            if (_currentHealth == 0.0f && health != 0.0f) {
                health = Mathf.Min(Mathf.Abs(health), _maxHealth);
                // Raised before the value is set, so handlers still see isDead as true.
                if (onResurge != null) {
                    onResurge(this);
                }
                _currentHealth = health;
                enabled = _recoverSpeed > 0.0f;
                _recoverCountDown = _recoverDelay;
                if (onGainHealth != null) {
                    onGainHealth(this);
                }
            }
        }

        public void Kill() {
            LoseHealth(_maxHealth);
        }

        public void FullyResurge() {
            // When dead, this revives to full. When alive, Resurge does nothing and GainHealth
            // tops up to the maximum.
            Resurge(_maxHealth);
            GainHealth(_maxHealth);
        }

        void Awake() {
            _currentHealth = _maxHealth;
            enabled = _recoverSpeed > 0f;
            _recoverCountDown = _recoverDelay;
        }

        void FixedUpdate() {
            if (_recoverCountDown > 0.0f) {
                _recoverCountDown -= Time.deltaTime;
            } else {
                // Inside FixedUpdate, Time.deltaTime reads the fixed step, so recoverSpeed is
                // health per second.
                GainHealth(_recoverSpeed * Time.deltaTime);
            }
        }
    }
}
