/*
 * Base for things the player can interact with, keeping a static list of enabled instances that
 * FindInteractiveTarget scans. Nodes are made in Awake and added or removed in OnEnable and
 * OnDisable. A Health on the object disables it on death, which takes it out of the search.
 * Subclasses score themselves and run the start, event and end steps of an interaction.
 */
using System.Collections.Generic;
using UnityEngine;
using CydaLin;

namespace Z
{
    public abstract class InteractiveObject : ScriptableComponentWithEditor
    {
        private static LinkedList<InteractiveObject> _list = new LinkedList<InteractiveObject>();

        [SerializeField]
        private Transform _point;

        protected InteractiveObjectType _type;
        public InteractiveObjectType type { get { return _type; } }

        public Transform point { get { return _point; } }

        private LinkedListNode<InteractiveObject> _node;

        public abstract float CalculateInteractiveFactor(Transform player, MovePose pose, bool isHolding);
        public abstract float GetSafeDistance();

        public abstract void InteractStart(IInteracter target);
        public abstract void InteractEnd();
        public abstract void OnInteractEvent(IInteracter target);

        protected virtual void Awake()
        {
            _node = new LinkedListNode<InteractiveObject>(this);

            Health h = GetComponent<Health>();
            if (h)
            {
                h.onDead += OnDead;
                h.onResurge += onResurge;
            }
        }

        private void OnDead(Health h)
        {
            enabled = false;
        }

        private void onResurge(Health h)
        {
            enabled = true;
        }

        private void OnEnable()
        {
            _list.AddLast(_node);
        }

        private void OnDisable()
        {
            _list.Remove(_node);
        }

        public static InteractiveObject FindInteractiveTarget(Transform player, MovePose pose, bool isHolding)
        {
            float minFactor = float.MaxValue;
            InteractiveObject target = null;
            for (var node = _list.First; node != null; node = node.Next)
            {
                float factor = node.Value.CalculateInteractiveFactor(player, pose, isHolding);
                // A score of zero means not interactable, so only positive scores compete and the
                // lowest wins; on a tie the earlier-enabled object keeps the spot. For example,
                // scores of 3 and 1.5 pick the 1.5 object, and with no positive score the result
                // is null.
                if (factor > 0f && factor < minFactor)
                {
                    target = node.Value;
                    minFactor = factor;
                }
            }

            return target;
        }

        protected bool CheckBairrier(Transform player)
        {
            if (!point)
            {
                return false;
            }

            RaycastHit hit;
            Vector3 toPoint = point.position - player.position;
            // Casts from a point offset in the player's local space, along the direction from the
            // player's pivot to point, for that same length. A hit on anything other than point or
            // a transform above it counts as a barrier; without a point nothing is ever blocked.
            if (Physics.Raycast(player.TransformPoint(InteractiveSettings.instance.raycastPlayerOffset), toPoint, out hit, toPoint.magnitude, InteractiveSettings.instance.barrierMask))
            {
                if (hit.transform != point && !point.IsChildOf(hit.transform))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
