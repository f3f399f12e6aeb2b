using UnityEngine;
using Core;

namespace Mono
{
    public class AnimatorComponent : Entity
    {
        private Animator _animator;
        private string _baseLayer = "Base Layer.";
        private int _animHash;
        private CTask _cTask;

        [CustomMethod(CustomMethodType.Awake)]
        public void Awake(GameObject go)
        {
            if (go.GetComponent<Animator>() == null)
            {
                _animator = go.AddComponent<Animator>();
            }
            else
            {
                _animator = go.GetComponent<Animator>();
            }
                  
        }

        /// <summary>
        /// Restarts the named base layer state from its start; the task finishes when Update sees
        /// the state end.
        /// </summary>
        public async CTask Play(string stateName)
        {
            // Each call replaces _cTask, so an earlier awaiter whose task was replaced is never
            // completed by Update.
            _cTask = CTask.Create(true);
            _animHash = Animator.StringToHash(_baseLayer + stateName);
            _animator.Play(_animHash, 0, 0);
            await _cTask;
        }
        
        public async CTask Play(string animatorControllerPath , string stateName)
        {
            // Loads a controller and swaps it in before playing, so stateName must exist in the
            // new controller.
            var controller = (RuntimeAnimatorController)await ResourcesHelper.UnityLoadAssetAsync(animatorControllerPath);
            _animator.runtimeAnimatorController = controller;
            await Play(stateName);
        }

        [CustomMethod(CustomMethodType.FixedUpdate)]
        public void Update()
        {
            // Normalized time of 1 or more outside a transition means one full pass of the
            // requested state ended; until the animator has switched to it, the info still
            // describes the old state. This runs each FixedUpdate, so SetResult may be called
            // again after completion.
            AnimatorStateInfo stateInfo = _animator.GetCurrentAnimatorStateInfo(0);
            if (stateInfo.fullPathHash == _animHash && stateInfo.normalizedTime >= 1 && !_animator.IsInTransition(0))
            {
                _cTask?.SetResult();
            }
        }
    }
}
