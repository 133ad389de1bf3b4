using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Assets.Scripts.Mono
{
	public class LongPressEventTrigger
		: UIBehaviour
		, IPointerDownHandler
		, IPointerUpHandler
	{
		[SerializeField] private float _longPressDuration = 0.5f;

		public UnityEvent onLongPress = new UnityEvent();
		public UnityEvent onPointerUp = new UnityEvent();

		private bool	_isPointerDown;
		private float	_pointerDownTime;

		public bool		LongPressTriggered { get; private set; }


		#region MONOBEHAVIOURS

		private void Update()
		{
			if (_isPointerDown && !LongPressTriggered && (Time.time - _pointerDownTime) >= _longPressDuration)
			{
				LongPressTriggered = true;
				onLongPress.Invoke();
			}
		}

		#endregion


		#region PUBLIC METHODS

		public void OnPointerDown(PointerEventData eventData)
		{
			if (!isActiveAndEnabled)
			{
				return;
			}

			_isPointerDown = true;
			_pointerDownTime = Time.time;
			LongPressTriggered = false;
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if (!_isPointerDown)
			{
				return;
			}

			_isPointerDown = false;
			onPointerUp.Invoke();
		}

		#endregion
	}
}
