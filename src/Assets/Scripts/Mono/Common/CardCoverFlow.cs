/*
 * Keeps a pile of 3D cards mirrored in a sibling CoverFlow component, which lays them out, zooms
 * on one and reports panning. Cards added while the pile is closed are hidden. Cards added while
 * it is open are laid out at once and queued, so each plays an appear effect on the first pan that
 * leaves it visible. Opening subscribes to the pan event and closing unsubscribes, so Open and
 * Close stay paired through Toggle, which flips IsOpened before either runs.
 */
using System.Collections.Generic;
using TouchScript.Gestures.Simple;
using UnityEngine;

namespace Assets.Scripts.Mono.Common
{
    [RequireComponent(typeof(CoverFlow))]
    public abstract class CardCoverFlow : GraphicPile
    {
        public bool IsOpened { get; private set; }

        protected CoverFlow _coverFlow;

        /// <summary>
        /// Cards added while open that have not yet played their appear effect; MakeNewCardsShine
        /// drains it.
        /// </summary>
        protected readonly List<GraphicCard3d> _newCards = new List<GraphicCard3d>();

        protected override void Awake()
        {
            base.Awake();
            IsOpened = false;
            _coverFlow = GetComponent<CoverFlow>();
        }

        public override void AddCard(GraphicCard3d graphicCard)
        {
            base.AddCard(graphicCard);

            _coverFlow.AddItem(graphicCard.gameObject);
            graphicCard.ResetFadeEmissivComponent();

            graphicCard.ChangeLayer(10);
            graphicCard.transform.rotation = Quaternion.identity;

            // While open, the layout and collider are rebuilt right away so the new card shows in
            // place.
            if (IsOpened)
            {
                _coverFlow.ArrangeItems();
                _coverFlow.ComputeCollider();
                _newCards.Add(graphicCard);
            }
            else
            {
                graphicCard.gameObject.SetActive(false);
            }
        }

        public override void RemoveCard(GraphicCard3d graphicCard)
        {
            base.RemoveCard(graphicCard);

            _coverFlow.RemoveItem(graphicCard.gameObject);
        }

        public void Toggle()
        {
            // The flag changes before Open or Close runs, so overrides already see the new state.
            IsOpened = !IsOpened;

            if (IsOpened)
            {
                Open();
            }
            else
            {
                Close();
            }
        }

        public void ForceClose()
        {
            if (IsOpened)
            {
                Toggle();
            }
        }

        public void ActivateCoverflow(GraphicCard3d graphicCard)
        {
            _coverFlow.ComputeCollider();
            // Works whether the pile is open or closed; only a closed pile is toggled open after
            // the zoom target is set.
            _coverFlow.SetItemZoomed(graphicCard.gameObject);

            if (!IsOpened)
            {
                Toggle();
            }
        }

        protected virtual void Open()
        {
            _coverFlow.Open();
            _coverFlow.Pan.Panned += PannedHandler;
        }

        protected virtual void Close()
        {
            foreach (var card in _graphicCards)
            {
                card.ResetFadeEmissivComponent();
            }
            _coverFlow.Pan.Panned -= PannedHandler;
            _coverFlow.Close();
        }

        public void ReinitCardsPositionAndScale(int zommOnCardIndex)
        {
            _coverFlow.MoveToPositionAt(zommOnCardIndex);
        }

        public void ZoomOnCard(GraphicCard3d graphicCard)
        {
            // Cards that are not in this pile are ignored rather than zoomed.
            if (_graphicCards.Contains(graphicCard))
            {            
                _coverFlow.SetItemZoomed(graphicCard.gameObject);
                _coverFlow.ZoomNearestItem();
            }
        }

        public void SetCoverFlowInteractable(bool on)
        {
            _coverFlow.SetInteractable(on);
        }

        protected virtual void ArrangeCards()
        {
            _coverFlow.ArrangeItems();
        }

        private void MakeNewCardsShine()
        {
            // Walks backwards so RemoveAt does not shift cards not yet visited; a card still off
            // screen stays queued for a later pan.
            for (var i = _newCards.Count - 1; i >= 0; i--)
            {
                var newCard = _newCards[i];

                var renderer = newCard.Layout.GetComponent<Renderer>();
                if (renderer.isVisible)
                {
                    newCard.PlayAppearFx();
                    _newCards.RemoveAt(i);
                }
            }
        }

        protected Vector3 GetCardPositon(int idx)
        {
            return _coverFlow.ComputeElementPosition(idx);
        }

        protected virtual void PannedHandler(object sender, System.EventArgs e)
        {
            // Skips the visibility checks when no card is waiting to shine.
            if (_newCards.Count > 0)
            {
                MakeNewCardsShine();
            }
        }

        public void RegisterItemZoomedHandler(System.Action<GameObject> handler)
        {
            _coverFlow.RegisterItemZoomedHandler(handler);
        }

        public override void ApplyScaleFactor(float factor)
        {
            base.ApplyScaleFactor(factor);
            _coverFlow.ApplyScaleFactor(factor);
        }
    }
}
