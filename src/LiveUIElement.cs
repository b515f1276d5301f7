/*
 * Base for UI pieces that react to language and input-device changes. Both hooks do nothing unless
 * overridden, and LiveUIController calls them on its elements.
 */
using UnityEngine;
using CydaLin;

namespace Z
{
    public abstract class LiveUIElement : ScriptableComponent
    {
        public virtual void OnLanguageChanged(Language language) { }
        public virtual void OnActiveDeviceChanged(DeviceType deviceType) { }
    }
}
