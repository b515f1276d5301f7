/*
 * Copies the static InputController flags into fields once per OnUpdate call, so every reader in a
 * frame sees the same snapshot. Most flags mirror that update's input directly. interacting is
 * latched instead: it turns on when interaction begins and stays on until interaction ends or
 * ResetInteract clears it.
 */
namespace Z
{
    using UnityEngine;

    public class GirlInputManager
    {
        private bool _jump;
        private bool _climb;
        private bool _throwing;
        private bool _beginThrow;
        private bool _endThrow;
        private bool _beginInteract;
        private bool _endInteract;
        private bool _crouchTrigger;
        /// <summary>
        /// Latched interaction state behind interacting, unlike _beginInteract, which mirrors the
        /// current input.
        /// </summary>
        private bool _interact;

        public bool jump
        {
            get
            {
                return this._jump;
            }
        }

        public bool climb
        {
            get
            {
                return this._climb;
            }
        }

        public bool beginThrow
        {
            get
            {
                return this._beginThrow;
            }
        }

        public bool throwing
        {
            get
            {
                return this._throwing;
            }
        }

        public bool endThrow
        {
            get
            {
                return this._endThrow;
            }
        }

        public bool beginInteract
        {
            get
            {
                return this._beginInteract;
            }
        }

        public bool interacting
        {
            get
            {
                return this._interact;
            }
        }

        public bool crouchTrigger
        {
            get
            {
                return this._crouchTrigger;
            }
        }

        /// <summary>
        /// Lets a caller drop the latch early; only the next beginInteract sets it again.
        /// </summary>
        public void ResetInteract()
        {
            this._interact = false;
        }

        public void OnUpdate(float deltaTime)
        {
            this._jump = InputController.jump;
            this._climb = InputController.climb;
            // End is checked after begin, so if both arrive in the same update the latch ends up
            // off.
            if (InputController.beginInteract) this._interact = true;
            if (InputController.endInteract) this._interact = false;
            this._beginInteract = InputController.beginInteract;
            this._beginThrow = InputController.beginThrow;
            this._throwing = InputController.throwing;
            this._endThrow = InputController.endThrow;
            this._crouchTrigger = InputController.crouchTrigger;
        }
    }
}
