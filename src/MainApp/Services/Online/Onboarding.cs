/*
 * A serializable record of tutorial-seen flags and step counters for several screens, starting
 * from false and zero values.
 */
using System;

namespace Assets.Scripts.NetworkClasses
{
	[Serializable]
	public class Onboarding
	{
		public bool HasFinishedTutorialOnce
		{
			get;
			set;
		}

		public bool HasSeenPractice
		{
			get;
			set;
		}

		public bool HasSeenFuryChoice
		{
			get;
			set;
		}

		public bool HasSeenPvp
		{
			get;
			set;
		}

		/// <summary>
		/// Step counters hold plain integers; nothing here limits their range or ties one counter
		/// to another.
		/// </summary>
		public int TutorialStep
		{
			get;
			set;
		}

		public int MainMenuStep
		{
			get;
			set;
		}

		public int DeckBuilderStep
		{
			get;
			set;
		}

		public int CraftingStep
		{
			get;
			set;
		}

		public int QuestStep
		{
			get;
			set;
		}

		public Onboarding()
		{
			HasFinishedTutorialOnce = false;
			HasSeenPractice = false;
			HasSeenPvp = false;
			TutorialStep = 0;
			MainMenuStep = 0;
			DeckBuilderStep = 0;
			CraftingStep = 0;
			QuestStep = 0;
		}
	}
}
