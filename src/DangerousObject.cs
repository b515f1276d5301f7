/*
 * Keeps a static list of every enabled hazard so IsInDanger can test a point against all of them.
 * Each instance builds its list node once in Awake, adds it in OnEnable and removes it in
 * OnDisable, so Awake must run first. A Health on the same object disables the hazard on death and
 * re-enables it on resurge, which drops and restores its entry.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Z
{
    public abstract class DangerousObject : MonoBehaviour
    {
        private static LinkedList<DangerousObject> _list = new LinkedList<DangerousObject>();

        private LinkedListNode<DangerousObject> _node;

        protected abstract float GetSafeDistance();

        private void OnEnable()
        {
            _list.AddLast(_node);
        }

        private void OnDisable()
        {
            _list.Remove(_node);
        }

        private void OnDead(Health h)
        {
            enabled = false;
        }

        private void onResurge(Health h)
        {
            enabled = true;
        }

        protected virtual void Awake()
        {
            _node = new LinkedListNode<DangerousObject>(this);

            Health h = GetComponent<Health>();
            if (h)
            {
                h.onDead += OnDead;
                h.onResurge += onResurge;
            }
        }

        public static bool IsInDanger(Vector3 position, float offset)
        {
            for (var i = _list.First; i != null; i = i.Next)
            {
                float d = i.Value.GetSafeDistance();
                float len = Vector3.Distance(position, i.Value.transform.position);
                // The point is in danger when its distance plus offset is below the safe distance.
                // For example, a safe distance of 5, a distance of 3 and an offset of 1 give 4 <
                // 5, which returns true; a larger offset shrinks the zone.
                if (len + offset < d)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
