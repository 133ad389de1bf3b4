/*
 * Runs EnableBestCanvasScaler on its GameObject once at Awake, then disables itself.
 */
using UnityEngine;

namespace Assets.Scripts.Mono.Common
{
	public class CanvasScalerSelector : MonoBehaviour
	{
		private void Awake()
		{
			gameObject.EnableBestCanvasScaler();
			enabled = false;
		}
	}
}
