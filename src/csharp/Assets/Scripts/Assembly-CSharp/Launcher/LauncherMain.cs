/*
 * Unity component that declares no fields or methods.
 */
using UnityEngine;
using Assets.Scripts.Localization;
using Assets.Scripts.Mono;

namespace Assets.Scripts.Launcher
{
	internal class LauncherMain : MonoBehaviour
	{
	}
}
