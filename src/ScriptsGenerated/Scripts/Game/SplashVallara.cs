/*
 * Shows a splash object while this flow step is enabled. Once the Inspector-set duration elapses,
 * it reports the step complete on each frame until it is disabled.
 */
using UnityEngine;

namespace Assets.Scripts.Mono
{
	public class SplashVallara : GameFlowStep
	{
		[SerializeField]
		private GameObject _splashObject;
		[SerializeField]
		private float _duration;

		private float _timer;

		void Awake()
		{
			_timer = 0;
		}

		void OnEnable()
		{
			_timer = _duration;
			_splashObject.SetActive(true);
		}
		
		void Update()
		{
			_timer -= Time.deltaTime;
			if (_timer <= 0)
			{
				NotifyStepComplete();
			}
		}

		void OnDisable()
		{
			_splashObject.SetActive(false);
		}
	}
}
