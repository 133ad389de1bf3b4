using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Mono.Session
{
    /// <summary>
    /// Base functionnality around fx (clean when done, set global particle, etc)
    /// </summary>
    public class AutonomousFx : MonoBehaviour
    {
        [SerializeField]
        private ParticleSystem _globalParticleSystem;

        /// <summary>
        /// Start playing
        /// </summary>
        public void PlayFx()
        {
            _globalParticleSystem.Play(true);

            if (!_globalParticleSystem.loop)
            {
                StartCoroutine(CoDestroyFxOnParticlesEnded());
            }
        }
        
        /// <summary>
        /// Stop the looping of the global particle
        /// </summary>
        protected void StopParticleLooping()
        {
            _globalParticleSystem.Stop(true);
            StartCoroutine(CoDestroyFxOnParticlesEnded());
        }

        private IEnumerator CoDestroyFxOnParticlesEnded()
        {
            // Wait one frame so that the particules can set their IsAlive flag
            yield return null;

            while (_globalParticleSystem.IsAlive())
            {
                yield return null;
            }
            
            Destroy(gameObject);
        }
    }
}
