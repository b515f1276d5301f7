/*
 * Swaps a character between its animated skeleton and a parallel physics skeleton. EnableRagdoll
 * activates the ragdoll bone tree and copies the current animated pose onto it. It then gives
 * every listed rigidbody the same launch velocity plus a random sideways push and spin, and sets a
 * zero-friction material that ResetMaterial removes after _resetMaterialTime seconds. While the
 * component is enabled, LateUpdate copies each ragdoll bone's local pose back onto the matching
 * visible bone, so the mesh follows the physics. The bone arrays are paired by index, so each pair
 * must match in order and length.
 */
using UnityEngine;

namespace Z
{
    public class RagdollController : MonoBehaviour
    {
        [SerializeField]
        float _minRandomSpeed;

        [SerializeField]
        float _maxRandomSpeed;

        [SerializeField]
        float _minRandomAngularSpeed;

        [SerializeField]
        float _maxRandomAngularSpeed;

        [SerializeField]
        Transform _normalBonesRoot;

        [SerializeField]
        Transform _ragdollBonesRoot;

        [SerializeField]
        Collider _mainCollider;

        [SerializeField]
        SkinnedMeshRenderer _renderer;

        [SerializeField]
        PhysicMaterial _zeroFriction;

        [SerializeField]
        Collider[] _zeroFrictionColliders;

        [SerializeField]
        float _drag = 0.1f;
        [SerializeField]
        float _angularDrag = 0.5f;

        [SerializeField]
        float _resetMaterialTime = 1;

        [SerializeField]
        Rigidbody[] _bodyRigidbodys;

        [SerializeField]
        Vector3[] _TPoseBoneRotations;

        [SerializeField]
        Vector3[] _TPoseBonePosition;

        [SerializeField]
        Transform[] _normalAnimationBones;
        [SerializeField]
        Transform[] _ragdollAnimationBones;

        [SerializeField]
        Transform[] _normalBones;
        [SerializeField]
        Transform[] _ragdollBones;

        /// <summary>
        /// Gives every body rigidbody the same linear and angular velocity, so the whole ragdoll
        /// starts moving as one piece.
        /// </summary>
        void SetBodyVelocity(Vector3 velocity, Vector3 angularVelocity)
        {
            for (int i = 0; i < _bodyRigidbodys.Length; i++)
            {
                _bodyRigidbodys[i].velocity = velocity;
                _bodyRigidbodys[i].angularVelocity = angularVelocity;
            }
        }

        /// <summary>
        /// _TPoseBonePosition and _TPoseBoneRotations must be at least as long as
        /// _ragdollAnimationBones and in the same order, since entry i of each is written to bone
        /// i.
        /// </summary>
        public void ResetToTPose()
        {
            for (int i = 0; i < _ragdollAnimationBones.Length; i++)
            {
                _ragdollAnimationBones[i].localPosition = _TPoseBonePosition[i];
                _ragdollAnimationBones[i].localEulerAngles = _TPoseBoneRotations[i];
            }
        }

        /// <summary>
        /// Finds the visible bone by reference and applies the force as an impulse to the ragdoll
        /// bone at the same index. Only the first match is used, and nothing happens if no bone
        /// matches.
        /// </summary>
        public void AddForceForRagdollBone(Transform normalBoneTransform, Vector3 force)
        {
            for (int i = 0; i < _normalBones.Length; i++)
            {
                if (_normalBones[i] == normalBoneTransform)
                {
                    Debug.Log(force);
                    _ragdollBones[i].GetComponent<Rigidbody>().AddForce(force, ForceMode.Impulse);
                    break;
                }
            }
        }

        public void EnableRagdoll(Vector3 velocity)
        {
            enabled = true;

            // The main collider is switched off so it does not collide with the ragdoll's own
            // colliders.
            _mainCollider.enabled = false;

            _ragdollBonesRoot.gameObject.SetActive(true);
            // The renderer uses these bounds for culling. A fixed 10-unit box around the first
            // ragdoll bone keeps the mesh visible while physics carries the bones away from the
            // animated pose.
            _renderer.localBounds = new Bounds(_ragdollBones[0].localPosition, new Vector3(10, 10, 10));

            for (int i = 0; i < _zeroFrictionColliders.Length; i++)
            {
                _zeroFrictionColliders[i].material = _zeroFriction;
            }

            // Starts the ragdoll from the pose the animation shows at this moment, so the body
            // does not jump when physics takes over.
            CopyTransformInfos(_normalAnimationBones, _ragdollAnimationBones);

            // The angle lies between 45 and 135 degrees, and the direction below is (sin, 0, cos),
            // so the push is mostly sideways and never straight ahead or behind. For example, π/2
            // gives (1, 0, 0), local right, and the negated angle gives local left.
            float radian = Random.Range(Mathf.PI * 0.25f, Mathf.PI * 0.75f);
            if (CydaLin.Kit.random.Test(0.5f))
            {
                radian = -radian;
            }

            Vector3 randomDirection = new Vector3(Mathf.Sin(radian), 0, Mathf.Cos(radian));
            randomDirection = transform.TransformDirection(randomDirection);
            // Spin is only about the character's up axis, with a random size in range and a random
            // sign.
            Vector3 angularRandomSpeed = transform.up * (Random.Range(_minRandomAngularSpeed, _maxRandomAngularSpeed) * (CydaLin.Kit.random.Test(0.5f) ? 1 : -1));
            // The caller's velocity is added to the random push. For an unrotated character,
            // velocity (0, 0, 2) plus a local-right push of speed 3 gives (3, 0, 2).
            SetBodyVelocity(velocity + randomDirection * Random.Range(_minRandomSpeed, _maxRandomSpeed), angularRandomSpeed);

            // ResetMaterial runs once, _resetMaterialTime seconds later; the string must match the
            // method name.
            Invoke("ResetMaterial", _resetMaterialTime);
        }

        /// <summary>
        /// Disabling the component stops LateUpdate, so the Animator again drives the visible bones
        /// unopposed.
        /// </summary>
        public void DisableRagdoll()
        {
            _ragdollBonesRoot.gameObject.SetActive(false);
            _mainCollider.enabled = true;
            enabled = false;
        }

        void Awake()
        {
            // Every instance starts in the animated state, with the ragdoll tree hidden.
            DisableRagdoll();
        }

        /// <summary>
        /// Runs after animation each frame, so the physics pose overrides what the Animator wrote
        /// to the visible bones.
        /// </summary>
        void LateUpdate()
        {
            CopyTransformInfos(_ragdollBones, _normalBones);
            _ragdollBonesRoot.localPosition = _normalBonesRoot.localPosition;
        }

        /// <summary>
        /// Copies local position and rotation index by index; `to` must be at least as long as
        /// `from`.
        /// </summary>
        void CopyTransformInfos(Transform[] from, Transform[] to)
        {
            for (int i = 0; i < from.Length; i++)
            {
                to[i].localPosition = from[i].localPosition;
                to[i].localRotation = from[i].localRotation;
            }
        }

        /// <summary>
        /// Walks both hierarchies recursively, pairing child i of root with child i of targetRoot,
        /// so the two trees must have the same shape.
        /// </summary>
        void CopyTransformInfosByRoot(Transform root, Transform targetRoot)
        {
            if (root.childCount == 0)
            {
                return;
            }

            for (int i = 0; i < root.childCount; i++)
            {
                Transform target = targetRoot.GetChild(i);
                Transform current = root.GetChild(i);
                target.localPosition = current.localPosition;
                target.localRotation = current.localRotation;

                CopyTransformInfosByRoot(current, target);
            }
        }

        /// <summary>
        /// Removes the zero-friction material set in EnableRagdoll, so the limbs no longer slide
        /// freely once the launch has settled.
        /// </summary>
        void ResetMaterial()
        {
            for (int i = 0; i < _zeroFrictionColliders.Length; i++)
            {
                _zeroFrictionColliders[i].material = null;
            }
        }

        /// <summary>
        /// Editor context-menu action (labelled "ResetLayer") that rebuilds _bodyRigidbodys from
        /// the Rigidbody on each ragdoll bone, keeping both arrays index-aligned. A bone without a
        /// Rigidbody leaves a null slot.
        /// </summary>
        [ContextMenu("ResetLayer")]
        public void SetCollider()
        {
            _bodyRigidbodys = new Rigidbody[_ragdollBones.Length];
            for (int i = 0; i < _ragdollBones.Length; i++)
            {
                _bodyRigidbodys[i] = _ragdollBones[i].GetComponent<Rigidbody>();
            }
        }
    }
}
