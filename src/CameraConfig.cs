/*
 * Holds camera tuning values and a state that relays fixed-step ticks. CameraConfig is a
 * serializable set of follow, offset and angle-limit values. CameraState exposes an event that its
 * owner must trigger from a fixed step by calling OnFixedUpdate.
 */
using System;
using UnityEngine;
using CydaLin;
using CydaLin.FSM;

namespace Z {
    [Serializable]
    public class CameraConfig {
        public bool isFollowed = true;
        public float standHeadOffset = 1.8f; // 站立时相机注视方向偏移
        public float crouchHeadOffset = 1.2f; // 蹲下时相机注视方向偏移
        public float expectedDistance;
        public float crouchOffset = 1.4f; // 蹲下时相机偏移量
        public float standOffset = 1.4f; // 站立时相机偏移量
        public float minPitchAngle = -75.0f;
        public float maxPitchAngle = 50.0f;
        public float minYawAngle;
        public float maxYawAngle;

        /// <summary>
        /// Copies field by field, so code holding this instance sees the new values. A field added
        /// to the class is not copied unless it is listed here.
        /// </summary>
        public void Copy(CameraConfig config) {
            isFollowed = config.isFollowed;
            standHeadOffset = config.standHeadOffset;
            crouchHeadOffset = config.crouchHeadOffset;
            expectedDistance = config.expectedDistance;
            crouchOffset = config.crouchOffset;
            standOffset = config.standOffset;
            minPitchAngle = config.minPitchAngle;
            maxPitchAngle = config.maxPitchAngle;
            minYawAngle = config.minYawAngle;
            maxYawAngle = config.maxYawAngle;
        }
    }

    public class CameraState : SerializableState {
        public event Action<float> onFixedUpdate;

        public void OnFixedUpdate() {
            if (onFixedUpdate != null) {
                // Passes the fixed step length, so handlers get the physics interval whoever calls
                // this.
                onFixedUpdate(Time.fixedDeltaTime);
            }
        }
    }
}
