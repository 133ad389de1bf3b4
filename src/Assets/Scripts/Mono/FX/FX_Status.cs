using Assets.Scripts.GameplayActions;
using TouchScript.Gestures;
using UnityEngine;

namespace Assets.Scripts.Mono.FX
{
    public class FX_Status : FX_Base
    {
        #region SERIALIZE_FIELDS
        [SerializeField]
        private CharacterStatus _status = CharacterStatus.None;
        [SerializeField]
        private LongPressGesture _longPress;
        [SerializeField]
        private ReleaseGesture _release;
        #endregion

        #region PROPERTIES
        public CharacterStatus Status
        {
            get { return _status; }
        }

        public LongPressGesture LongPress
        {
            get
            {
                if (_longPress == null)
                {
                    _longPress = GetComponentInChildren<LongPressGesture>();
                }
                return _longPress;
            }
        }

        public ReleaseGesture Release
        {
            get
            {
                if (_release == null)
                {
                    _release = GetComponentInChildren<ReleaseGesture>();
                }
                return _release;
            }
        }
        #endregion

        #region PROTECTED_METHODS
        protected override void Initialize()
        {
            gameObject.SetActive(true);

            foreach (ParticleSystem particles in GetComponentsInChildren<ParticleSystem>(true))
            {
                particles.Play();
            }

            Log("Status fx played: " + _status);
        }
        #endregion
    }
}
