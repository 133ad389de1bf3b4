/*
 * Lays out a list of item objects in a row spaced by a fixed offset, lets the user drag the row
 * with a pan gesture, and scales each item by its x distance from a center point so items near it
 * grow. Open either places items at once with the last item focused, or tweens them with iTween
 * toward the focused item; both paths end in InitializeCoverflow, which positions items, sizes the
 * box collider, rescales and enables input. A pan start stops tweens and clears the focus, and a
 * pan end picks the item nearest the center, tweens the row to it and then raises ItemZoomed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TouchScript.Gestures;
using TouchScript.Gestures.Simple;
using UnityEngine;

namespace Assets.Scripts.Mono.Common
{
	[RequireComponent(typeof(PanGesture))]
	public class CoverFlow : MonoBehaviour
	{
		/// <summary>
		/// Step between items: item i sits (Count - 1 - i) steps from the row origin, so the last
		/// item is at the origin and item 0 is farthest along this vector.
		/// </summary>
		[SerializeField] private Vector3 _decal = Vector3.zero;
		[SerializeField] private float _zoomedScale;
		[SerializeField] private float _itemScale;
		[SerializeField] private float _coverFlowDistance;
		[SerializeField] private float _smoothOpeningTime;

		private BoxCollider _collider;
		private PanGesture _pan;
		private Vector2 _colliderSizeBase;
		private float _minPosX;
		private float _interCardSpace;

		private Transform _itemZoomed;
		/// <summary>
		/// Captured in Open; scaling and nearest-item choice measure x distance from this point.
		/// </summary>
		private Vector3 _cardsCenterWorldPos;

		private readonly List<GameObject> _coverflowItems = new List<GameObject>();

		public event Action<GameObject> ItemZoomed;

		public PanGesture Pan
		{
			get{ return _pan; }
		}

		private void Awake()
		{
			_collider = GetComponent<BoxCollider>();
			_pan = GetComponent<PanGesture>();

			// One item's footprint is the collider size times _itemScale, and the gap is the step
			// minus that width, e.g. step 3 and width 2 give a gap of 1.
			_colliderSizeBase = new Vector2(_collider.size.x * _itemScale, _collider.size.y * _itemScale);
			_interCardSpace = _decal.x - _colliderSizeBase.x;
		}

		public void Open()
		{
			_cardsCenterWorldPos = transform.position;

			if( _itemZoomed == null )
			{
				// With no items the index is -1 and the list indexer throws.
				SetItemZoomed(_coverflowItems[_coverflowItems.Count - 1]);
				InitializeCoverflow();
			}
			else
			{
				SmoothOpen();
			}
		}

		public void Close()
		{
			foreach(GameObject item in _coverflowItems)
			{
				item.SetActive(false);
				transform.localPosition = Vector3.zero;
			}

			_itemZoomed = null;
			SetInteractable(false);
		}

		private void SmoothOpen()
		{
			Vector3 focusPos = ComputeCoverflowPositionToZoomedItem();

			for(int i = 0; i < _coverflowItems.Count; ++i)
			{
				GameObject item = _coverflowItems[i];
				Vector3 position = focusPos + ComputeElementLocalPosition(i);
				float distance = Mathf.Abs(_cardsCenterWorldPos.x - position.x);

				Hashtable ht = iTween.Hash("position", position, "time", _smoothOpeningTime);
				// Only the first item's tween gets the completion callback, so InitializeCoverflow
				// runs once after all equal-length tweens finish.
				if( i == 0 )
				{
					ht.Add("oncomplete", "InitializeCoverflow");
					ht.Add("oncompletetarget", gameObject);
				}

				iTween.MoveTo(item, ht);
				iTween.ScaleTo(item, ComputeScale(distance), _smoothOpeningTime);
			}

			iTween.MoveTo(gameObject, focusPos, _smoothOpeningTime);
		}

		public void AddItem(GameObject item)
		{
			_coverflowItems.Add(item);
		}

		public void RemoveItem(GameObject item)
		{
			_coverflowItems.Remove(item);
		}

		public void ArrangeItems()
		{
			for(int i = _coverflowItems.Count - 1; i >= 0; --i)
			{
				GameObject item = _coverflowItems[i];
				item.SetActive(true);
				item.transform.position = ComputeElementPosition(i);
			}

			ComputeMinPosX();
		}

		public void ZoomNearestItem()
		{
			ZoomNearestItem(0.5f);
		}

		public void SetItemZoomed(GameObject item)
		{
			_itemZoomed = item.transform;
		}

		public void SetInteractable(bool on)
		{
			_collider.enabled = on;
			_pan.enabled = on;

			if( on )
			{
				// Removing first keeps repeated enabling from subscribing a handler twice;
				// removing an absent handler does nothing.
				_pan.PanStarted -= PanStartedHandler;
				_pan.Panned -= PannedHandler;
				_pan.PanCompleted -= PanCompletedHandler;
				_pan.PanStarted += PanStartedHandler;
				_pan.Panned += PannedHandler;
				_pan.PanCompleted += PanCompletedHandler;
			}
			else
			{
				_pan.PanStarted -= PanStartedHandler;
				_pan.Panned -= PannedHandler;
				_pan.PanCompleted -= PanCompletedHandler;
			}

			foreach(GameObject item in _coverflowItems)
			{
				if( item.GetComponent<TouchScript.Gestures.TapGesture>() != null )
				{
					item.GetComponent<TouchScript.Gestures.TapGesture>().enabled = on;
				}
			}
		}

		public void ComputeCollider()
		{
			if( _coverflowItems.Count > 0 )
			{
				// Three items of width 2 with gap 1 give 2*3 + 1*2 = 8, centered midway between
				// the first and last items.
				float totalWidth = _colliderSizeBase.x*_coverflowItems.Count + _interCardSpace*(_coverflowItems.Count - 1);
				Vector3 center = (_coverflowItems[0].transform.localPosition + _coverflowItems[_coverflowItems.Count - 1].transform.localPosition)*0.5f;
				Vector3 size = new Vector3(totalWidth, _colliderSizeBase.y, 0.1f);
				_collider.center = center;
				_collider.size = size;
			}
		}

		private void InitializeCoverflow()
		{
			ArrangeItems();
			ComputeCollider();
			UpdateItemsScale();
			SetInteractable(true);
		}

		private void ZoomNearestItem(float time)
		{
			// onupdate rescales items on each tween step, and oncomplete calls OnCardZoomCompleted
			// on this object.
			Hashtable ht = iTween.Hash("position", ComputeCoverflowPositionToZoomedItem(), "time", time, "onupdate", "UpdateItemsScale", "oncomplete", "OnCardZoomCompleted", "oncompletetarget", gameObject);
			iTween.MoveTo(gameObject, ht);
		}

		private Vector3 ComputeCoverflowPositionToZoomedItem()
		{
			Vector3 position = transform.position;

			if( _itemZoomed != null )
			{
				// With 5 items, focus on index 1 and step x 2, x = center - 2*(5-1-1) = center -
				// 6, moving item 1 onto the center.
				position.x = _cardsCenterWorldPos.x - _decal.x*(_coverflowItems.Count - 1 - _coverflowItems.IndexOf(_itemZoomed.gameObject));
			}

			return position;
		}

		public Vector3 ComputeElementPosition(int elementIdx)
		{
			return transform.position + _decal*(_coverflowItems.Count - elementIdx - 1);
		}

		public Vector3 ComputeElementLocalPosition(int elementIdx)
		{
			return _decal*(_coverflowItems.Count - elementIdx - 1);
		}

		private void ComputeMinPosX()
		{
			// The pan clamp runs from this value to 0, e.g. 5 items with step x 2 give -8.
			_minPosX = -ComputeElementLocalPosition(0).x;
		}

		public void UpdateItemsScale()
		{
			foreach(GameObject item in _coverflowItems)
			{
				float distance = Mathf.Abs(_cardsCenterWorldPos.x - item.transform.position.x);
				item.transform.localScale = ComputeScale(distance);
			}
		}

		/// <summary>
		/// Scale goes linearly from _zoomedScale at distance 0 to _itemScale at _coverFlowDistance
		/// and stays _itemScale beyond it; distance 1 with range 4 gives factor 0.75.
		/// </summary>
		private Vector3 ComputeScale(float elementPosX)
		{
			float scale = _itemScale;

			if( elementPosX <= _coverFlowDistance )
			{
				float factor = (_coverFlowDistance - elementPosX)/_coverFlowDistance;
				scale = Mathf.Lerp(_itemScale, _zoomedScale, factor);
			}

			return new Vector3(scale, scale, scale);
		}

		private void ComputeNearestItem()
		{
			GameObject nearestItem = null;
			float minDistance = float.MaxValue;

			foreach(GameObject item in _coverflowItems)
			{
				float distance = Mathf.Abs(_cardsCenterWorldPos.x - item.transform.position.x);
				// The strict comparison keeps the earlier item on ties; with no items null reaches
				// SetItemZoomed, which throws.
				if( distance < minDistance )
				{
					minDistance = distance;
					nearestItem = item;
				}
			}

			SetItemZoomed(nearestItem);
		}

		private void OnCardZoomCompleted()
		{
			if( ItemZoomed != null )
			{
				ItemZoomed(_itemZoomed.gameObject);
			}
		}

		public void RegisterItemZoomedHandler(Action<GameObject> handler)
		{
			if( handler == null )
			{
				return;
			}

			ItemZoomed += handler;
		}

		private void PanStartedHandler(object sender, EventArgs e)
		{
			iTween.Stop(gameObject);
			// The focus is cleared so it is chosen again from where the drag ends.
			_itemZoomed = null;
		}

		private void PanCompletedHandler(object sender, EventArgs e)
		{
			ComputeNearestItem();
			ZoomNearestItem();
		}

		private void PannedHandler(object sender, EventArgs e)
		{
			Vector3 pos = transform.localPosition;
			// The drag moves only x, clamped so the row cannot slide past its first or last item.
			pos.x = Mathf.Clamp(pos.x + _pan.LocalDeltaPosition.x, _minPosX, 0f);
			transform.localPosition = pos;

			UpdateItemsScale();
		}

		/// <summary>
		/// Multiplies the scale, distance and step settings; the collider footprint and gap
		/// computed in Awake keep their values.
		/// </summary>
		public void ApplyScaleFactor(float factor)
		{
			_zoomedScale *= factor;
			_itemScale *= factor;
			_coverFlowDistance *= factor;
			_decal *= factor;
		}

		public void InitPositionOnCard(int cardIdx)
		{
			_itemZoomed = _coverflowItems[cardIdx].transform;
			// Snaps the row to the item at once, without tweening or rescaling.
			transform.position = ComputeCoverflowPositionToZoomedItem();
		}

		public void MoveToPositionAt(int idx)
		{
			SetItemZoomed(_coverflowItems[idx]);
			SmoothOpen();
		}
	}
}
