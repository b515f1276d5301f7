/*
 * Box trigger that passes the enter, stay and exit of an object carrying a SidewayTriggerListener
 * on to that listener, along with itself and its box collider.
 */
using UnityEngine;

namespace Z
{
    public class SidewayTrigger : MonoBehaviour
    {
        [SerializeField]
        private BoxCollider _boxCollider;

        [SerializeField]
        private SidewayWallOrientation _orientation = SidewayWallOrientation.Both;



        /// <summary> Both, Left or Right</summary>
        public SidewayWallOrientation orientation { get { return _orientation; } set { _orientation = value; } }


               

        /// <summary>
        /// Only one listener is held; a second one entering replaces it.
        /// </summary>
        private SidewayTriggerListener _listener;


        private void OnTriggerEnter(Collider other)
        {
            SidewayTriggerListener listener = other.GetComponent<SidewayTriggerListener>();
            if (listener != null)
            {
                _listener = listener;
                _listener.OnSidewayTriggerEnter(this, _boxCollider);
            }
        }

        /// <summary>
        /// Forwards a stay for every overlapping collider while a listener is held, not only for
        /// the listener's own collider.
        /// </summary>
        private void OnTriggerStay(Collider other)
        {
            if (_listener)
            {
                _listener.OnSidewayTriggerStay(this, _boxCollider);
            }
        }

        private void OnTriggerExit(Collider other)
        {
            SidewayTriggerListener listener = other.GetComponent<SidewayTriggerListener>();
            // Only the held listener's exit is forwarded, and it clears the held listener.
            if (listener && listener == _listener)
            {
                _listener.OnSidewayTriggerExit(this, _boxCollider);
                _listener = null;
            }
        }
    }
}
