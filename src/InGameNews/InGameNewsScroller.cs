using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.IngameNews
{
	/// <summary>
	/// Scrolls the in-game news banners page by page
	/// </summary>
	[RequireComponent(typeof(ScrollRect))]
	public class InGameNewsScroller : MonoBehaviour, IPointerClickHandler
	{
		public event UnityAction OnScrolledToNewItem;
		public event UnityAction OnNewsItemClicked;

		[SerializeField] private float _scrollSpeed = 4f;

		private ScrollRect _scrollRect;
		private NewsScrollAnimationType _scrollAnimationType;
		private int _pagesToScroll;
		private int _currentNewsItem;
		private int _zigzagDirection = 1;
		private float _targetPosition;

		public NewsScrollAnimationType ScrollAnimationType
		{
			get { return _scrollAnimationType; }
			set { _scrollAnimationType = value; }
		}

		public int PagesToScroll
		{
			get { return _pagesToScroll; }
			set
			{
				_pagesToScroll = value;
				if (_currentNewsItem >= _pagesToScroll)
				{
					_currentNewsItem = 0;
				}
				UpdateTargetPosition(true);
			}
		}

		public int CurrentNewsItem
		{
			get { return _currentNewsItem; }
			set
			{
				_currentNewsItem = _pagesToScroll > 0 ? Mathf.Clamp(value, 0, _pagesToScroll - 1) : 0;
				UpdateTargetPosition(true);
			}
		}

		void Awake()
		{
			_scrollRect = GetComponent<ScrollRect>();
		}

		void Update()
		{
			if (_scrollRect == null)
			{
				return;
			}
			_scrollRect.horizontalNormalizedPosition = Mathf.Lerp(_scrollRect.horizontalNormalizedPosition, _targetPosition, Mathf.Clamp01(Time.deltaTime * _scrollSpeed));
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			var handler = OnNewsItemClicked;
			if (handler != null) handler();
		}

		public void ResetToStart()
		{
			_currentNewsItem = 0;
			_zigzagDirection = 1;
			UpdateTargetPosition(true);
		}

		public void MoveToNextPage()
		{
			if (_pagesToScroll <= 1)
			{
				return;
			}

			if (_scrollAnimationType == NewsScrollAnimationType.NEWSSCROLL_ANIMATE_CIRCULAR)
			{
				_currentNewsItem = (_currentNewsItem + 1) % _pagesToScroll;
			}
			else
			{
				if (_currentNewsItem + _zigzagDirection < 0 || _currentNewsItem + _zigzagDirection >= _pagesToScroll)
				{
					_zigzagDirection = -_zigzagDirection;
				}
				_currentNewsItem += _zigzagDirection;
			}
			ScrolledToNewItem();
		}

		public void MoveToPreviousPage()
		{
			if (_pagesToScroll <= 1)
			{
				return;
			}

			if (_scrollAnimationType == NewsScrollAnimationType.NEWSSCROLL_ANIMATE_CIRCULAR)
			{
				_currentNewsItem = (_currentNewsItem + _pagesToScroll - 1) % _pagesToScroll;
			}
			else if (_currentNewsItem > 0)
			{
				_currentNewsItem--;
			}
			ScrolledToNewItem();
		}

		private void ScrolledToNewItem()
		{
			UpdateTargetPosition(false);
			var handler = OnScrolledToNewItem;
			if (handler != null) handler();
		}

		// The content holds the news pages between two wrap-around copies: page i is at slot i + 1.
		private void UpdateTargetPosition(bool immediate)
		{
			_targetPosition = _pagesToScroll > 0 ? (float)(_currentNewsItem + 1) / (_pagesToScroll + 1) : 0f;
			if (immediate && _scrollRect != null)
			{
				_scrollRect.horizontalNormalizedPosition = _targetPosition;
			}
		}
	}
}
