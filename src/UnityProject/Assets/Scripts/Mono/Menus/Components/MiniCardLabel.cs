/*
 * Shows one card as a mini icon with its localized name and an amount label; Awake creates the
 * icon under _miniCardHelper, so the other methods rely on Awake having run.
 */
using Assets.Scripts.DataHolders;
using Assets.Scripts.Localization;
using Assets.Scripts.Mono.AssetsLoading;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Mono.Menus.Components
{
    public class MiniCardLabel : MonoBehaviour
    {
        [SerializeField] private Transform _miniCardHelper;
        [SerializeField] private float _miniCardScale = 1f;

        [SerializeField] private TextMeshProUGUI _cardNameText;
        [SerializeField] private TextMeshProUGUI _cardNumberText;

        private CardMiniIcon _miniCard;

        void Awake()
        {
            // Placed at the helper's origin with uniform _miniCardScale.
            _miniCard = Instantiate(AssetLoadingUtilities.LoadMenuPrefab<CardMiniIcon>(EMenuPrefab.MiniCard));
            _miniCard.transform.SetParent(_miniCardHelper);
            _miniCard.transform.localPosition = Vector3.zero;
            _miniCard.transform.localScale = new Vector3(_miniCardScale, _miniCardScale, _miniCardScale);
        }

        public void Initialize(int cardId, bool isFoil)
        {
            _miniCard.Initialize(cardId, isFoil);
            _cardNameText.text = Strings.GetLocalizedCardName(cardId);
            // Every Initialize resets the shown amount to 1.
            SetAmount(1);
        }

        public void ClearMiniCard()
        {
            _miniCard.Clear();
        }

        public void SetIsFoil(bool isFoil)
        {
            // Reinitializes with the same card id only when the foil state differs.
            if (isFoil != _miniCard.IsFoil)
            {
                _miniCard.Initialize(_miniCard.CardId, isFoil);
            }
        }

        public void SetAmount(int amount)
        {
            // Example: an amount of 3 shows as x3.
            _cardNumberText.text = string.Format("x{0}", amount);
        }

        public void SetFromType(Card2d.FromType fromType)
        {
            _miniCard.SetFromType(fromType);
        }

        public CardHolder CardInfo
        {
            get { return _miniCard.CardInfo; }
        }
    }
}
