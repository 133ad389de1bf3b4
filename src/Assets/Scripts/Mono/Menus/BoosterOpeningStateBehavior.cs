/*
 * Lets code outside the animator react when this animator state exits: handlers added through the
 * register methods run each time the state this behaviour is attached to exits.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Mono.Menus
{
    public class BoosterOpeningStateBehavior : StateMachineBehaviour
    {
        private event UnityAction AnimationEnded;
        
        public void RegisterAnimationEndedHandler(UnityAction handler)
        {
            AnimationEnded += handler;
        }
        
        public void UnregisterAnimationEndedHandler(UnityAction handler)
        {
            AnimationEnded -= handler;
        }
        
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateExit(animator, stateInfo, layerIndex);

            // The event is null when no handler is registered, so this check skips invoking it.
            if (AnimationEnded != null)
            {
                AnimationEnded();
            }
        }
    }
}
