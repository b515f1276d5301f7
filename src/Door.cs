/*
 * A door that opens while something stays in its trigger and locks itself once the player has
 * passed to its front side; an inductor can disable and re-enable it. Overlap is sampled through
 * the OnTriggerStay flag and FixedUpdate, and every change goes through SwitchState, which drives
 * the open tween, the light material and the trigger size. An exit door that has been passed moves
 * into the scene with the next build index, and an entrance door hides itself when the preceding
 * level is loaded.
 */
using UnityEngine;
using CydaLin;
using CydaLin.Tween;
using UnityEngine.SceneManagement;

namespace Z
{
    public class Door : InductableSceneObject
    {
        [SerializeField]
        private DoorType _doorType;

        [SerializeField]
        private bool _disabled;

        [SerializeField]
        private Tweener _tweener;
        [SerializeField]
        private BoxCollider _trigger;
        [SerializeField]
        private MeshRenderer _frontRenderer;
        [SerializeField]
        private MeshRenderer _backRenderer;
        [SerializeField]
        private MeshRenderer _leftBackRenderer;
        [SerializeField]
        private MeshRenderer _rightBackRenderer;

        private bool _triggered;
        private bool _triggeredThisFrame;

        private void Awake()
        {
            if (_doorType == DoorType.Entry)
            {
                // The scene name must parse as an integer. If CheckPointManager reports the level
                // numbered one less as loaded, this entrance is deactivated.
                if (CheckPointManager.instance.IsSceneLoaded(int.Parse(gameObject.scene.name) - 1))
                {
                    gameObject.SetActive(false);
                }
            }
        }

        private void ResetMaterial(bool active)
        {
            Material m = _disabled ? CommonSettings.instance.door.disabledMaterial : CommonSettings.instance.inductor.GetMaterial(InductorType.Biont, active);
            Material[] ms = _backRenderer.sharedMaterials;
            ms[2] = m;
            _backRenderer.sharedMaterials = ms;
            ms = _frontRenderer.sharedMaterials;
            ms[2] = m;
            _frontRenderer.sharedMaterials = ms;
            ms = _leftBackRenderer.sharedMaterials;
            ms[1] = m;
            _leftBackRenderer.sharedMaterials = ms;
            _rightBackRenderer.sharedMaterials = ms;
        }

        private void SwitchState()
        {
            if (!_triggered)
            {
                // This check runs only while nobody is in the trigger. If the player stands on the
                // side the door faces, the door is locked for good: its trigger and the component
                // are turned off, so FixedUpdate stops.
                if (Vector3.Dot(Girl.instance.transform.position - transform.position, transform.forward) > 0f)
                {
                    _disabled = true;
                    _trigger.enabled = false;
                    enabled = false;
                    if (_doorType == DoorType.Exit)
                    {
                        // The door is unparented first because Unity moves only root objects
                        // between scenes.
                        transform.SetParent(null, true);
                        SceneManager.MoveGameObjectToScene(gameObject, SceneManager.GetSceneByBuildIndex(gameObject.scene.buildIndex + 1));
                    }
                }
            }

            bool active = !_disabled && _triggered;


            _tweener.isForward = active;
            // Opening waits for the configured delay; closing starts at once.
            _tweener.startDelay = active ? CommonSettings.instance.door.openStartDelay : 0f;
            _tweener.enabled = true;

            ResetMaterial(active);

            _trigger.size = CommonSettings.instance.door.GetTriggerSize(active);
        }

        public override void OnInductorActive()
        {
            _disabled = false;
            SwitchState();
        }

        public override void OnInductorInactive()
        {
            if (!_disabled)
            {
                _disabled = true;
                SwitchState();
            }
        }

        private void OnTriggerStay()
        {
            // The flag is set during the physics step and consumed by the next FixedUpdate, which
            // then clears it, so _triggered changes only when overlap starts or stops.
            _triggeredThisFrame = true;
        }

        private void FixedUpdate()
        {
            if (_triggered != _triggeredThisFrame)
            {
                _triggered = _triggeredThisFrame;
                SwitchState();
            }
            _triggeredThisFrame = false;
        }
    }
}
