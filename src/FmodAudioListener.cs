/*
 * Claims an FMOD listener slot while enabled. Each physics step it moves this object to one
 * transform's position and another transform's rotation, then sends its location, with the
 * rigidbody, to FMOD.
 */
using FMODUnity;
using UnityEngine;
using CydaLin;

namespace Z
{
    public class FmodAudioListener : ScriptableComponentWithEditor
    {
        [HideInInspector]
        [SerializeField]
        private Transform _followRotationTrans;

        [HideInInspector]
        [SerializeField]
        private Transform _followPositionTrans;

        [HideInInspector]
        [SerializeField]
        private Rigidbody _rigidBody;

        [HideInInspector]
        [SerializeField]
        private int _listenerNumber;

        private void OnEnable()
        {
            // Sets up the FMOD library order before any RuntimeManager call.
            RuntimeUtils.EnforceLibraryOrder();
            _rigidBody = gameObject.GetComponent<Rigidbody>(); // 获取刚体
            RuntimeManager.HasListener[_listenerNumber] = true;
            RuntimeManager.SetListenerLocation(_listenerNumber, gameObject, _rigidBody);  //将监听器添加到监听器组
        }

        private void OnDisable()
        {
            // Marks the slot as unused while the component is disabled.
            RuntimeManager.HasListener[_listenerNumber] = false;
        }

        private void FixedUpdate()
        {
            transform.position = _followPositionTrans.position;
            transform.rotation = _followRotationTrans.rotation;
            RuntimeManager.SetListenerLocation(_listenerNumber, gameObject, _rigidBody); //设置监听器的位置属性

        }
    }
}
