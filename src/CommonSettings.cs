/*
 * One shared settings asset gathers tuning for the interface, sensors, doors, sentries, throwing
 * and other systems, each grouped in its own serializable struct or class and edited in the
 * inspector. Some groups add small helpers that turn the stored values into what callers need:
 * scaling a level image to the screen height, choosing a sensor material by type and state, or
 * picking a door trigger size.
 */
using CydaLin;
using UnityEngine;

namespace Z
{
    [System.Serializable]
    public struct UISettings
    {
        public int minReferenceHeight;

        public int maxReferenceHeight;

        public float spriteScale;

        public float distanceBetweenLineElements;

        public float minLevelImageAnchorY;
        public float maxLevelImageAnchorY;

        public float minLevelImageScale;
        public float maxLevelImageScale;
        public void SetLevelImage(RectTransform rect, float height)
        {
            // Height is mapped into the 0–1 range between the reference heights and clamped; with
            // 720 and 1080, a height of 900 gives 0.5, so the anchor and scale land halfway
            // between their limits.
            float k = Mathf.Clamp01((height - minReferenceHeight) / (maxReferenceHeight - minReferenceHeight));
            float anchorY = Mathf.Lerp(minLevelImageAnchorY, maxLevelImageAnchorY, k);
            float scale = Mathf.Lerp(minLevelImageScale, maxLevelImageScale, k);
            // Equal min and max anchors pin the image to a single point, centred horizontally.
            rect.anchorMin = new Vector2(0.5f, anchorY);
            rect.anchorMax = new Vector2(0.5f, anchorY);
            rect.localScale = new Vector3(scale, scale, 1);
        }
    }

    [System.Serializable]
    public struct InductorSettings
    {
        public Material robotNormalMaterial;
        public Material robotActiveMaterial;
        public Material biontNormalMaterial;
        public Material biontActiveMaterial;
        public float checkDuration;

        public Material GetMaterial(InductorType type, bool active)
        {
            switch (type)
            {
                case InductorType.Biont:
                    return active ? biontActiveMaterial : biontNormalMaterial;
                case InductorType.Robot:
                // Robot, the combined type and any other value all use the robot materials; only
                // Biont has its own pair.
                case InductorType.RobotAndBiont:
                default:
                    return active ? robotActiveMaterial : robotNormalMaterial;
            }
        }
    }

    [System.Serializable]
    public struct DoorSettings
    {
        public Material disabledMaterial;
        public Vector3 normalTriggerSize;
        public Vector3 activeTriggerSize;
        public float openStartDelay;

        public Vector3 GetTriggerSize(bool active)
        {
            return active ? activeTriggerSize : normalTriggerSize;
        }
    }

    [System.Serializable]
    public class SentrySettings
    {
        public int searchTimes;
        public float searchAngle;
        [SerializeField]
        float _senseChangeTime;
        /// <summary>
        /// Turns a duration into a per-second rate, so 0.5 gives 2.
        /// </summary>
        public float senseChangeSpeed => 1 / _senseChangeTime;
        public float maxGunRotationAngle;
        public float inductorRadius;
        public LayerMask inductorMask;
        public Material inductorEnabledMaterial;
        public Material inductorDisabledMaterial;
        public Material inductorCenterMaterial;

        /// <summary>
        /// Two copies, guard and nonGuard, hold this same set of values.
        /// </summary>
        [System.Serializable]
        public struct ChangeableSettings
        {
            public float angularSpeed;
            public float pauseTime;
            public float criticalVolume;
            public float criticalVisibility;
            public float eyeRange;
            public float eyeAngle;
            public float lightIntensity;
            public float lightVolumeIntensity;
            /// <summary>
            /// An HDR colour picker without alpha.
            /// </summary>
            [ColorUsage(false, true, 0f, 8f, 0.125f, 3f)]
            public Color eyeColor;
            public Color lightColor;
            [ColorUsage(false, true, 0f, 8f, 0.125f, 3f)]
            public Color lensFlareColor;
            public float lensFlareAngle;
            public float safeDistance;
        }
        public ChangeableSettings guard;
        public ChangeableSettings nonGuard;
    }

    [System.Serializable]
    public class ThrowingSettings
    {
        public float objRadius;
        public float checkSpanTime;
        /// <summary>
        /// The inspector keeps this step above zero.
        /// </summary>
        [CydaLin.Min(0.000001f)]
        public float checkDeltaTime;
        public LayerMask checkLayers;
    }

    public class CommonSettings : ScriptableAssetSingletonWithEditor<CommonSettings>
    {
        [Space]
        public LensFlareSettings lensFlare;

        [Space]
        public UISettings ui;

        [Space]
        public PortalSettings portal;

        [Space]
        public PingfengSettings pingfeng;

        [Space]
        public DitchSettings ditch;

        [Space]
        public InductorSettings inductor;

        [Space]
        public DoorSettings door;

        [Space]
        public AuditionSettings audition;

        [Space]
        public LaserSettings laser;

        [Space]
        public SentrySettings sentry;

        [Space]
        public ThrowingSettings throwing;

        public float cumNewCubyStartDelay = 0.3f;
    }
}
