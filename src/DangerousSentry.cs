/*
 * A hazard whose safe distance is the playerSafeDistance of the Sentry on the same object, read at
 * each danger query.
 */
using UnityEngine;

namespace Z
{
    public class DangerousSentry : DangerousObject
    {
        private Sentry _sentry;

        protected override void Awake()
        {
            base.Awake();
            _sentry = GetComponent<Sentry>();
        }

        protected override float GetSafeDistance()
        {
            return _sentry.playerSafeDistance;
        }
    }
}
