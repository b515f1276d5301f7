/*
 * Base for sound components whose OnInit runs at most once, from Awake or from an earlier explicit
 * Init call, and whose OnUpdate runs every physics step.
 */
using CydaLin;

namespace Z
{
    public abstract class FmodSoundCmptBase : ScriptableComponentWithEditor
    {
        public bool isInit { get; protected set; }

        private void Awake()
        {
            Init();
        }

        private void FixedUpdate()
        {
            OnUpdate();
        }

        public void Init()
        {
            if (!isInit)
            {              
                OnInit();
                isInit = true; 
            }
        }

        protected abstract void OnInit();
        protected abstract void OnUpdate();
    }
}
