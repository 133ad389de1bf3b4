/*
 * Base class for a scene pile that holds GraphicCard3d objects: adding a card parents it under the
 * pile, applies the pile's scale and tags it with the subclass's PileType, and removing a card
 * reverses that. Cards can be looked up by session id or database id. The list is created in
 * Awake, so it must run before any other call.
 */
using UnityEngine;
using System.Collections.Generic;

using Assets.Scripts.Mono.Common;

namespace Assets.Scripts.Mono.Common
{
    public abstract class GraphicPile : MonoBehaviour
    {
        /// <summary>
        /// Only sets the list's starting capacity; the pile can still grow past it.
        /// </summary>
        [SerializeField]
        private int _estimatedMaxCardsCount = 1;
        [SerializeField]
        protected float _cardScale = 1.0f;

        protected List<GraphicCard3d> _graphicCards;

        public List<GraphicCard3d> GraphicCards
        {
            get { return _graphicCards; }
        }

        public bool IsEmpty
        {
            get { return _graphicCards.Count == 0; }
        }

        protected abstract GraphicCard3d.GraphicCardType PileType { get; }

        #region mono
        protected virtual void Awake()
        {
            _graphicCards = new List<GraphicCard3d>(_estimatedMaxCardsCount);
        }
        #endregion

        #region public functions
        /// <summary>
        /// SetParent keeps the card's world position. The local scale becomes uniform, so a
        /// _cardScale of 0.8 gives (0.8, 0.8, 0.8).
        /// </summary>
        public virtual void AddCard(GraphicCard3d graphicCard)
        {
            _graphicCards.Add(graphicCard);
            graphicCard.transform.SetParent(transform);
            graphicCard.transform.localScale = Vector3.one * _cardScale;
            graphicCard.GraphCardType = PileType;
        }

        /// <summary>
        /// The removed card goes to the scene root with type None; a card not in the list only
        /// triggers a warning and keeps its parent.
        /// </summary>
        public virtual void RemoveCard(GraphicCard3d graphicCard)
        {
            if (_graphicCards.Remove(graphicCard))
            {
                graphicCard.transform.SetParent(null);
                graphicCard.GraphCardType = GraphicCard3d.GraphicCardType.None;
            }
            else
            {
                Debug.LogWarningFormat(graphicCard, "Attempt to remove {0} from the {1} pile", graphicCard.name, this.name);
            }
        }

        /// <summary>
        /// Compares SessionId, so every card in the pile needs LogicCard set. Returns the first
        /// match, or null.
        /// </summary>
        public GraphicCard3d FindCard(Card logicCard)
        {
            GraphicCard3d foundCard = null;
            foreach (GraphicCard3d graphicCard in _graphicCards)
            {
                if (graphicCard.LogicCard.SessionId == logicCard.SessionId)
                {
                    foundCard = graphicCard;
                    break;
                }
            }
            return foundCard;
        }

        /// <summary>
        /// Several cards can share a database id; the first in list order is returned.
        /// </summary>
        public GraphicCard3d FindCardByDbId(int dbId)
        {
            foreach (GraphicCard3d graphicCard in _graphicCards)
            {
                if (graphicCard.CardId == dbId)
                {
                    return graphicCard;
                }
            }
            return null;
        }

        /// <summary>
        /// Factors compound: 1.0 scaled by 0.5 twice gives 0.25. Here it only changes the scale
        /// used for cards added afterwards.
        /// </summary>
        public virtual void ApplyScaleFactor(float factor)
        {
            _cardScale *= factor;
        }
        #endregion
    }
}
