/*
 * Physics body that moves a thrown cuby. Before a throw it is activated and reset to its parent's
 * origin with no velocity; it is then moved or spun through the rigidbody and hidden afterwards.
 * It relays its collisions to listeners of onCollisionEnter.
 */
using UnityEngine;
using System;

namespace Z
{
    public class CubyThrowedMovePorxy : MonoBehaviour
    {
        [SerializeField]
        Rigidbody _rigidbody;

        public event Action<Collision> onCollisionEnter;

        public void PrepareToMove()
        {
            gameObject.SetActive(true);
            transform.localPosition = Vector3.zero;
            _rigidbody.velocity = Vector3.zero;
        }

        public void EndMove()
        {
            gameObject.SetActive(false);
        }

        public void SetPosition(Vector3 position)
        {
            // MovePosition and MoveRotation move the body during the physics step instead of
            // teleporting the transform.
            _rigidbody.MovePosition(position);
        }

        public void SetRotation(Quaternion rotation)
        {
            _rigidbody.MoveRotation(rotation);
        }

        public Vector3 GetPosition()
        {
            return _rigidbody.position;
        }

        public void SetVolicity(Vector3 volicity)
        {
            _rigidbody.velocity = volicity;
        }


        private void OnCollisionEnter(Collision collision)
        {
            if (onCollisionEnter != null) onCollisionEnter(collision);
        }
    }
}
