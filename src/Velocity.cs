/*
 * Splits a rigidbody's velocity into a part along a fixed up axis and a part in the plane across
 * it, so either part can be replaced while the other is kept.
 */
using UnityEngine;
namespace Z
{
    public class Velocity
    {
        protected Rigidbody _rigidbody;
        protected Vector3 _up;
        public Velocity(Rigidbody rigidbody, Vector3 up)
        {
            _rigidbody = rigidbody;
            _up = up;
        }

        public Vector3 value
        {
            get
            {
                return vertical + horzontal;
            }
            set
            {
                // Horizontal is written first, then vertical, which keeps the new horizontal: with
                // up (0,1,0) and value (3,-2,1), the result is (3,-2,1).
                horzontal = value;
                vertical = value;
            }
        }

        public virtual Vector3 horzontal
        {
            get
            {
                return Vector3.ProjectOnPlane(_rigidbody.velocity, _up);
            }

            set
            {
                _rigidbody.velocity = Vector3.ProjectOnPlane(value, _up) + vertical;
            }
        }

        public virtual Vector3 vertical
        {
            get
            {
                return Vector3.Project(_rigidbody.velocity, _up);
            }

            set
            {
                _rigidbody.velocity = Vector3.Project(value, _up) + horzontal;
            }
        }
    }
}
