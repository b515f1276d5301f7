/*
 * A pressure sensor built as a three-state machine: normal, checking and active. Its
 * InductorTrigger moves it to checking when something arrives and back to normal when it leaves.
 * After it stays in checking longer than checkDuration it goes active and calls OnInductorActive
 * on every target, and leaving active calls OnInductorInactive on them. Slot 2 of its materials
 * shows the lit or unlit look for its type.
 */
using UnityEngine;
using UnityEngine.Events;
using CydaLin.FSM;

namespace Z
{
    public class Inductor : BaseStateMachine
    {
        [SerializeField]
        private InductorType _type;

        [SerializeField]
        private InductorTrigger _trigger;

        [SerializeField]
        private InductableSceneObject[] _targets;

        SerializableState _normalState = new SerializableState();
        SerializableState _checkState = new SerializableState();
        SerializableState _activeState = new SerializableState();

        MeshRenderer _renderer;
        Material[] _materials;

        private void Awake()
        {
            _renderer = GetComponent<MeshRenderer>();
            // This is a working copy whose slot 2 is replaced and then assigned back, since
            // editing the array alone does not change the renderer.
            _materials = _renderer.sharedMaterials;

            _normalState.onEnter += OnNormalEnter;

            _checkState.onEnter += OnCheckEnter;
            _checkState.onUpdate += OnCheckUpdate;

            _activeState.onEnter += OnActiveEnter;
            _activeState.onExit += OnActiveExit;

            _trigger.onActive += () =>
            {
                currentState = _checkState;
            };
            _trigger.onInactive += () =>
            {
                currentState = _normalState;
            };
            currentState = _normalState;
        }

        private void FixedUpdate()
        {
            OnUpdate(Time.deltaTime);
        }

        private void OnNormalEnter()
        {
            _materials[2] = CommonSettings.instance.inductor.GetMaterial(_type, false);
            _renderer.sharedMaterials = _materials;
        }

        private void OnCheckEnter()
        {
            _materials[2] = CommonSettings.instance.inductor.GetMaterial(_type, true);
            _renderer.sharedMaterials = _materials;
        }

        private void OnCheckUpdate(float deltaTime)
        {
            // Leaving before the time is up returns to normal without telling any target, since
            // only entering and leaving active notify them.
            if (currentStateTime > CommonSettings.instance.inductor.checkDuration)
            {
                currentState = _activeState;
            }
        }

        private void OnActiveEnter()
        {
            foreach (InductableSceneObject o in _targets)
            {
                o.OnInductorActive();
            }
        }

        private void OnActiveExit()
        {
            foreach (InductableSceneObject o in _targets)
            {
                o.OnInductorInactive();
            }
        }
    }
}
