/*
 * Calls FmodAudioSource.UpdateOneshotList once per frame from Update, so that shared list is
 * serviced only while an active instance of this component exists.
 */
using UnityEngine;

namespace Z
{
    public class FmodAudioManager : MonoBehaviour
    {
        [SerializeField] private GameObject _snapShotsRoot;

        private void Awake()
        {
        }
     
        private void Update()
        {
            FmodAudioSource.UpdateOneshotList();
        }
    }
}
