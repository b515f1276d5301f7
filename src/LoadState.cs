/*
 * Checkpoint selection screen: one bar shows how far the player has reached and a second marks the
 * chosen point, together with a level image for it. Held directions, horizontal moves and mouse
 * presses or drags change the chosen progress between 0 and the furthest reached. Submit restarts
 * the level from the matching checkpoint. CheckPointManager converts between checkpoint indices
 * and progress steps in both directions.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using CydaLin;

namespace Z
{
    public class LoadState : UIState
    {
        [SerializeField]
        private Image _maxProgressImg;
        [SerializeField]
        private Image _curProgressImg;
        [SerializeField]
        private EventTrigger _eventTrigger;
        [SerializeField]
        private Image _levelImg;
        [SerializeField]
        private Sprite[] _levelsSprites;

        private int _curProgress;
        private int _maxProgress;

        private int _phase;
        private float _lastTime;

        protected override void Awake()
        {
            // The level image size follows the canvas reference height each time UIManager
            // rescales.
            UIManager.instance.onResize += OnResize;

            // Replaces any triggers set in the editor: pointer down and drag both reposition the
            // selection, and submit loads it.
            _eventTrigger.triggers = new System.Collections.Generic.List<EventTrigger.Entry>(2);
            EventTrigger.Entry mouseDownEntry = new EventTrigger.Entry();
            mouseDownEntry.eventID = EventTriggerType.PointerDown;
            mouseDownEntry.callback.AddListener(OnMouseDrag);
            EventTrigger.Entry mouseDragEntry = new EventTrigger.Entry();
            mouseDragEntry.eventID = EventTriggerType.Drag;
            mouseDragEntry.callback.AddListener(OnMouseDrag);
            EventTrigger.Entry submitEntry = new EventTrigger.Entry();
            submitEntry.eventID = EventTriggerType.Submit;
            submitEntry.callback.AddListener(LoadSavePoint);
            _eventTrigger.triggers.Add(mouseDownEntry);
            _eventTrigger.triggers.Add(mouseDragEntry);
            _eventTrigger.triggers.Add(submitEntry);

            base.Awake();
        }

        public override void OnEnter()
        {
            base.OnEnter();

            // The current checkpoint gives the starting selection; the highest one reached caps
            // how far it can move.
            _curProgress = CheckPointManager.instance.GetProgressByCheckPointIndex(GameData.instance.checkPointIndex);
            _maxProgress = CheckPointManager.instance.GetProgressByCheckPointIndex(GameData.instance.maxCheckPointIndex);

            Vector2 v = _maxProgressImg.rectTransform.anchorMax;
            // Bars fill as a fraction of the last progress step. Example: 5 progress steps and max
            // progress 2 give 2 / 4 = 0.5, half the width.
            v.x = (float)_maxProgress / (CheckPointManager.instance.GetProgressCount() - 1);
            _maxProgressImg.rectTransform.anchorMax = v;

            RefreshCurProgressImg(_curProgress);

            // Resetting the repeat phase lets a direction held on entry move once on the first
            // update.
            _phase = 0;
        }

        private void OnResize(Vector2 size)
        {
            CommonSettings.instance.ui.SetLevelImage(_levelImg.rectTransform, size.y);
        }

        public override void OnUpdate(float deltaTime)
        {
            InputModule module = UIManager.instance.inputModule;
            if (module.MoveAction.IsPressed)
            {
                // Key repeat: phase 0 moves once on press, phase 1 waits moveRepeatFirstDuration
                // for the second move, and phase 2 then moves every moveRepeatDelayDuration;
                // releasing resets to phase 0.
                switch (_phase)
                {
                    case 0:
                        ChangeProgress(module.MoveAction.X > 0);
                        _lastTime = UIManager.instance.currentStateTime;
                        _phase = 1;
                        break;

                    case 1:
                        if (UIManager.instance.currentStateTime - _lastTime > module.moveRepeatFirstDuration)
                        {
                            ChangeProgress(module.MoveAction.X > 0);
                            _lastTime = UIManager.instance.currentStateTime;
                            _phase = 2;
                        }
                        break;

                    case 2:
                        if (UIManager.instance.currentStateTime - _lastTime > module.moveRepeatDelayDuration)
                        {
                            ChangeProgress(module.MoveAction.X > 0);
                            _lastTime = UIManager.instance.currentStateTime;
                        }
                        break;
                }
            }
            else
            {
                _phase = 0;
            }
        }

        public override void MoveHorizontal(bool right)
        {
            ChangeProgress(right);
        }

        private void OnMouseDrag(BaseEventData data)
        {
            RectTransform canvasRect = _eventTrigger.transform as RectTransform;
            Vector2 mousePos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, Input.mousePosition, null, out mousePos);
            // Local x over rect width, scaled to _maxProgress, rounded and clamped. Example: width
            // 400, _maxProgress 4 and x 130 give 1.3, so progress 1; points left of the rect's
            // pivot clamp to 0.
            _curProgress = Mathf.Clamp(Mathf.RoundToInt(mousePos.x / canvasRect.rect.width * _maxProgress), 0, _maxProgress);
            RefreshCurProgressImg(_curProgress);
        }

        private void LoadSavePoint(BaseEventData data)
        {
            // Progress is turned back into a checkpoint index and stored as the current checkpoint
            // before the level restarts from it.
            int saveIndex = CheckPointManager.instance.GetCheckPointIndexByProgress(_curProgress);
            GameData.instance.checkPointIndex = saveIndex;
            GameController.instance.RestartLevel();
        }

        private void ChangeProgress(bool isForward)
        {
            // Steps once, never past 0 or _maxProgress; the bar refreshes only when the value
            // changes.
            if (isForward && _curProgress < _maxProgress)
            {
                _curProgress++;
                RefreshCurProgressImg(_curProgress);
            }
            else if (!isForward && _curProgress > 0)
            {
                _curProgress--;
                RefreshCurProgressImg(_curProgress);
            }
        }

        private void RefreshCurProgressImg(int curProgress)
        {
            Vector2 v = _curProgressImg.rectTransform.anchorMax;
            v.x = (float)curProgress / (CheckPointManager.instance.GetProgressCount() - 1);
            _curProgressImg.rectTransform.anchorMax = v;

            // Progress values without a sprite keep the previous level image.
            if (curProgress < _levelsSprites.Length)
            {
                _levelImg.sprite = _levelsSprites[curProgress];
            }
        }
    }
}
