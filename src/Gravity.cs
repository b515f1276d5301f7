/*
 * Applies a switchable gravity to every enabled instance in place of the physics engine's own
 * gravity. Static state holds one global up axis, the matching acceleration, and at most one
 * object whose gravity is reversed. The setters for these push the new up axis to each affected
 * instance through onUpChanged. While enabled, each instance sits in a shared list and adds its
 * acceleration to its Rigidbody every fixed step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CydaLin;

namespace Z {

    public class Gravity : ScriptableComponentWithEditor {
        public const float globalGravityValue = 10.0f;
        /// <summary>
        /// Holds only enabled instances; the globalUpAxis setter walks it to notify them.
        /// </summary>
        static LinkedList<Gravity> _list = new LinkedList<Gravity>();

        static Gravity _reversedObject = null;
        static Axis _globalUpAxis = Axis.Up;
        static Vector3 _globalGravity = new Vector3(0.0f, -globalGravityValue, 0.0f);

        Rigidbody _rigidbody;
        LinkedListNode<Gravity> _node;

        public static Gravity reversedObject {
            get { return _reversedObject; }
            set {
                // The previous object is told it follows the global axis again before the new one
                // is told it is reversed; assigning null just restores the previous one.
                if (_reversedObject != value) {
                    if (_reversedObject && _reversedObject.onUpChanged != null) {
                        _reversedObject.onUpChanged(_globalUpAxis);
                    }
                    _reversedObject = value;
                    if (_reversedObject && _reversedObject.onUpChanged != null) {
                        _reversedObject.onUpChanged(_globalUpAxis.Reverse());
                    }
                }
            }
        }

        public static Axis globalUpAxis {
            get { return _globalUpAxis; }
            set {
                if (_globalUpAxis != value) {
                    _globalUpAxis = value;
                    // Example: Up gives (0, -10, 0), and the reversed object gets (0, 10, 0)
                    // through acceleration.
                    _globalGravity = -globalGravityValue * value.ToVector();
                    for (LinkedListNode<Gravity> node = _list.First; node != null; node = node.Next) {
                        Gravity gravity = node.Value;
                        if (gravity && gravity.onUpChanged != null) {
                            gravity.onUpChanged(_reversedObject == gravity ? value.Reverse() : value);
                        }
                    }
                }
            }
        }

        public static Vector3 globalAcceleration {
            get { return _globalGravity; }
        }

        public event Action<Axis> onUpChanged;

        public Axis upAxis {
            get { return _reversedObject == this ? _globalUpAxis.Reverse() : _globalUpAxis; }
        }

        public Vector3 acceleration {
            get { return _reversedObject == this ? -_globalGravity : _globalGravity; }
        }

        void Awake() {
            // The node is made once here, before OnEnable can run, so enabling and disabling reuse
            // it without allocating, and Remove is constant time.
            _node = new LinkedListNode<Gravity>(this);
            _rigidbody = GetComponent<Rigidbody>();
            if (_rigidbody) {
                // Built-in gravity is switched off so that only the acceleration added in
                // FixedUpdate acts.
                _rigidbody.useGravity = false;
            }
        }

        void OnEnable() {
            _list.AddFirst(_node);
        }

        void OnDisable() {
            if (_reversedObject == this) {
                // Cleared directly, so no onUpChanged is raised for this object.
                _reversedObject = null;
            }
            _list.Remove(_node);
        }

        void FixedUpdate() {
            if (_rigidbody && !_rigidbody.isKinematic) {
                // Acceleration mode ignores mass, so every body falls alike.
                _rigidbody.AddForce(acceleration, ForceMode.Acceleration);
            }
        }
    }
}
