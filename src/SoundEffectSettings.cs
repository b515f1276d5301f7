/*
 * Holds designer-set FMOD event paths and tuning numbers in one asset that is reached through
 * ScriptableAssetSingletonWithEditor.instance. The values are grouped per character in nested
 * serializable structs. The sound components read them at init and again on each sound. EventRef
 * marks a string as an FMOD event path for the FMOD Unity inspector.
 */
using System;
using UnityEngine;
using CydaLin;

namespace Z
{
    public class SoundEffectSettings : ScriptableAssetSingletonWithEditor<SoundEffectSettings>
    {
        [Space]
        public SentrySettings sentry;

        [Space]
        public CubySettings cuby;

        [Space]
        public GirlSettings girl;

        [Space]
        public SnapShots snapshots;

        [Serializable]
        public struct SentrySettings
        {

            [Header("旋转时的音效(可加速)"), FMODUnity.EventRef]
            public string rotate;

            [Header("光线扫描音效(红和蓝可切换)"), FMODUnity.EventRef]
            public string light;

            [Header("红光开启和关闭的音效"), FMODUnity.EventRef]
            public string redLightOnAndOff;

            [Header("两侧的武器展开和回收的音效"), FMODUnity.EventRef]
            public string weaponFlodAndUnfold;

            [Header("激光攻击的音效"), FMODUnity.EventRef]
            public string laserAttack;

        }

        [Serializable]
        public struct CubySettings
        {
            [Header("Cuby撞击音效"), FMODUnity.EventRef]
            public string impact;
            /// <summary>
            /// Used twice by the impact handler: once on the raw combined speed, and again after
            /// the speed is scaled by the contact normal.
            /// </summary>
            [Header("Cuby撞击最小相对速度")]
            public float impactMinRelativeSpeed;
            /// <summary>
            /// Multiplies the body's angular speed to turn spin into a linear speed that is added
            /// to the collision's relative speed.
            /// </summary>
            [Header("Cuby旋转速度半径")]
            public float rotationRadius;
            /// <summary>
            /// The impact speed is divided by this value and clamped to 0..1, so it must be above
            /// zero.
            /// </summary>
            [Header("Cuby最大速度")]
            public float maxSpeed;

        }
        [Serializable]
        public struct GirlSettings
        {
            [Header("脚步声音"), FMODUnity.EventRef]
            public string footstep;
            /// <summary>
            /// Compared with the curve output, not the raw speed, and the output must be strictly
            /// greater to play.
            /// </summary>
            [Header("脚步声音参数最小限制")]
            public float footsetpMinLimit;

            [Header("落地声音"), FMODUnity.EventRef]
            public string onLand;
            [Header("落地声参数最小限制")]
            public float onLandMinLimit;

        }

        [Serializable]
        public struct SnapShots
        {
            [Header("打开UI关闭其他声音"), FMODUnity.EventRef]
            public string uiPauseOther;
        }
    }
}
