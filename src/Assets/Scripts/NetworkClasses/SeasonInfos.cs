using System;

namespace Assets.Scripts.NetworkClasses
{
	public class SeasonInfos : EventArgs
	{
		public int value;

		public DateTime endDate;
	}
}
