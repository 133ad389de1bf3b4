/*
 * Unity component with no fields or methods of its own.
 */
using UnityEngine;

namespace Assets.Scripts.Launcher
{
	internal class InfoTextManager : MonoBehaviour
	{
	}
}
