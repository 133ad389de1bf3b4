/*
 * Animator state behaviour that raises an event when its state is entered and another when it is
 * exited. Each event passes the RabbidAnimation value configured on that state. Listeners attach
 * and detach through the register methods.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Mono.Session
{
    public class RabbidAnimatorStateBehaviour : StateMachineBehaviour
    {
        /// <summary>
        /// Set per state in the animator, so listeners can tell which animation began or ended.
        /// </summary>
        [SerializeField]
        private RabbidAnimation _animation;

        /// <summary>
        /// Private events, so outside code can only add or remove handlers through the register
        /// methods, not invoke them.
        /// </summary>
        private event UnityAction<RabbidAnimation> AnimationBegan;
        private event UnityAction<RabbidAnimation> AnimationEnded;

        public void RegisterAnimationBeganHandler(UnityAction<RabbidAnimation> handler)
        {
            AnimationBegan += handler;
        }

        public void UnregisterAnimationBeganHandler(UnityAction<RabbidAnimation> handler)
        {
            AnimationBegan -= handler;
        }

        public void RegisterAnimationEndedHandler(UnityAction<RabbidAnimation> handler)
        {
            AnimationEnded += handler;
        }

        public void UnregisterAnimationEndedHandler(UnityAction<RabbidAnimation> handler)
        {
            AnimationEnded -= handler;
        }

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);

            // The null check skips the call when no handler is registered.
            if (AnimationBegan != null)
            {
                AnimationBegan(_animation);
            }
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateExit(animator, stateInfo, layerIndex);

            if (AnimationEnded != null)
            {
                AnimationEnded(_animation);
            }
        }
    }
}
