/*
 * Turns per-step overlap into edge events. OnTriggerStay marks contact, and FixedUpdate raises
 * onActive when contact starts and onInactive after a step without it, then clears the mark.
 */
using System;
using UnityEngine;
using CydaLin;

namespace Z
{
    public class InductorTrigger : ScriptableComponent
    {
        public event Action onActive;
        public event Action onInactive;

        private bool _active;
        private bool _hasCollider;

        private void OnTriggerStay()
        {
            _hasCollider = true;
        }

        private void OnDisable()
        {
            // Disabling while active reports inactive, so listeners such as a Portal counting pads
            // are not left holding a stale activation.
            if (_active)
            {
                _active = false;
                if (onInactive != null)
                    onInactive();
            }
        }

        private void FixedUpdate()
        {
            if (_active)
            {
                if (!_hasCollider)
                {
                    _active = false;
                    if (onInactive != null)
                        onInactive();
                }
            }
            else if (_hasCollider)
            {
                _active = true;
                if (onActive != null)
                    onActive();
            }
            _hasCollider = false;
        }
    }
}
