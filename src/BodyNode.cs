/*
 * A single component per object that holds a body part's Health and VisibleObject references.
 */
using UnityEngine;
using CydaLin;
using CydaLin.Vision;

namespace Z
{
    [DisallowMultipleComponent]
    public class BodyNode : ScriptableComponent
    {
        public Health health;
        public VisibleObject visibleObject;
    }
}
