/*
 * Builds a centred horizontal row of progress items from a prefab, places the row near the top or
 * bottom of the screen, and marks a leading share of the items as filled. DrawProgressItems must
 * run first: it clears the children, creates and positions the items, and resets the marked count.
 * FillProgress does nothing until that has happened, and it compares against the previous count so
 * that only newly reached items play their fill animation.
 */
using Assets.FenvilorLib.Unity3D.StandardClassesExtended;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.ProgressTools
{
  public class ProgressBar : MonoBehaviour
  {
				public int ItemsCount;
  			public int ItemDepth = 36;
				public float XItemOffset = .17f;
				public float YScreenOffset = .02f;

    		public ProgressBarLayout Layout;
        public ProgressItemBase ProgressItemPrefab;

        private ProgressItemBase[] _progressItems;
        /// <summary>
        /// Number of leading items filled by the last FillProgress call; items at or past this
        /// index count as new.
        /// </summary>
        private ushort _itemsAlreadyMarked;

        public void DrawProgressItems()
        {
          gameObject.RemoveAllChild();

          // A zero or negative count logs an error after the existing children have already been
          // removed.
          if (ItemsCount <= 0)
          {
            Debug.LogError("ProgressBar: incorrect ItemsCount", gameObject);
            return;
          }

          InitItems();
          LayoutItems();
          LayoutProgressBar();

					_itemsAlreadyMarked = 0;
        }

		    /// <summary>
		    /// The start position uses the first item's width times (1 + XItemOffset), and each
		    /// step then uses that item's own width. For example, three items 100 wide with an
		    /// offset of 0.17 give a step of 117 and x positions of −117, 0 and 117.
		    /// </summary>
		    private void LayoutItems()
		    {
			    var itemWidth = _progressItems[0].GetWidth() * (1 + XItemOffset);
					var currentXLeftBoundary = -.5f * itemWidth * (ItemsCount - 1);

          foreach (var progressItem in _progressItems)
          {
            progressItem.transform.localPosition = new Vector3(currentXLeftBoundary, GetItemYPosition(progressItem));
						currentXLeftBoundary += progressItem.GetWidth() * (1 + XItemOffset);
          }
        }

        private void InitItems()
        {
					_progressItems = new ProgressItemBase[ItemsCount];

          for (var i = 0; i < ItemsCount; i++)
          {
            var progressItem = Instantiate(ProgressItemPrefab) as ProgressItemBase;
            progressItem.transform.parent = gameObject.transform;
            progressItem.transform.localScale = Vector3.one;
            progressItem.SetEmpty();
			      progressItem.Depth = ItemDepth;
            _progressItems[i] = progressItem;
          }
        }

				/// <summary>
				/// Converts a screen-space y (at x 0) through the main camera into the parent's
				/// local space and puts the bar at local x 0; this needs Camera.main and a parent
				/// transform.
				/// </summary>
				private void LayoutProgressBar()
    		{
					var yLocalPosition = transform.parent.InverseTransformPoint(Camera.main.ScreenToWorldPoint(new Vector3(0, GetYPosition))).y;
					transform.localPosition = new Vector3(0, yLocalPosition);
				}

				/// <summary>
				/// Screen y in pixels: YScreenOffset is a fraction of the screen height, measured
				/// down from the top or up from the bottom; any other layout uses 0.
				/// </summary>
				private float GetYPosition
				{
					get
					{
						switch (Layout)
						{
							case ProgressBarLayout.TopOfScreen:
								return Screen.height - Screen.height * YScreenOffset;
							case ProgressBarLayout.BottomOfScreen:
								return Screen.height * YScreenOffset;
							default:
								return 0;
						}
					}
				}

		  /// <summary>
		  /// Shifts each item by half its height toward the inside of the screen, downward for the
		  /// top layout and upward for the bottom one, so the item's edge rather than its centre
		  /// lines up with the bar's y.
		  /// </summary>
		  private float GetItemYPosition(ProgressItemBase item)
		  {
			  float yOffset;

			  switch (Layout)
			  {
					case ProgressBarLayout.TopOfScreen:
					  yOffset = -.5f;
					  break;
					case ProgressBarLayout.BottomOfScreen:
					  yOffset = .5f;
					  break;
					default:
					  yOffset = 0;
					  break;
			  }

			  return yOffset * item.GetHeight();
		  }

	    /// <summary>
	    /// progress is a fraction of all items and is floored, so 5 items at 0.5 mark 2. Previously
	    /// marked items are set filled without animation, newly reached ones animate unless
	    /// animateNewItems is false, and the rest are emptied. Returns early while the object is
	    /// inactive, leaving the stored count unchanged.
	    /// </summary>
	    public void FillProgress(float progress, bool animateNewItems = true)
	    {
		    if (_progressItems == null || !gameObject.activeSelf)
			    return;

	      var markedItemsCount = (ushort)Mathf.Floor(_progressItems.Length * progress);

        for (var i = 0; i < _itemsAlreadyMarked; i++)
          _progressItems[i].SetFill();

        for (var i = _itemsAlreadyMarked; i < markedItemsCount; i++)
        {
          if (animateNewItems)
            _progressItems[i].AnimateFill();
          else
            _progressItems[i].SetFill();
        }

        for (var i = markedItemsCount; i < _progressItems.Length; i++)
          _progressItems[i].SetEmpty();

		    _itemsAlreadyMarked = markedItemsCount;
	    }

		/// <summary>
		/// Converts an item count into the fraction form; ItemsCount must be non-zero.
		/// </summary>
		public void FillProgress(int markedItems, bool animateNewItems = true)
		{
			FillProgress((float)markedItems / ItemsCount, animateNewItems);
		}

		public void DestroyProgress()
    {
      gameObject.RemoveAllChild();
    }
  }
}
