/*
 * Abstract common type for the right-hand menu bodies; adds nothing to MenuPartBase.
 */
using UnityEngine;

namespace Assets.Scripts.Mono.Menus.RightBodies
{
	public abstract class RightBody : MenuPartBase
	{
	}
}
