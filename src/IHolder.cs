/*
 * Holder side of holding: try to start a hold, end it normally, or force it to stop.
 */
using UnityEngine;

namespace Z
{
    /// <summary>
    /// 代表能抱东西的物体
    /// </summary>
    public interface IHolder
    {
        void ForceStopHold();
        bool TryStartHold(ICanBeHoldObject obj);
        void EndHold();
    }
}
