/*
 * Finishes the TriggerGuide found on this object or a parent when this object's own trigger is
 * entered, so a separate area can end a hint.
 */
using UnityEngine;
using CydaLin;

namespace Z
{
    public class TriggerGuideFinish : ScriptableComponent
    {
        private TriggerGuide _guide;

        private void Awake()
        {
            _guide = GetComponentInParent<TriggerGuide>();
        }
        private void OnTriggerEnter()
        {
            _guide.Finish();
        }
    }
}
