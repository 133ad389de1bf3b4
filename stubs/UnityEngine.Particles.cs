// Stand-in for Unity's ParticleSystem: inert holder, not the real library. Nothing is emitted. A system that
// is played counts as finished at once unless it loops; a looping one plays until stopped.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        private bool _playing;

        public bool loop { get; set; }
        public Color startColor { get; set; }

        public bool isPlaying
        {
            get { return _playing && loop; }
        }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            _playing = true;
            if (withChildren)
            {
                foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>())
                {
                    if (child != this)
                    {
                        child._playing = true;
                    }
                }
            }
        }

        public void Stop()
        {
            Stop(true);
        }

        public void Stop(bool withChildren)
        {
            _playing = false;
            if (withChildren)
            {
                foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>())
                {
                    child._playing = false;
                }
            }
        }

        public void Clear()
        {
        }

        public bool IsAlive()
        {
            return isPlaying;
        }
    }
}
