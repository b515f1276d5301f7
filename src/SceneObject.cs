/*
 * Base types; inductor targets derive from InductableSceneObject, whose activation and release
 * handlers do nothing unless overridden.
 */
using UnityEngine;
using CydaLin;

namespace Z
{
    public abstract class SceneObject : ScriptableComponentWithEditor
    {
    }

    public abstract class InductableSceneObject : SceneObject
    {
        public virtual void OnInductorActive() { }

        public virtual void OnInductorInactive() { }
    }
}
