/*
 * Base for animator state hooks that need the AnimatorMirror. Init(mirror) stores it and then runs
 * the subclass's own Init, and it must be called before callbacks use _animatorController.
 */
using UnityEngine;
namespace Z
{
    public class CustomSMB : StateMachineBehaviour
    {
        protected AnimatorMirror _animatorController;
        public void Init(AnimatorMirror mirror)
        {
            _animatorController = mirror;
            Init(); 
        }

        protected virtual void Init()
        {

        }
    }
}
