/*
 * Main menu screen: at Awake every serialized button gets a pointer-enter trigger that records
 * that button as the UI manager's last focus. The public methods either forward to the game
 * controller (resume, restart, quit) or push one of the serialized stack states (load, options,
 * contact) onto the UI manager.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using CydaLin;

namespace Z
{
    public class MainMenuState : UIState
    {
        [SerializeField]
        private Button[] butons;
        [SerializeField]
        private CydaLin.FSM.BaseStackState _loadState;
        [SerializeField]
        private CydaLin.FSM.BaseStackState _optionsState;
        [SerializeField]
        private CydaLin.FSM.BaseStackState _contactUsState;

        protected override void Awake()
        {
            // base.Awake hides this screen's GameObject first, and the triggers are still added
            // while it is inactive.
            base.Awake();
            foreach (var item in butons)
            {
                EventTrigger trigger = item.gameObject.AddComponent<EventTrigger>();
                // Since C# 5, foreach gives each iteration its own item, so each lambda records
                // its own button and not the last one in the array.
                trigger.AddListener(EventTriggerType.PointerEnter, (data) => { UIManager.instance.lastFocus = item.gameObject; });
            }
        }

        public void Resume()
        {
            GameController.instance.Resume();
        }

        public void RestartLevel()
        {
            GameController.instance.RestartLevel();
        }

        public void Load()
        {
            UIManager.instance.PushState(_loadState);
        }

        public void Options()
        {
            UIManager.instance.PushState(_optionsState);
        }

        public void Quit()
        {
            GameController.instance.Quit();
        }

        public void ContactUs()
        {
            UIManager.instance.PushState(_contactUsState);
        }
    }

}
