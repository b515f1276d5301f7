/*
 * Runs the on-screen hint layer as a UI state: it is pushed when the game enters its playing state
 * and popped when it leaves. Each hint is a Tweener that plays forward to show and backward to
 * hide. There is one tweener for the whole layer, one for an interact prompt that follows the
 * current interactive object, one for a world-space marker at the predicted throw landing point,
 * and an array of trigger hints. TriggerGuide components show and hide the trigger hints by index,
 * and _showingIndex keeps at most one of them up at a time.
 */
using UnityEngine;
using CydaLin;
using CydaLin.Tween;

namespace Z
{
    public class GuidesState : UIState
    {
        [SerializeField]
        private Tweener _tweener;
        [SerializeField]
        private Tweener _throwTarget;
        [SerializeField]
        private float _tipHeight;
        [SerializeField]
        private Tweener _interactiveTweener;
        [SerializeField]
        private Tweener[] _triggerGuideTweeners;

        /// <summary>
        /// Index of the trigger hint currently shown, or -1 when none is shown.
        /// </summary>
        private int _showingIndex = -1;

        private Vector3 _throwDropPoint;
        private Quaternion _throwDropRotation;

        private InteractiveObject _interactiveObject;

        private static GuidesState _instance;
        public static GuidesState instance
        {
            get
            {
                return _instance;
            }
        }

        protected override void Awake()
        {
            // The static instance is whichever GuidesState woke last; TriggerGuide reaches the
            // hint layer through it.
            _instance = this;

            foreach (var guide in _triggerGuideTweeners)
            {
                var go = guide.gameObject;
                // Deactivates a hint once its reverse tween returns to the start; ShowTriggerGuide
                // reactivates it.
                guide.onBackToBeginning += () =>
                {
                    go.SetActive(false);
                };
            }

            Girl.instance.onInteractiveTargetChanged += OnInteractiveTargetChanged;

            GameController.instance.playingState.onEnter += () => UIManager.instance.PushState(this);
            GameController.instance.playingState.onExit += () => UIManager.instance.PopState();


        }

        private void OnInteractiveTargetChanged(InteractiveObject interactiveObject)
        {
            _interactiveObject = interactiveObject;
            // Unity's object truth test plays the prompt forward for a target and backward when
            // the target is null or destroyed.
            _interactiveTweener.isForward = interactiveObject;
            _interactiveTweener.enabled = true;
        }

        public void ShowTriggerGuide(int index)
        {
            // Calling again with the same index does nothing; this matters because TriggerGuide
            // calls this every LateUpdate.
            if (_showingIndex != index)
            {
                // Starts hiding the previous hint before the new one shows, which keeps at most
                // one trigger hint up.
                HideTriggerGuide();
                _showingIndex = index;
                var guide = _triggerGuideTweeners[index];
                guide.gameObject.SetActive(true);
                guide.enabled = true;
                guide.isForward = true;
            }
        }
        public void HideTriggerGuide(int index)
        {
            // Hides only if this index is the one showing, so one guide leaving its area cannot
            // hide a hint that another guide owns. Index -1 is ignored.
            if (_showingIndex == index && index >= 0)
            {
                _triggerGuideTweeners[index].enabled = true;
                _triggerGuideTweeners[index].isForward = false;
                _showingIndex = -1;
            }
        }

        public void HideTriggerGuide()
        {
            HideTriggerGuide(_showingIndex);
        }

        public override void OnEnter()
        {
            _tweener.isForward = true;
            _tweener.enabled = true;
        }

        public override void OnExit()
        {
            _tweener.isForward = false;
            _tweener.enabled = true;
        }

        public override void OnUpdate(float deltaTime)
        {
            if (_interactiveObject)
            {
                var camera = Camera.main;
                // Converts the object's anchor point to screen pixels, lifts it by _tipHeight and
                // divides by the UI scale to get canvas units; for example, a screen y of 400 with
                // a height of 40 and a scale of 2 gives 220.
                var p = camera.WorldToScreenPoint(_interactiveObject.point.position);
                p.y += _tipHeight;
                _interactiveTweener.rectTransform.anchoredPosition = p / UIManager.instance.scale;
            }

            // Both branches enable the marker tweener so it keeps running toward either end; the
            // marker is moved only while a landing point exists.
            if (Girl.instance.CheckThrowedObjDropPoint(out _throwDropPoint, out _throwDropRotation))
            {
                _throwTarget.enabled = true;
                _throwTarget.isForward = true;
                _throwTarget.transform.position = _throwDropPoint;
                _throwTarget.transform.rotation = _throwDropRotation;
            }
            else
            {
                _throwTarget.enabled = true;
                _throwTarget.isForward = false;
            }
        }
    }
}
