/*
 * Keeps a stamina pool that Consume spends from. The pool refills at a fixed rate only after a
 * delay has passed since the last spend and while the body is nearly still. It exposes the current
 * value and its fraction of the maximum, and Recover refills it at once and cancels any pending
 * delay.
 */
namespace Z.Player
{
    using UnityEngine;

    public class GirlEnergy : MonoBehaviour
    {
        [SerializeField]
        private Rigidbody _rigidbody;

        private float _currentEneray;
        private float _remainingRecoverDelay;

        [SerializeField]
        private float _maxEneray = 100;
        [SerializeField]
        private float _requiredMaxMoveSpeed = 1.5f;
        [SerializeField]
        private float _recoverDelay = 5f;
        [SerializeField]
        private float _recoverSpeed = 40f;
        
        public float currentEneray
        {
            get
            {
                return this._currentEneray;
            }
        }

        public float percent
        {
            get
            {
                return this.currentEneray / this._maxEneray;
            }
        }

        private void Awake()
        {
            this._currentEneray = this._maxEneray;
        }

        /// <summary>
        /// Negative amounts become 0. A spend succeeds only when strictly more energy remains than
        /// is asked for, so this never drains the pool to exactly 0. Each success restarts the
        /// recovery delay, 5 s by default.
        /// </summary>
        public bool Consume(float amount)
        {
            amount = Mathf.Clamp(amount, 0, amount);
            if (this._currentEneray > amount)
            {
                this._currentEneray -= amount;
                this._remainingRecoverDelay = this._recoverDelay;

                return true;
            }
            return false;
        }

        public void Recover()
        {
            this._currentEneray = this._maxEneray;
            this._remainingRecoverDelay = 0;
        }

        private void Increase()
        {
            this._currentEneray += this._recoverSpeed * Time.deltaTime;
            // Caps the value at _maxEneray. At 40 per second an empty pool of 100 refills in 2.5
            // s.
            this._currentEneray = Mathf.Clamp(this._currentEneray, this._currentEneray, this._maxEneray);
        }

        private void FixedUpdate()
        {
            if (this._remainingRecoverDelay > 0)
            {
                this._remainingRecoverDelay -= Time.deltaTime;
            }
            else if (this._rigidbody)
            {
                // Squared speeds are compared, so a limit of 1.5 means a squared speed below 2.25.
                if (this._rigidbody.velocity.sqrMagnitude < Mathf.Pow(this._requiredMaxMoveSpeed, 2f))
                {
                    this.Increase();
                }
            }
        }
    }
}
