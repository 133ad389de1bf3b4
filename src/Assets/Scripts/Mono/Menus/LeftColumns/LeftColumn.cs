/*
 * Base for the menu's left columns, each holding a vertical ScrollRect. It gives subclasses scroll
 * helpers: reset to top, center on a child, and add or destroy content children. All of them work
 * from the content's child list, and positioning ignores inactive children.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Menus.LeftColumns
{
	public abstract class LeftColumn : MenuPartBase
	{
		#region UnityEditor variables

		//SCROLL VIEW
		[SerializeField] private ScrollRect _scrollRect;

		#endregion


		#region LeftColumn implementation

		/// <summary>
		/// Every Show starts the list scrolled to the top.
		/// </summary>
		public override void Show()
		{
			base.Show();
			SetScrollRectPositionToTop();
		}
		#endregion

		public RectTransform ScrollRectTransform
		{
			get { return _scrollRect.GetComponent<RectTransform>(); }
		}

		protected RectTransform ScrollRectContent
		{
			get { return _scrollRect.content; }
		}

		private int ActiveScrollRectContentChildCount
		{
			get
			{
				int activeChildrenCount = 0;

				for (int i = 0; i < ScrollRectContent.childCount; i++)
				{
					Transform scrollRectChild = ScrollRectContent.GetChild(i);

					if (scrollRectChild.gameObject.activeSelf)
					{
						activeChildrenCount++;
					}
				}

				return activeChildrenCount;
			}
		}


		protected void SetScrollRectPositionToTop()
		{
			SetScrollRectNormalizedPosition(1);
		}

		/// <summary>
		/// Uses the child's position among active children only. Example: 10 active children and an
		/// index of 5 give (10 - 5) / 10 = 0.5, while index 0 gives 1, the top.
		/// </summary>
		protected void SetScrollRectCenterToTransform(Transform child)
		{
			int count = ActiveScrollRectContentChildCount;

			int index = GetActiveSiblingIndexInScrollRectContent(child);

			float normalizedPos = (float)(count - index) / count;

			SetScrollRectNormalizedPosition(normalizedPos);
		}

		private int GetActiveSiblingIndexInScrollRectContent(Transform targetChild)
		{
			int newActiveSiblingIndex = 0;
			for (int i = 0; i < ScrollRectContent.childCount; i++)
			{
				Transform scrollRectChild = ScrollRectContent.GetChild(i);

				if (scrollRectChild.gameObject.activeSelf)
				{
					if (scrollRectChild == targetChild)
					{
						return newActiveSiblingIndex;
					}
					else
					{
						newActiveSiblingIndex++;
					}
				}
			}
			// If the child is not among the active ones, its raw sibling index is used instead.
			return targetChild.GetSiblingIndex();
		}

		protected void AddElementToScrollRect(Transform element)
		{
			element.SetParent(_scrollRect.content.transform);
			element.localScale = Vector3.one;
		}

		protected void ClearScrollRectContent()
		{
			while (_scrollRect.content.childCount > 0)
			{
				Transform child = _scrollRect.content.GetChild(0);
				// The child must be detached first because Destroy takes effect at the end of the
				// frame; otherwise it would still count, and the loop would never end.
				child.SetParent(null);
				Destroy(child.gameObject);
			}
		}

		private void SetScrollRectNormalizedPosition(float pos)
		{
			if (_scrollRect != null)
			{
				// In Unity, 1 is the top of the vertical scroll range and 0 is the bottom.
				_scrollRect.verticalNormalizedPosition = pos;
			}
		}
	}
}
