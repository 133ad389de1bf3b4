using System;
using System.Collections.Generic;

namespace Assets.Scripts.NetworkClasses
{
	public class ProxyConfig
	{
		public Uri uri;

		public List<ProxyConfigRule> rules = new List<ProxyConfigRule>();
	}
}
