using Assets.Scripts.DataHolders;
using Assets.Scripts.Mono.Common;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Mono.Tutorial
{
    public class AdditionalCardInfo : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _manaCostText;

        [SerializeField]
        private TextMeshProUGUI _attackText;

        [SerializeField]
        private GameObject _rangeArea;

        [SerializeField]
        private TextMeshProUGUI _rangeText;

        public void Show(GraphicCard3d card)
        {
            CardHolder cardInfo = card.CardInfo;

            if (cardInfo == null || cardInfo.IsUnknown)
            {
                Hide();
                return;
            }

            gameObject.SetActive(true);

            int manaCost = card.LogicCard != null ? card.LogicCard.ManaCost : cardInfo.ManaCost;
            int attack = cardInfo.GetAttackValue();
            int range = cardInfo.GetAttackRange();

            if (_manaCostText != null)
            {
                _manaCostText.text = manaCost.ToString();
            }

            if (_attackText != null)
            {
                _attackText.gameObject.SetActive(attack > 0);
                _attackText.text = attack.ToString();
            }

            if (_rangeText != null)
            {
                _rangeText.text = range.ToString();
            }

            ActivateRangeArea(range > 0);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void ActivateRangeArea(bool on)
        {
            if (_rangeArea != null)
            {
                _rangeArea.SetActive(on);
            }
        }
    }
}
