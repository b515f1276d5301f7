/*
 * Counterpart of PrepareThrowGuide, shown while the cube is held and throwing input is active. It
 * finishes permanently on the same throw event, which finishes both guides at once.
 */
using UnityEngine;
using CydaLin;

namespace Z
{
    public class ThrowGuide : TriggerGuide
    {
        private void Awake()
        {
            Girl.instance.onCubyThrowed += OnCubyThrowed;
        }

        private void OnDestroy()
        {
            Girl.instance.onCubyThrowed -= OnCubyThrowed;
        }

        private void OnCubyThrowed()
        {
            Finish();
        }

        protected override bool canShow
        {
            get
            {
                return Girl.instance.isHoldingCuby && InputController.throwing;
            }
        }
    }
}
