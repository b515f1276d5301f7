/*
 * Polls the legacy Unity Input system once per Update and keeps the results for other components
 * to read through properties. Horizontal and vertical come from the smoothed axes, in the range -1
 * to 1. Walk, sprint and climb stay true while Control, Shift or C is held down. Jump and interact
 * are true only in the frame Space or X is pressed.
 */
namespace X.Player
{
    using UnityEngine;
    using CydaLin;

    public class InputManager : ScriptableComponentWithEditor
    {
        private float _horizontal;
        private float _vertical;
        private bool _walk;
        private bool _sprint;
        private bool _climb;
        private bool _jump;
        private bool _interact;

        public float horizontal
        {
            get
            {
                return this._horizontal;
            }
        }

        public float vertical
        {
            get
            {
                return this._vertical;
            }
        }

        public bool walk
        {
            get
            {
                return this._walk;
            }
        }

        public bool sprint
        {
            get
            {
                return this._sprint;
            }
        }

        public bool climb
        {
            get
            {
                return this._climb;
            }
        }

        public bool jump
        {
            get
            {
                return this._jump;
            }
        }

        public bool interact
        {
            get
            {
                return this._interact;
            }
        }
        
        private void Update()
        {
            this._horizontal = Input.GetAxis("Horizontal");
            this._vertical = Input.GetAxis("Vertical");
            this._walk = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
            this._sprint = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
            this._climb = Input.GetKey(KeyCode.C);
            // Readers that update before this component see these values one frame late.
            this._jump = Input.GetKeyDown(KeyCode.Space);
            this._interact = Input.GetKeyDown(KeyCode.X);
        }
    }
}
