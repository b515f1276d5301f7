/*
 * Kills any body node with health that enters the barrier and plays a spark at the contact point.
 */
using UnityEngine;
using CydaLin;

namespace Z
{
    public class PingfengTrigger : ScriptableComponent
    {
        private void OnTriggerEnter(Collider other)
        {
            BodyNode node = other.GetComponent<BodyNode>();
            if (node && node.health)
            {
                node.health.Kill();
                Vector3 fw = transform.forward;

                Vector3 p = Utility.GetContactPoint(other, transform.position, fw, 3);
                // The spark faces out of whichever side the other collider's centre lies on.
                if (Vector3.Dot(other.bounds.center - transform.position, fw) < 0f)
                {
                    fw = -fw;
                }
                Pools.ditchTouch.TakeOut().GetComponent<SparkEffect>().StartEffect(p, fw);
            }
        }
    }
}
