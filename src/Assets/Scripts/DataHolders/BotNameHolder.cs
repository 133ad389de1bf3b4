using FullSerializer;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.DataHolders
{
	[Serializable]
	public class BotNameHolder
	{
		[fsProperty, SerializeField] private List<string> _names = new List<string>();
	}
}
