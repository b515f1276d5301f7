/*
 * Shows its trigger hint while the character holds the cube and throwing input is not active. The
 * first throw event finishes the hint for good. It subscribes to that event in Awake and
 * unsubscribes in OnDestroy.
 */
namespace Z
{
    public class PrepareThrowGuide : TriggerGuide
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
                return Girl.instance.isHoldingCuby && !InputController.throwing;
            }
        }
    }
}
