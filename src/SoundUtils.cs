/*
 * Passes an FMOD result code straight back after logging any non-OK code with its error text, so a
 * call can be wrapped without changing its flow.
 */
using FMOD;
using UnityEngine;

namespace Z
{
    public static class SoundUtils
    {
        public static RESULT CheckError(RESULT result)
        {
            if (result != RESULT.OK)
            {
                Debug.LogErrorFormat("FMOD Studio: Encounterd Error: {0} {1}", result, Error.String(result));
            }
            return result;
        }
    }
}
