/*
 * Places the character's hands on walls beside it during the base-layer IK pass while the Move or
 * CrouchIdle state plays. Each frame it casts a short ray to the right and to the left from a
 * point offset from the character. On a usable hit it computes a hand target position and rotation
 * against the wall in the character's local space. It then eases each hand's weight up or down
 * through _curve and scales it by forward speed, crouch style and outgoing transitions. Finally
 * DoHandIk applies the hand goal, elbow hint, clavicle and finger poses.
 */
namespace Z
{
    using UnityEngine;

    public class HandOnWallIK : MonoBehaviour
    {
        [SerializeField]
        private AnimationCurve _curve;
        /// <summary>
        /// Left arm poses in Euler degrees; the right arm reuses them with x and y negated, so only
        /// one set is tuned.
        /// </summary>
        [SerializeField]
        private Vector3 _defaultLeftUpArmLRotation;
        [SerializeField]
        private Vector3 _defaultLeftClavicleRotation;

        /// <summary>
        /// Ray start in character-local space when standing. The crouch offset is used at MoveStyle
        /// 0, this one at 1, and values between are blended.
        /// </summary>
        [SerializeField]
        private Vector3 _standRayOriginOffset = new Vector3(0, 1.16f, 0.14f);
        [SerializeField]
        private Vector3 _crouchRayOriginOffset = new Vector3(0, 0.75f, 0.14f);
        [SerializeField]
        private float _rayDistance = 0.6f;
        [SerializeField]
        private float _handRadius = 0.06f;
        /// <summary>
        /// Seconds for weightNormalize to go from 0 to 1 and from 1 to 0. If either is 0 or below,
        /// the IK is turned off.
        /// </summary>
        [SerializeField]
        private float _raiseCostTime = 2f;
        [SerializeField]
        private float _putDownCostTime = 3f;

        /// <summary>
        /// Elbow hint position in character-local space for the left hand, mirrored in x for the
        /// right.
        /// </summary>
        [SerializeField]
        private Vector3 _hintOffset;

        [Header("Near For Left Hand")]
        [SerializeField]
        private float _nearDistance;
        /// <summary>
        /// Hand direction and up direction in a wall basis: x along the wall normal, y along the
        /// character's up, z along the wall.
        /// </summary>
        [SerializeField]
        private Vector3 _ikNHandDirection;
        [SerializeField]
        private Vector3 _ikNHandUpDirection;
        /// <summary>
        /// Up to three local Euler rotations per finger, proximal bone first.
        /// </summary>
        [SerializeField]
        private Vector3[] _ikNearFirstFingerRotations;
        [SerializeField]
        private Vector3[] _ikNearSecondFingerRotations;
        [SerializeField]
        private Vector3[] _ikNearThirdFingerRotations;
        [SerializeField]
        private Vector3[] _ikNearFourthFingerRotations;
        [SerializeField]
        private Vector3[] _ikNearFifthFingerRotations;

        [Header("Far For Right Hand")]
        [SerializeField]
        private Vector3 _ikFHandDirection;
        [SerializeField]
        private Vector3 _ikFHandUpDirection;

        /// <summary>
        /// Forward animator value above which no new wall hit is taken.
        /// </summary>
        [SerializeField]
        private float _doIKMaxSpeed = 2.5f;
        /// <summary>
        /// Largest angle still accepted between the wall normal and the character's forward. A side
        /// wall at 90 degrees passes; a wall facing the character from ahead at 120 degrees does
        /// not.
        /// </summary>
        [SerializeField]
        private float _doIKMaxAngle = 115f;

        private Vector3 _hitNormal;

        private bool _isDoIK = true;

        /// <summary>
        /// Bones per finger in HumanBodyBones, which lists each finger's proximal, intermediate and
        /// distal bones in a row.
        /// </summary>
        private const int _oneFingerBoneCount = 3;
        private Transform _transform;
        private GirlCharacter _character;
        private bool _isEnd;
        private Animator _animator;

        /// <summary>
        /// Full-path hashes, compared with fullPathHash, of the only two states in which the IK
        /// runs.
        /// </summary>
        private readonly int _hMoveState = Animator.StringToHash("Base Layer.Locomotion.Move");
        private readonly int _hCrouchState = Animator.StringToHash("Base Layer.Locomotion.Idle.CrouchIdle");

        /// <summary>
        /// Whether to do IK when move.
        /// </summary>
        public bool isDoIK
        {
            set
            {
                this._isDoIK = value;
            }
        }

        #region Source Code
        /// <summary>
        /// HandIKInfo is a struct, so these fields are passed by ref wherever a method must change
        /// them.
        /// </summary>
        private HandIKInfo _leftHand = new HandIKInfo();
        private HandIKInfo _rightHand = new HandIKInfo();

        void Awake()
        {
            this._leftHand.hand = AvatarIKGoal.LeftHand;
            this._leftHand.firstFingerBones = HumanBodyBones.LeftThumbProximal;
            this._leftHand.upArmBones = HumanBodyBones.LeftUpperArm;
            this._leftHand.clavicleBones = HumanBodyBones.LeftShoulder;

            this._leftHand.clavicleLocalRotation = Quaternion.identity;
            this._leftHand.upArmLocalRotation = Quaternion.identity;
            this._leftHand.targetLocalRotation = Quaternion.identity;

            this._leftHand.weight = 0;
            this._leftHand.weightNormalize = 0;

            this._rightHand.hand = AvatarIKGoal.RightHand;
            this._rightHand.firstFingerBones = HumanBodyBones.RightThumbProximal;
            this._rightHand.upArmBones = HumanBodyBones.RightUpperArm;
            this._rightHand.clavicleBones = HumanBodyBones.RightShoulder;

            this._rightHand.clavicleLocalRotation = Quaternion.identity;
            this._rightHand.upArmLocalRotation = Quaternion.identity;
            this._rightHand.targetLocalRotation = Quaternion.identity;

            this._rightHand.weight = 0;
            this._rightHand.weightNormalize = 0;

            this._animator = this.GetComponent<Animator>();
            this._isEnd = false;
            this._transform = this.transform;
            this._character = this.GetComponent<GirlCharacter>();
            this._leftHand.handTransform = this._animator.GetBoneTransform(HumanBodyBones.LeftHand);
            this._rightHand.handTransform = this._animator.GetBoneTransform(HumanBodyBones.RightHand);
        }

        void OnAnimatorIK(int layer)
        {
            if (layer == 0)
            {
                var stateInfo = this._animator.GetCurrentAnimatorStateInfo(layer);

                if (stateInfo.fullPathHash == this._hMoveState || stateInfo.fullPathHash == this._hCrouchState)
                {
                    this.OnStateIK(this._animator, stateInfo, layer);
                }
                else
                {
                    // Progress resets once the IK states are left, so the hand rises from 0 when
                    // they come back.
                    this._leftHand.weightNormalize = 0;
                    this._rightHand.weightNormalize = 0;
                }
            }
        }

        private void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            this._isEnd = false;
            this._transform = animator.transform;
            if (!this._character)
            {
                this._character = animator.GetComponent<GirlCharacter>();
            }

            this._leftHand.handTransform = animator.GetBoneTransform(HumanBodyBones.LeftHand);
            this._rightHand.handTransform = animator.GetBoneTransform(HumanBodyBones.RightHand);
        }

        private void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (!this._isEnd)
            {
                RaycastHit hitInfo = new RaycastHit();
                float weight = 0;

                float forward = animator.GetFloat("Forward");
                // MoveStyle 0 gives the crouch ray origin and 1 the standing one; for example, 0.5
                // starts the ray halfway between them, at a height of 0.955.
                Vector3 rayOriginOffset = Vector3.Lerp(this._crouchRayOriginOffset, this._standRayOriginOffset, animator.GetFloat("MoveStyle"));
                // The ray goes to the character's right, limited to _rayDistance, against the
                // character's ground layers. If any condition fails, the target weight stays 0 and
                // the hand eases down.
                if (this._isDoIK &&
                    !this._character.isHolding &&
                    forward <= this._doIKMaxSpeed &&
                    Physics.Raycast(this._transform.TransformPoint(rayOriginOffset), this._transform.right, out hitInfo, this._rayDistance, this._character.groundLayers))
                {
                    if (Vector3.Angle(hitInfo.normal, this._transform.forward) < this._doIKMaxAngle)
                    {
                        weight = 1;

                        // The right arm reuses the left-side defaults, with x and y angles
                        // negated.
                        this._rightHand.upArmLocalRotation = Quaternion.Euler(Vector3.Scale(this._defaultLeftUpArmLRotation, new Vector3(-1, -1, 1)));
                        this._rightHand.clavicleLocalRotation = Quaternion.Euler(Vector3.Scale(this._defaultLeftClavicleRotation, new Vector3(-1, -1, 1)));
                        this._rightHand.hintLocalPosition = Vector3.Scale(this._hintOffset, new Vector3(-1, 1, 1));
                        this.SetHandIKPositionAndRotation(ref this._rightHand, hitInfo, this._transform.right);
                    }
                    // The smoothed wall normal snaps when the new one differs by more than 100
                    // degrees; otherwise it turns toward it at a rate of 5 per second. It is
                    // updated after the target is set, so the target uses the previous frame's
                    // normal.
                    if (Vector3.Angle(this._rightHand.hitNormal, hitInfo.normal) > 100f)
                    {
                        this._rightHand.hitNormal = hitInfo.normal;
                    }
                    else
                    {
                        this._rightHand.hitNormal = Vector3.Slerp(this._rightHand.hitNormal, hitInfo.normal, 5f * Time.deltaTime);
                    }
                }

                this.SetHandIKWeight(ref this._rightHand, weight);

                weight = 0;
                if (this._isDoIK &&
                    !this._character.isHolding &&
                    forward <= this._doIKMaxSpeed &&
                    Physics.Raycast(this._transform.TransformPoint(rayOriginOffset), -this._transform.right, out hitInfo, this._rayDistance, this._character.groundLayers)
                    )
                {
                    if (Vector3.Angle(hitInfo.normal, this._transform.forward) < this._doIKMaxAngle)
                    {
                        weight = 1;

                        this._leftHand.upArmLocalRotation = Quaternion.Euler(this._defaultLeftUpArmLRotation);
                        this._leftHand.clavicleLocalRotation = Quaternion.Euler(this._defaultLeftClavicleRotation);
                        this.SetHandIKPositionAndRotation(ref this._leftHand, hitInfo, -this._transform.right);
                        this._leftHand.hintLocalPosition = this._hintOffset;
                    }
                    if (Vector3.Angle(this._leftHand.hitNormal, hitInfo.normal) > 100f)
                    {
                        this._leftHand.hitNormal = hitInfo.normal;
                    }
                    else
                    {
                        this._leftHand.hitNormal = Vector3.Slerp(this._leftHand.hitNormal, hitInfo.normal, 5f * Time.deltaTime);
                    }
                }

                this.SetHandIKWeight(ref this._leftHand, weight);

                // When leaving for a state that is neither Move nor CrouchIdle, the weight fades
                // with transition progress; for example, 0.8 at halfway becomes 0.4.
                if (animator.IsInTransition(layerIndex))
                {
                    var nextStateInfo = animator.GetNextAnimatorStateInfo(layerIndex);
                    var transitionInfo = animator.GetAnimatorTransitionInfo(layerIndex);
                    if (nextStateInfo.fullPathHash != this._hCrouchState &&
                        nextStateInfo.fullPathHash != this._hMoveState)
                    {
                        this._leftHand.weight = Mathf.Clamp01(this._leftHand.weight * (1 - transitionInfo.normalizedTime));
                        this._rightHand.weight = Mathf.Clamp01(this._rightHand.weight * (1 - transitionInfo.normalizedTime));
                    }
                }

                if (stateInfo.fullPathHash == this._hMoveState && this._character.pose == MovePose.Normal)
                {
                    // In Move with the Normal pose, weight follows forward speed: Forward 0.5
                    // halves it, and standing still removes it.
                    this._leftHand.weight *= Mathf.Clamp01(forward);
                    this._rightHand.weight *= Mathf.Clamp01(forward);
                }

                if (stateInfo.fullPathHash == this._hCrouchState)
                {
                    float moveStyle = animator.GetFloat("MoveStyle");
                    // MoveStyle 0 keeps full weight and 0.25 halves it. At 0.5 or more the weight
                    // becomes 0 or less, which DoHandIk treats as off.
                    this._leftHand.weight *= 1 - Mathf.Clamp01(moveStyle) * 2f;
                    this._rightHand.weight *= 1 - Mathf.Clamp01(moveStyle) * 2f;
                }

                this.DoHandIk(this._leftHand, animator);
                this.DoHandIk(this._rightHand, animator);
            }
        }

        private void SetHandIKPositionAndRotation(ref HandIKInfo ikInfo, RaycastHit hitInfo, Vector3 rayDirection)
        {
            if (ikInfo.lastHitNormal == Vector3.zero)
            {
                ikInfo.lastHitNormal = hitInfo.normal;
            }
            else
            {
                ikInfo.lastHitNormal = Vector3.Slerp(ikInfo.lastHitNormal, hitInfo.normal, Time.deltaTime * 10f);
            }

            float handAngle = Vector3.Angle(ikInfo.hitNormal, -rayDirection);
            // Pulls the target back from the hit point along the ray by the hand radius plus that
            // radius over the cosine of the angle between the wall normal and the reversed ray.
            // With a radius of 0.06 this is 0.12 head-on and 0.18 at 60 degrees. The point is
            // stored in local space so it moves with the character.
            Vector3 point = this._transform.InverseTransformPoint(hitInfo.point + -rayDirection.normalized * (this._handRadius / Mathf.Cos(handAngle * Mathf.Deg2Rad) + this._handRadius));
            ikInfo.targetLocalPosition = Vector3.Lerp(ikInfo.targetLocalPosition, point, Time.deltaTime * 10f);

            // Forward projected onto the horizontal line along the wall, which is the z axis of
            // the hand basis.
            Vector3 localForwardOnProjectPlane = Vector3.Project(this._transform.forward, Vector3.Cross(ikInfo.hitNormal, this._transform.up));

            // For example, near 0.2, ray 0.6 and a hit at 0.4 give 0.5. Vector3.Slerp clamps this
            // to 0..1, so hits closer than _nearDistance use the near directions.
            float normalizeDistance = (hitInfo.distance - this._nearDistance) / (this._rayDistance - this._nearDistance);
            Vector3 localHandDirection = Vector3.Slerp(this._ikNHandDirection, this._ikFHandDirection, normalizeDistance);
            Vector3 localHandUpDirection = Vector3.Slerp(this._ikNHandUpDirection, this._ikFHandUpDirection, normalizeDistance);

            Vector3 globalHandDirection = localHandDirection.x * ikInfo.hitNormal + localHandDirection.y * this._transform.up + localHandDirection.z * localForwardOnProjectPlane;
            Vector3 globalHandUpDirection = localHandUpDirection.x * ikInfo.hitNormal + localHandUpDirection.y * this._transform.up + localHandUpDirection.z * localForwardOnProjectPlane;

            // q1 turns the character's down direction onto the hand direction, and q2 applies that
            // to the character's rotation. q3 twists about the hand direction until q2's forward,
            // projected off that direction, meets the projected up direction. The result is kept
            // relative to the character's rotation.
            Quaternion q1 = Quaternion.FromToRotation(this._transform.rotation * Vector3.down, globalHandDirection.normalized);
            Quaternion q2 = q1 * this._transform.rotation;
            Quaternion q3 = Quaternion.FromToRotation(Vector3.ProjectOnPlane(q2 * Vector3.forward, globalHandDirection), Vector3.ProjectOnPlane(globalHandUpDirection, globalHandDirection));

            ikInfo.targetLocalRotation = Quaternion.Inverse(this._transform.rotation) * q3 * q2;
        }

        private void SetHandIKWeight(ref HandIKInfo ikInfo, float targetWeight)
        {
            if (this._raiseCostTime > 0 && this._putDownCostTime > 0)
            {
                // Moves progress at 1 over the raise time per second going up and 1 over the
                // put-down time going down. With 2 s and 3 s, a full raise takes 2 s and a full
                // drop 3 s.
                ikInfo.weightNormalize = Mathf.MoveTowards(ikInfo.weightNormalize, Mathf.Clamp01(targetWeight), 1 / (targetWeight > ikInfo.weightNormalize ? this._raiseCostTime : this._putDownCostTime) * Time.deltaTime);
                ikInfo.weight = this._curve.Evaluate(ikInfo.weightNormalize);
            }
            else
            {
                ikInfo.weight = 0;
            }
        }

        private void DoHandIk(HandIKInfo ikInfo, Animator animator)
        {
            // A weight of 0 or below skips the whole pose, fingers included.
            if (ikInfo.weight > 0)
            {
                // first finger must don't change cause it's always hold the wall.
                HumanBodyBones secondFingerBone = (HumanBodyBones)((int)ikInfo.firstFingerBones + HandOnWallIK._oneFingerBoneCount * 1);
                // Adding 3, 6, 9 and 12 to the thumb's proximal bone reaches the proximal bones of
                // the next four fingers.
                this.SetFingerIKRotation(animator, secondFingerBone, this._ikNearSecondFingerRotations);
                HumanBodyBones thirdFingerBone = (HumanBodyBones)((int)ikInfo.firstFingerBones + HandOnWallIK._oneFingerBoneCount * 2);
                this.SetFingerIKRotation(animator, thirdFingerBone, this._ikNearThirdFingerRotations);
                HumanBodyBones fourthFingerBone = (HumanBodyBones)((int)ikInfo.firstFingerBones + HandOnWallIK._oneFingerBoneCount * 3);
                this.SetFingerIKRotation(animator, fourthFingerBone, this._ikNearFourthFingerRotations);
                HumanBodyBones fifthFingerBone = (HumanBodyBones)((int)ikInfo.firstFingerBones + HandOnWallIK._oneFingerBoneCount * 4);
                this.SetFingerIKRotation(animator, fifthFingerBone, this._ikNearFifthFingerRotations);

                // The goal is blended from the animated hand toward the target by weight and then
                // applied at 80 percent of that weight, while the hint uses the full weight.
                animator.SetIKPosition(ikInfo.hand, Vector3.Slerp(ikInfo.handTransform.position, this._transform.TransformPoint(ikInfo.targetLocalPosition), ikInfo.weight));
                animator.SetIKPositionWeight(ikInfo.hand, ikInfo.weight * 0.8f);

                animator.SetIKRotation(ikInfo.hand, this._transform.rotation * ikInfo.targetLocalRotation);
                animator.SetIKRotationWeight(ikInfo.hand, ikInfo.weight * 0.8f);

                animator.SetIKHintPosition((AvatarIKHint)ikInfo.hand, this._transform.TransformPoint(ikInfo.hintLocalPosition));
                animator.SetIKHintPositionWeight((AvatarIKHint)ikInfo.hand, ikInfo.weight);

                // The clavicle is blended from its animated rotation toward the stored one by
                // weight.
                animator.SetBoneLocalRotation(ikInfo.clavicleBones, Quaternion.Lerp(animator.GetBoneTransform(ikInfo.clavicleBones).localRotation, ikInfo.clavicleLocalRotation, ikInfo.weight));
            }
        }

        public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            this._isEnd = true;
        }

        private void SetFingerIKRotation(Animator animator, HumanBodyBones startbones, Vector3[] nearRotations)
        {
            // Shorter arrays set fewer bones; longer ones are cut off at three.
            int boneCount = Mathf.Min(HandOnWallIK._oneFingerBoneCount, nearRotations.Length);

            for (int i = 0; i < boneCount; i++)
            {
                animator.SetBoneLocalRotation(startbones + i, Quaternion.Euler(nearRotations[i]));
            }
        }

        /// <summary>
        /// Per-hand IK state kept between frames, plus the fixed goal and bone ids for that hand.
        /// </summary>
        private struct HandIKInfo
        {
            public float weight;
            public float weightNormalize;
            public Vector3 targetLocalPosition;
            public Vector3 hitNormal;
            public Quaternion targetLocalRotation;
            public Quaternion upArmLocalRotation;
            public Quaternion clavicleLocalRotation;
            public Vector3 hintLocalPosition;
            public Vector3 lastHitNormal;

            public AvatarIKGoal hand;
            public HumanBodyBones upArmBones;
            public HumanBodyBones clavicleBones;
            public HumanBodyBones firstFingerBones;

            public Transform handTransform;
        }
        #endregion
    }
}
