using Assets.Scripts.DataHolders;
using Assets.Scripts.Mono.Common;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Mono.Menus.Components
{
    /// <summary>
    /// A card shown in the 2D menus (collection, deck lists): the GraphicCard with its amount, lock, novelty and deck feedbacks
    /// </summary>
    public abstract class Card2d : GraphicCard
    {
        public enum FromType
        {
            Collection,
            Deck
        }

        [SerializeField]
        protected TextMeshProUGUI _amountText;
        [SerializeField]
        protected GameObject _lockedFeedback;
        [SerializeField]
        protected GameObject _newCardIndicator;
        [SerializeField]
        protected GameObject _invalidAdditionFeedback;

        private FromType _type;
        private bool _isLocked;

        public FromType Type
        {
            get { return _type; }
        }

        public bool IsLocked
        {
            get { return _isLocked; }
        }

        public void SetFromType(FromType type)
        {
            _type = type;
        }

        public void SetAmount(int regularAmount, int foilAmount)
        {
            _isLocked = (regularAmount + foilAmount) == 0;

            if (_amountText != null)
            {
                _amountText.text = string.Format("x{0}", IsFoil ? foilAmount : regularAmount);
            }

            if (_lockedFeedback != null)
            {
                _lockedFeedback.SetActive(_isLocked);
            }
        }

        public void ActivateNewCardIndicator(bool on)
        {
            if (_newCardIndicator != null)
            {
                _newCardIndicator.SetActive(on);
            }
        }

        public void SetAdditionValidityFeedback(DeckValidity validity)
        {
            if (_invalidAdditionFeedback != null)
            {
                _invalidAdditionFeedback.SetActive(validity != DeckValidity.Valid);
            }
        }

        public override void Clear()
        {
            base.Clear();
            _isLocked = false;
            ActivateNewCardIndicator(false);
        }
    }
}
