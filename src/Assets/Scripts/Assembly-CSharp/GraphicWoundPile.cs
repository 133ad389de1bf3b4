/*
 * Keeps the wound pile's cover flow, adding appear effects on its cards. After each arrangement,
 * the last _shiningCardsCount cards shine. Cards held in _newCards shine once panning brings them
 * into view, and closing the pile drops any still waiting.
 */
using System;
using Assets.Scripts.Mono.Common;
using UnityEngine;
using UnityEngine.EventSystems;
namespace Assets.Scripts.Mono.Session
{
	public class GraphicWoundPile : CardCoverFlow
	{
		[SerializeField]
		private int _shiningCardsCount;
		protected override GraphicCard3d.GraphicCardType PileType
		{
			get
			{
				return GraphicCard3d.GraphicCardType.Wound;
			}
		}
		public override void AddCard(GraphicCard3d graphicCard)
		{
			base.AddCard(graphicCard);
			graphicCard.Unlight();
			if (IsOpened)
			{
				MakeCardsShine(0);
			}
		}
		protected override void Close()
		{
			base.Close();
			_newCards.Clear();
		}
		protected override void ArrangeCards()
		{
			base.ArrangeCards();
			MakeCardsShine(_shiningCardsCount);
		}
		/// <summary>
		/// Walks from the last card backwards, so only the newest cards shine: with 5 cards and a
		/// count of 2, cards 4 and 3 play the effect.
		/// </summary>
		private void MakeCardsShine(int shiningCount)
		{
			for (int i = _graphicCards.Count - 1; i >= 0; i--)
			{
				GraphicCard3d graphicCard3d = _graphicCards[i];
				if (shiningCount > 0)
				{
					graphicCard3d.PlayAppearFx();
					shiningCount--;
				}
			}
		}
		/// <summary>
		/// A new card shines and leaves the list only when its layout renderer is visible; the rest
		/// wait for a later pan. Looping backwards keeps RemoveAt from skipping entries.
		/// </summary>
		private void MakeNewCardsShine()
		{
			for (int i = _newCards.Count - 1; i >= 0; i--)
			{
				GraphicCard3d graphicCard3d = _newCards[i];
				Renderer component = graphicCard3d.Layout.GetComponent<Renderer>();
				if (component.isVisible)
				{
					graphicCard3d.PlayAppearFx();
					_newCards.RemoveAt(i);
				}
			}
		}
		protected override void PannedHandler(object sender, EventArgs e)
		{
			base.PannedHandler(sender, e);
			if (_newCards.Count > 0)
			{
				MakeNewCardsShine();
			}
		}
	}
}
