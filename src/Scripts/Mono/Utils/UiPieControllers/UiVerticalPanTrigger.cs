/*
 * Lets a UI element be dragged vertically between its start position and an offset of _targetPan,
 * reporting progress through events. Start fixes the bounds and direction from the initial
 * position. Each drag callback first checks AuthorizePan. OnDrag moves the element, switches the
 * panned state on or off and reports progress from 0 to 1, and OnEndDrag snaps the element back.
 * The events are created in Awake, so listeners can only be added after it has run.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Assets.Scripts.Mono
{
	public class UiVerticalPanTrigger
		: UIBehaviour
		, IBeginDragHandler
		, IDragHandler
		, IEndDragHandler
	{
		[SerializeField] private float _targetPan;

		private Vector2 _initialPos;
		private Vector2 _startInputPos;
		private bool	_panned;
		private bool	_panAuthorized;
		private float	_targetPanAbs;
		private float	_minPosY;
		private float	_maxPosY;
		private bool	_directionToUp;
		
		public UnityEvent	PanBegan		{ get; private set; }
		public UnityEvent	InvalidPan 		{ get; private set; }
		public VerticalPanEvent Pan			{ get; private set; }
		public UnityEvent	Panned			{ get; private set; }
		public UnityEvent	UnPanned		{ get; private set; }
		public UnityEvent	PanRelease 		{ get; private set; }
		public UnityEvent	PannedAndReleased { get; private set; }		

		public bool			AuthorizePan { 
			get { return _panAuthorized; }
			set { 
				_panAuthorized = value;
			}
		}


		#region MONOBEHAVIOURS

		protected override void Awake()
		{
			base.Awake();

			PanBegan = new UnityEvent();
			InvalidPan = new UnityEvent();
			Pan = new VerticalPanEvent();
			Panned = new UnityEvent();
			UnPanned = new UnityEvent();
			PanRelease = new UnityEvent();
			PannedAndReleased = new UnityEvent();

			_panAuthorized = true;
		}

		protected override void Start ()
		{
			base.Start();
			
			_initialPos = transform.position;

			_targetPanAbs = Mathf.Abs(_targetPan);

			// Mathf.Sign returns 1 for zero, so a zero _targetPan counts as upward, and so does a
			// zero drag delta in OnDrag.
			_directionToUp = Mathf.Sign(_targetPan) > 0; 
			// The bounds always span the initial y and the offset end: a _targetPan of -150 from y
			// 400 gives min 250 and max 400.
			_minPosY = _targetPan > 0 ? _initialPos.y : (_initialPos.y + _targetPan);
			_maxPosY = _targetPan > 0 ? (_initialPos.y + _targetPan) : _initialPos.y;
		}

		#endregion


		#region PUBLIC METHODS

		public void OnBeginDrag(PointerEventData eventData)
		{
			_startInputPos = eventData.position;
			_panned = false;

			if(_panAuthorized)
				PanBegan.Invoke();
			else
				InvalidPan.Invoke();
		}
		 
		public void OnDrag(PointerEventData eventData)
		{
			if(!_panAuthorized) return;

			Vector2 inputPos 	= eventData.position;
			float delta 		= eventData.delta.y;	
			Vector3 tempPos 	= transform.position;

			tempPos.y = Mathf.Clamp(inputPos.y - Screen.height*0.5f, _minPosY, _maxPosY);

			
			if(!_panned)
			{
				//directions are the same
				if( (Mathf.Sign(delta) > 0) == _directionToUp )
				{	
					// Distance is measured from where the pointer began, not from the element, so
					// the panned state needs the pointer to travel the full absolute _targetPan in
					// the target direction.
					if( Mathf.Abs(inputPos.y - _startInputPos.y) >= _targetPanAbs)
					{
						_panned = true;
						Panned.Invoke();
					}
				}
			}
			else
			{
				//if directions are not the same
				if( (Mathf.Sign(delta) > 0) != _directionToUp )
				{
					//and we are not out of bounds
					if(tempPos.y > _minPosY && tempPos.y < _maxPosY)
					{
						// Reverting needs a move against the target direction while the element
						// sits strictly inside the bounds, so a move back that leaves it at a
						// bound does not un-pan.
						_panned = false;
						UnPanned.Invoke();
					}
				}
			}			
			
			//update transform
			transform.position = tempPos;

			// Movement against _targetPan's sign clamps to 0: with _targetPan 200, start y 100 and
			// pointer y 250, 150 / 200 gives 0.75.
			float panValue = Mathf.Clamp01( (inputPos.y - _startInputPos.y) / _targetPan );
			Pan.Invoke(panValue);
			

		}
		
		public void OnEndDrag(PointerEventData eventData)
		{
			if(!_panAuthorized) return;

			transform.position = _initialPos;
			if(_panned)
			{
				_panned = false;
				// PannedAndReleased fires before PanRelease, and only when the drag ended in the
				// panned state.
				PannedAndReleased.Invoke();				
			}

			PanRelease.Invoke();
		}

		
		#endregion

	}
}
