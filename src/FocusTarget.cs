/*
 * Holds a RectTransform reference set in the inspector and has no behaviour of its own.
 */
using UnityEngine;

namespace Z
{
    public class FocusTarget : MonoBehaviour
    {
        public RectTransform target;
    }
}
