/*
 * Scrolls a list of data rows through a small pool of recycled widgets. Init measures one widget
 * and the clipping panel, creates enough widgets to cover the panel plus two, and fills them from
 * dataList. Each Update takes how far _dragPanel moved since the last frame, or a step toward a
 * value picked on the scroll bar. It caps that step, clamps the summed dragPosition to the scroll
 * range and passes the offset to the DigitWidgetContainer. A widget leaving one edge gets the
 * neighbouring row and moves to the other end of contents, while SetDataList re-fits indices and
 * scrollLock marks too few rows to fill the pool.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Belvevik.Shared.Utility;

public class DigitScrollList : MonoBehaviour
{
    /// <summary>
    /// Raised from Update with this GameObject when a drag runs into the start (onBeginScroll) or
    /// the end (onEndScroll) of the scroll range.
    /// </summary>
    public UIEventListener.VoidDelegate onBeginScroll;
    public UIEventListener.VoidDelegate onEndScroll;
    public Direction ScrollDirection;
    
    /// <summary>
    /// The container receives the widgets in contents order plus _offsetPostion, and its UIPanel
    /// clip range is read in Init as the visible area.
    /// </summary>
    [SerializeField] DigitWidgetContainer _digitContainer;
    [SerializeField] UIDraggablePanel _dragPanel;
    [SerializeField] UIScrollBar _scrollBar;
    [SerializeField] string _widgetName;
    [SerializeField] BoxCollider _touchBoxCollider;
    [SerializeField] bool _initOnStart = false;
 
    /// <summary>
    /// The widget pool, kept sorted by position along ScrollDirection by ReOrderWidgets, so the
    /// first entry is the leftmost or topmost widget and the last is the trailing one.
    /// </summary>
    List<GameObject> contents = new List<GameObject>();
    /// <summary>
    /// One object[] per row; each widget holds an Index into this list, with -1 meaning it shows no
    /// row.
    /// </summary>
    List<object[]> dataList = new List<object[]>();
    Vector2 _panelSize;
    Vector2 _widgetSize;
    /// <summary>
    /// Drag panel position from the previous Update, so each frame only its change is applied.
    /// </summary>
    Vector3 _oldDragPosition = Vector3.zero;

    /// <summary>
    /// _offsetPostion is the total shift handed to the container; _relativeOffsetPostion is that
    /// shift wrapped into one panel size by Mathf.Repeat and decides when Update recycles a widget.
    /// </summary>
    public Vector3 _offsetPostion = Vector3.zero;
    public Vector3 _relativeOffsetPostion = Vector3.zero;

    bool lastScrollDirection;
    /// <summary>
    /// Scroll range, rows times widget size minus panel size; for example 20 rows of 100 in a 400
    /// panel give 1600.
    /// </summary>
    Vector3 maxSize;

    /// <summary>
    /// Summed scroll, kept in [-maxSize.x, 0] horizontally or [0, maxSize.y] vertically by Update.
    /// </summary>
    public Vector3 dragPosition;

    /// <summary>
    /// True while the rows do not fill the pool and spare widgets are hidden.
    /// </summary>
    bool scrollLock;
    /// <summary>
    /// Set by the scroll bar's onChange; while true, Update drives the scroll toward
    /// scrollBarGoToValue instead of following the drag panel.
    /// </summary>
    bool animatingForScrollBar;

    float scrollBarSize = -1;
    float scrollBarValue = -1;
    float scrollBarGoToValue = -1;

    bool isWeb;

    /// <summary>
    /// widgetCount is the pool size fixed in Init; visibleWidgetCount is how many of those widgets
    /// currently show rows.
    /// </summary>
    public int visibleWidgetCount;
    public int widgetCount;

    /// <summary>
    /// Time of the last frame with movement or a press, used to keep the scroll bar fading in for
    /// 0.2 s afterwards.
    /// </summary>
    float lastTouched = -1;
    float startTouch = -1;

    /// <summary>
    /// Current fade level of the scroll bar, from 0 to 1.
    /// </summary>
    float scrollBarAlpha = 0f;

    public DigitWidgetContainer GetContainer()
    {
        return _digitContainer;
    }

    public UIDraggablePanel GetDraggablePanel()
    {
        return _dragPanel;
    }

    public UIPanel GetClippingPanel()
    {
        // This is the same UIPanel whose clipRange Init reads as the panel size.
        return _digitContainer.gameObject.GetComponent<UIPanel>();
    }

    public BoxCollider GetTouchBoxCollider()
    {
        return _touchBoxCollider;
    }

    public string WidgetName
    {
        get { return _widgetName; }
        set { _widgetName = value; }
    }

    public List<GameObject> GetWidgetGameObjects()
    {
        return contents;
    }

    public void SetDataList(List<object[]> data)
    {
        // The list is kept by reference and ResizeData re-fits widget indices to the new row
        // count; before Init the pool is empty, so this only stores the rows Init will read.
        dataList = data;
        ResizeData();
    }

    public void UpdateElement(object[] data, int index)
    {
        // The list indexer throws for an index outside dataList; only widgets whose Index matches
        // are refreshed, and other widgets load the new row on their next SetData.
        dataList[index] = data;
        foreach( GameObject go in contents)
        {
            if(GetWidget(go).Index == index)
            {
                GetWidget(go).UpdateData(data);
            }
        }
    }

    GameObject CreateItem()
    {
        // Each new widget is initialized, added to the pool, and has every UIDragPanelContents
        // under it pointed at _dragPanel, so dragging a widget moves the shared panel.
        var item = Utilities.InstantiatePrefab(WidgetName);
        GetWidget(item).Init();
        contents.Add(item);

        var dragHandlers = item.GetComponentsInChildren<UIDragPanelContents>();
        foreach (var handle in dragHandlers)
        {
            handle.draggablePanel = _dragPanel;
        }

        // Named by its 1-based pool position, so the third widget created is named "3".
        item.name = contents.Count.ToString();
        return item;
    }

    public void DragContentSetActive(bool active)
    {
        foreach (GameObject content in contents)
        {
            var dragHandlers = content.GetComponentsInChildren<UIDragPanelContents>();
            foreach (var handle in dragHandlers)
            {
                // Clearing draggablePanel unlinks drags on the widgets from the panel; passing
                // true links them again.
                handle.draggablePanel = active ? _dragPanel : null; 
            }
        }
    }

    /// <summary>
    /// Forces a reposition.
    /// </summary>
    public void ForceReposition()
    {
        // Passing the pool size, capped at the data rows, resets every widget to its starting slot,
        // so the panel starts again from the top of the data.
        EnableScrollLock(widgetCount, Mathf.Min(widgetCount, dataList.Count));

        var max = Mathf.Min(widgetCount, dataList.Count);

        for (int i = 0; i < max; i++)
        {
            GetWidget(contents[i]).Index = i;
        }
    }

    private void EnableScrollLock(int prevCount, int newCount)
    {
        // Resets the list to its top: offsets and dragPosition go to zero, and _oldDragPosition
        // takes the panel's current position so the next Update sees no movement from before the
        // reset.
        visibleWidgetCount = newCount;
        scrollLock = true;

        _oldDragPosition = _dragPanel.transform.localPosition;

        _offsetPostion = Vector3.zero;
        _relativeOffsetPostion = Vector3.zero;
        dragPosition = Vector3.zero;

        for (int i = 0; i < widgetCount; i++)
        {
            // Small staggered positions (0,0), (1,-1), (2,-2) and so on make ReOrderWidgets keep
            // pool order, since it sorts by x ascending or by y descending.
            contents[i].transform.localPosition = new Vector3(i, -i,0);

            // Slot 0 shows no row, slots 1 to newCount show rows 0 to newCount-1, and the rest are
            // hidden; newCount 3 in a pool of 6 gives indices -1, 0, 1, 2, -1, -1.
            if (i == 0)
            {
                GetWidget(contents[i]).Index = -1;
            }
            else if (i <= newCount)
            {
                GetWidget(contents[i]).Index = i - 1;
                GetWidget(contents[i]).SetData(dataList[i - 1]);
                contents[i].gameObject.SetActive(true);
            }
            else
            {
                GetWidget(contents[i]).Index = -1;
                contents[i].gameObject.SetActive(false);
            }


        }

        ReOrderWidgets();
        
        // Recomputed because the row count may have changed since Init.
        maxSize = ((float)dataList.Count * new Vector3(_widgetSize.x, _widgetSize.y)) - new Vector3(_panelSize.x, _panelSize.y);


        // Same one-widget offset as Init, applied again because the reset above zeroed it.
        if (ScrollDirection == Direction.Horizontal)
        {
            _offsetPostion = new Vector3(-_widgetSize.x, 0, 0); //Offset
        }
        else if (ScrollDirection == Direction.Vertical)
        {
            _offsetPostion = new Vector3(0, _widgetSize.y, 0);
        }

        _digitContainer.Offset = _offsetPostion;
    }

    /// <summary>
    /// Resizes the data if need be.
    /// </summary>
    private void ResizeData()
    {
        // Get max index
        int maxIndex = -1;
	    foreach (GameObject go in contents)
	    {
            if (maxIndex < GetWidget(go).Index)
	        {
                maxIndex = GetWidget(go).Index;
	        }
	    }

		// Scroll lock enabled means that we are already using the smaller number
		// of widgets.
        if (scrollLock)
        {
            // Locked but rows now exceed the shown count: refill from the top with up to
            // widgetCount rows, and unlock once rows exceed widgetCount-2. With a pool of 6,
            // growing from 3 to 5 rows calls EnableScrollLock(3, 5) and unlocks, since 5 > 4;
            // growing to 4 stays locked.
            if (visibleWidgetCount < dataList.Count)
            {
                var oldCount = visibleWidgetCount;
                var newCount = Mathf.Min(dataList.Count, widgetCount);

                EnableScrollLock(oldCount, newCount);

                if (dataList.Count > widgetCount - 2)
                {
                    scrollLock = false;
                }

                return;
            }
        }
        else 
        {
            // Unlocked but rows dropped below widgetCount-2: reset to the top and lock, showing
            // min(rows, visibleWidgetCount) widgets.
            if (dataList.Count < widgetCount - 2)
            {
                var oldCount = visibleWidgetCount;
                var newCount = Mathf.Min(dataList.Count, visibleWidgetCount);
                EnableScrollLock(oldCount, newCount);
                return;
            }
        }

        // A widget still showing a row that no longer exists restarts the list from the top,
        // unlocking again when rows exceed widgetCount-2.
        bool doneBeforeEnd = maxIndex >= dataList.Count;

        if (doneBeforeEnd)
        {
            var oldCount = visibleWidgetCount;
            var newCount = Mathf.Min(dataList.Count, widgetCount);
            EnableScrollLock(oldCount, newCount);

            if (dataList.Count > widgetCount - 2)
            {
                scrollLock = false;
            }
            return;
        }

        // In the remaining case every shown index is still valid, so widgets keep their places and
        // only reload data; maxSize follows the new count.
        maxSize = ((float)dataList.Count * new Vector3(_widgetSize.x, _widgetSize.y)) - new Vector3(_panelSize.x, _panelSize.y);


        // Make sure we are not getting:
        // (a) indices outside of the datalist
        // OR
        // (b) same index assigned to two widgets
        if (dataList.Count > 0)
        {
            int lastEditedIndex = -1;
            int tmpLast = -1;

            foreach (GameObject go in contents)
            {
                var index = GetWidget(go).Index;
                if (index == -1)
                    continue;

				// inter widget distance < widget size
                if (go.transform.localPosition.x <= _widgetSize.x && ScrollDirection == Direction.Horizontal)
                {
                    if (index > -1)
                        GetWidget(go).SetData(dataList[index]);

                    continue;
                }

				// inter widget distance < widget size
                if (go.transform.localPosition.y >= _widgetSize.y && ScrollDirection == Direction.Vertical)
                {
                    if (index > -1)
                        GetWidget(go).SetData(dataList[index]);

                    continue;
                }

                int idx = index;
                index = Utilities.Clamp<int>(index, 0, dataList.Count-1);

    			// (b)
                if (idx >= 0 && (lastEditedIndex == index || tmpLast > 0))
                {
                    if (tmpLast == -1)
                        tmpLast = lastEditedIndex + 1;
                    else
                        tmpLast++;

                    index = tmpLast;

                    index = Utilities.Clamp<int>(index, 0, dataList.Count - 1);
                }

                // Set our new index. 
                GetWidget(go).Index = index;

                // It is somehow valid.
                if (index > -1)
                    GetWidget(go).SetData(dataList[index]);

                // Keep track of our index.
                lastEditedIndex = index;


            }


        }
    }

    void Start()
    {
        // With _initOnStart unset, Init has to be called explicitly, since nothing else in this
        // class calls it.
        if (_initOnStart) Init();
    }

    public void Init()
    {
        // The container is told the axis before any widgets are added to it.
        _digitContainer.Horizontal = (ScrollDirection == Direction.Horizontal);

        // The first widget is both a pool member and the sample used to measure widget size.
        var tmp = CreateItem();


        UIPanel panel = tmp.GetComponent<UIPanel>();
        Transform t = tmp.transform;

        Bounds b;

        // Widget size comes, in order of preference, from the widget's own clipping UIPanel range
        // (centre x,y and size z,w), a DigitWidgetContainerBounds rect, or NGUI's computed bounds
        // of its child widgets.
        if (panel != null && panel.clipping != UIDrawCall.Clipping.None)
        {
			/*
			 * The above step creates an instance, and consequently initializes a
			 * UIPanel. Here we utilize that functionality in order to store bounds
			 * for later use in visibilitly toggling.
			 */

            b = new Bounds(new Vector3(panel.clipRange.x, panel.clipRange.y, 0), new Vector3(panel.clipRange.z, panel.clipRange.w));
        }
        // Cheesy hack to get around the issue of the profile bounds not scaling down the children scale.
        else if (tmp.GetComponent<DigitWidgetContainerBounds>() != null)
        {
            b = new Bounds(new Vector3(tmp.GetComponent<DigitWidgetContainerBounds>().Extents.center.x, tmp.GetComponent<DigitWidgetContainerBounds>().Extents.center.y), new Vector3(tmp.GetComponent<DigitWidgetContainerBounds>().Extents.width, tmp.GetComponent<DigitWidgetContainerBounds>().Extents.height));
        }
        else
        {
            b = NGUIMath.CalculateRelativeWidgetBounds(t);
        }

        _widgetSize = new Vector2(b.size.x, b.size.y);

        var panel2 = _digitContainer.GetComponent<UIPanel>();
        // The container's clip range is the visible area; clipRange (0, 0, 400, 400) gives a 400
        // by 400 panel.
        Bounds panelBounds = new Bounds(new Vector3(panel2.clipRange.x, panel2.clipRange.y, 0), new Vector3(panel2.clipRange.z, panel2.clipRange.w));

        _panelSize = new Vector3(panelBounds.size.x, panelBounds.size.y);

        maxSize = (((float)dataList.Count * b.size) - (new Vector3(_panelSize.x, _panelSize.y)));


        if (ScrollDirection == Direction.Horizontal)
        {
            // Pool size covers the panel plus two widgets; a 400 panel with 100-wide widgets gives
            // ceil(4)+2 = 6, and a 350 panel also gives ceil(3.5)+2 = 6.
            visibleWidgetCount = Mathf.CeilToInt(panelBounds.size.x / b.size.x) + 2;
            _offsetPostion = new Vector3(-b.size.x, 0, 0); //Offset
        }
        else if (ScrollDirection == Direction.Vertical)
        {
            visibleWidgetCount = Mathf.CeilToInt(panelBounds.size.y / b.size.y) + 2;
            _offsetPostion = new Vector3(0, b.size.y, 0);   //Offset to bring this in from the top
        }

        // cached for later use
        widgetCount = visibleWidgetCount;
        // Drops to the row count when rows are fewer, such as 3 rows with a pool of 6.
        visibleWidgetCount = Mathf.Min(dataList.Count, visibleWidgetCount);

		// Runs to widgetCount-1 because the sample widget is already in contents.
		for( int i = 0; i < widgetCount-1; i++ )
        {
            CreateItem();
        }

        // Fewer rows than pool widgets starts the list locked.
        if (widgetCount == visibleWidgetCount)
        {
            scrollLock = false;
        }
        else
        {
            scrollLock = true;
        }

        if (widgetCount != visibleWidgetCount)
        {
            // Same slot layout as EnableScrollLock, minus the repositioning: slot 0 and slots past
            // the row count get -1, and those past the count are hidden.
            for (int i = 0; i < widgetCount; i++)
            {
                if (i == 0)
                {
                    GetWidget(contents[i]).Index = -1;
                }
                else if (i <= visibleWidgetCount)
                {
                    GetWidget(contents[i]).Index = i - 1;
                    GetWidget(contents[i]).SetData(dataList[i - 1]);
                }
                else
                {
                    GetWidget(contents[i]).Index = -1;
                    contents[i].gameObject.SetActive(false);
                }
            }
        }
        else
        {
            // With a full pool, widgets 1 to visibleWidgetCount-1 get rows 0 upward; contents[0]
            // and the last widget are not assigned here.
            for (int i = 1; i < visibleWidgetCount; i++)
            {
                GetWidget(contents[i]).Index = i - 1;
                GetWidget(contents[i]).SetData(dataList[i - 1]);
            }
        }

        _digitContainer.AddWidgetsInOrder(contents);
        _digitContainer.Offset = _offsetPostion;


        if (_scrollBar != null)
        {
            // Outside the web player the bar starts invisible and its colliders stay off, so
            // Update only fades it in while scrolling.
            isWeb = Application.isWebPlayer;

            if (!isWeb)
            {
                _scrollBar.foreground.alpha = 0;
                _scrollBar.background.alpha = 0;
                _scrollBar.foreground.collider.enabled = false;
                _scrollBar.background.collider.enabled = false;
            }

            // Update writes its own position into the bar each frame, so only a value different
            // from the last one written starts the animated scroll toward it.
            _scrollBar.onChange += (sb) =>
                {
                    if (scrollBarValue != sb.scrollValue)
                    {
                        animatingForScrollBar = true;
                        scrollBarGoToValue = sb.scrollValue;
                        return;
                    }
                };
        }
    }

    void ReOrderWidgets()
    {
        // Sorts the pool by position along the axis, x ascending or y descending, and re-registers
        // it with the container in that order; it runs after a widget is parked at a far position
        // so that widget lands at the right end.
        if (ScrollDirection == Direction.Horizontal)
        {
            contents.Sort((x,y) => x.transform.localPosition.x.CompareTo(y.transform.localPosition.x));
        }

        if (ScrollDirection == Direction.Vertical)
        {
            contents.Sort((x, y) => y.transform.localPosition.y.CompareTo(x.transform.localPosition.y));
        }

        _digitContainer.ClearWidgets();
        _digitContainer.AddWidgetsInOrder(contents);
    }

    private void ClampDiff(ref Vector3 diff)
    {
        // Caps per-frame movement at half a widget on each axis; with 100-wide widgets a 180 jump
        // becomes 50, so a frame never moves further than the single widget each recycle step in
        // Update can move.
        var factor = 0.5f;
        if (diff.x > _widgetSize.x * factor)
        {
            diff.x = _widgetSize.x * factor;
        }

        if (diff.x < -_widgetSize.x * factor)
        {
            diff.x = -_widgetSize.x * factor;
        }

        if (diff.y > _widgetSize.y * factor)
        {
            diff.y = _widgetSize.y * factor;
        }

        if (diff.y < -_widgetSize.y * factor)
        {
            diff.y = -_widgetSize.y * factor;
        }
    }

    IDigitScrollWidget GetWidget(GameObject go)
    {
        // Returns null when the object has no IDigitScrollWidget component, and looks it up again
        // on every call.
        return go.GetComponent(typeof(IDigitScrollWidget)) as IDigitScrollWidget;
    }

    void Update()
    {
        // Only the drag panel's change since last frame is used, not its absolute position.
        var currentDragPosition = _dragPanel.transform.localPosition;
        var diff = currentDragPosition - _oldDragPosition;
        _oldDragPosition = currentDragPosition;

        if (animatingForScrollBar)
        {
            var targetValue = 0.0f;
            var textureScrollValue = 0.0f;

            // targetValue is the current position as 0 to 1, and textureScrollValue is one widget
            // as a share of maxSize, such as 100/1600 = 0.0625.
            if (ScrollDirection == Direction.Horizontal)
            {
                targetValue = Mathf.Clamp01(-dragPosition.x / maxSize.x);
                textureScrollValue = Mathf.Abs(_widgetSize.x / maxSize.x);
            }
            else
            {
                targetValue = Mathf.Clamp01(dragPosition.y / maxSize.y);
                textureScrollValue = Mathf.Abs(_widgetSize.y / maxSize.y);
            }

            var diffScrollValue = Mathf.Abs(targetValue - scrollBarGoToValue);
            // Moving toward a smaller value needs a positive x step horizontally, since
            // dragPosition.x heads back to 0, and a negative y step vertically, hence the sign
            // flip.
            var dirModifier = (targetValue > scrollBarGoToValue ? 1f : -1f) * (ScrollDirection == Direction.Vertical ? -1f : 1f);
            // The step is 100 units on each axis times LinearMap of the remaining distance;
            // ClampDiff below still caps it at half a widget.
            diff = (new Vector3(100, 100, 100) * dirModifier) * Utilities.LinearMap(diffScrollValue, textureScrollValue * 2, 0f, 1f, 0.1f);

            // The threshold is 0.01 for any remaining distance under 0.2 and smaller above it, so
            // the animation stops within 0.01 of the target: 0.005 stops, 0.05 continues.
            if (diffScrollValue < 0.002f / Mathf.Clamp(diffScrollValue, 0.2f, 1f))
            {
                animatingForScrollBar = false;
            }
        }

        if (!isWeb && _scrollBar != null )
        {
            // Fades in at 3 per second, about a third of a second to full, while moving or
            // pressed, keeps fading in for 0.2 s after the last touch, then fades out at the same
            // rate.
            if (diff.sqrMagnitude > float.Epsilon || _dragPanel.pressed)
            {
                lastTouched = Time.time;
                scrollBarAlpha = Mathf.Clamp01(scrollBarAlpha + Time.deltaTime * 3f);
            }
            else
            {
                if (lastTouched + 0.2f < Time.time)
                {
                    scrollBarAlpha = Mathf.Clamp01(scrollBarAlpha - Time.deltaTime * 3f);
                }
                else
                {
                    scrollBarAlpha = Mathf.Clamp01(scrollBarAlpha + Time.deltaTime * 3f);
                }
            }

            _scrollBar.foreground.alpha = scrollBarAlpha;
            _scrollBar.background.alpha = scrollBarAlpha;
        }

        ClampDiff(ref diff);
        // dragPosition gathers all movement and is clamped below, where diff is trimmed by the
        // same overshoot so content stops exactly at the edge.
        dragPosition += diff;

      
        
        // Clamping Code


        

        if (ScrollDirection == Direction.Horizontal)
        {
            // The direction is read before the clamp below trims diff.
            var distanceScrolledRight = diff.x < 0;

            if (_scrollBar != null && !animatingForScrollBar)
            {
                // The bar shows only when panel/maxSize < 1; a 400 panel with maxSize 1600 gives a
                // bar size of 0.25, and dragPosition.x -800 gives a value of 0.5.
                _scrollBar.gameObject.SetActive(Mathf.Abs(_panelSize.x / maxSize.x) < 1);
                scrollBarSize = Mathf.Abs(_panelSize.x / maxSize.x);
                scrollBarValue = Mathf.Clamp01(-dragPosition.x / maxSize.x);
                _scrollBar.scrollValue = scrollBarValue;
                _scrollBar.barSize = scrollBarSize;
            }

            // With maxSize.x 1600, dragPosition.x -1590 plus diff.x -20 gives -1610, an overshoot
            // of -10, so dragPosition becomes -1600, diff.x becomes -10 and onEndScroll fires. A
            // further -20 next frame leaves diff.x at 0, so the event fires only on the frame the
            // edge is reached.
            if (dragPosition.x < -maxSize.x)
            {
                var restorePos = dragPosition + maxSize;
                dragPosition = -maxSize;
                diff -= restorePos;
                _dragPanel.currentMomentum = Vector3.zero;

                if (Mathf.Approximately(diff.x, 0) == false && distanceScrolledRight && onEndScroll != null)
                {
                    onEndScroll(this.gameObject);
                }

                lastScrollDirection = true;
            }

            // Mirrors the end case with 0 as the limit, firing onBeginScroll when non-negative
            // movement reaches it.
            if (dragPosition.x > 0)
            {
                var restorePos = dragPosition;
                dragPosition = Vector3.zero;
                diff -= restorePos;
                _dragPanel.currentMomentum = Vector3.zero;

                if (Mathf.Approximately(diff.x, 0) == false && distanceScrolledRight == false && onBeginScroll != null)
                {
                    onBeginScroll(this.gameObject);
                }

                lastScrollDirection = false;
            }

            // Re-stagger widgets.
            // RIGHT to LEFT
            if (_relativeOffsetPostion.x > _panelSize.x - _widgetSize.x && diff.x > 0)
            {
                
                // Moving right with the last widget past the panel's right edge: it takes the row
                // before the first widget's (clamped to 0) and is parked at x -4000 so
                // ReOrderWidgets sorts it to the front, and the offset moves back one widget width
                // to match.
                if (contents[contents.Count-1].transform.localPosition.x > _panelSize.x)
                {
                    var newIndex = Utilities.Clamp<int>(GetWidget(contents[0]).Index - 1, 0, dataList.Count - 1);
                    GetWidget(contents[contents.Count-1]).Index = newIndex;
                    GetWidget(contents[contents.Count-1]).SetData(dataList[newIndex]);
                    contents[contents.Count - 1].transform.localPosition = new Vector3(-4000, 0, 0);
                    ReOrderWidgets();
                    _offsetPostion -= new Vector3(_widgetSize.x, 0, 0);
                }
            }
            // LEFT to RIGHT
            if (_relativeOffsetPostion.x < _panelSize.x - ( _widgetSize.x * 2) && diff.x < 0)
            {
                // Moving left: the first widget takes the row after the last widget's, capped at
                // the last row, and goes to x 4000 so it sorts to the end.
                if (contents[0].transform.localPosition.x <  _panelSize.x )
                {
                    var newIndex = Utilities.Clamp<int>(GetWidget(contents[contents.Count-1]).Index + 1, 0, dataList.Count - 1);
                    GetWidget(contents[0]).Index = newIndex;
                    GetWidget(contents[0]).SetData(dataList[newIndex]);
                    contents[0].transform.localPosition = new Vector3(4000, 0, 0);
                    ReOrderWidgets();
                    _offsetPostion += new Vector3(_widgetSize.x, 0, 0);

                    
                }
            }
        }

        if (ScrollDirection == Direction.Vertical)
        {
            if (_scrollBar != null && !animatingForScrollBar)
            {
                // The value is dragPosition.y/maxSize.y because vertical dragPosition runs from 0
                // up to maxSize.y.
                _scrollBar.gameObject.SetActive(Mathf.Abs(_panelSize.y / maxSize.y) < 1);
                scrollBarSize = Mathf.Abs(_panelSize.y / maxSize.y);
                scrollBarValue = Mathf.Clamp01(dragPosition.y / maxSize.y);
                _scrollBar.scrollValue = scrollBarValue;
                _scrollBar.barSize = scrollBarSize;
            }
            var moveDown = diff.y > 0;

            // Vertical clamping is skipped on frames without movement, and its events fire on
            // every moving frame that pushes past a limit, not only the first.
            if (!Mathf.Approximately(diff.y, 0))
            {
                if (dragPosition.y > maxSize.y)
                {
                    var restorePos = dragPosition - maxSize;
                    dragPosition = maxSize;
                    diff -= restorePos;
                    _dragPanel.currentMomentum = Vector3.zero;

                    if (moveDown && onEndScroll != null)
                    {
                        onEndScroll(this.gameObject);
                    }

                    lastScrollDirection = true;
                }

                if (dragPosition.y < 0)
                {
                    var restorePos = dragPosition;
                    dragPosition = Vector3.zero;
                    diff -= restorePos;
                    _dragPanel.currentMomentum = Vector3.zero;

                    if (moveDown == false && onBeginScroll != null)
                    {
                        onBeginScroll(this.gameObject);
                    }


                    lastScrollDirection = false;
                }
            }
            // Re-stagger widgets.
            // UP TO DOWN
            if (_relativeOffsetPostion.y > _widgetSize.y && diff.y > 0)
            {

                // Scrolling up with the top widget more than a widget height above: it takes the
                // row after the bottom widget's and is parked at y -4000, so the descending sort
                // puts it last.
                if (contents[0].transform.localPosition.y > _widgetSize.y)
                {
                    var oldIndex = GetWidget(contents[contents.Count - 1]).Index;
                    var newIndex = Utilities.Clamp<int>(oldIndex + 1, 0, dataList.Count - 1);
                    GetWidget(contents[0]).Index = newIndex;
                    GetWidget(contents[0]).SetData(dataList[newIndex]);
                    contents[0].transform.localPosition = new Vector3(0, -4000, 0);
                    ReOrderWidgets();
                    _offsetPostion -= new Vector3(0, _widgetSize.y, 0);
                }
            }
            // DOWN TO UP
            if (_relativeOffsetPostion.y < _widgetSize.y && diff.y < 0)
            {
                // Scrolling down with the bottom widget below the panel's lower edge: it takes the
                // row before the top widget's and goes to y 4000, first in the sort.
                if (contents[contents.Count - 1].transform.localPosition.y < -_panelSize.y)
                {
                    var oldIndex = GetWidget(contents[0]).Index;
                    var newIndex = Utilities.Clamp<int>(oldIndex - 1, 0, dataList.Count - 1);
                    GetWidget(contents[contents.Count - 1]).Index = newIndex;
                    GetWidget(contents[contents.Count - 1]).SetData(dataList[newIndex]);
                    contents[contents.Count - 1].transform.localPosition = new Vector3(0, 4000, 0);
                    ReOrderWidgets();
                    _offsetPostion += new Vector3(0, _widgetSize.y, 0);
                }
            }
        }

        _offsetPostion += diff;
        // Repeat wraps the offset into one panel size, so x -250 in a 400 panel gives 150.
        _relativeOffsetPostion = new Vector3(Mathf.Repeat(_offsetPostion.x, _panelSize.x), Mathf.Repeat(_offsetPostion.y, _panelSize.y), 0);

        _digitContainer.Offset = _offsetPostion;
    }

    public void GetVisibleIndices(List<int> indicesList)
    {
        // Lists every pool widget's Index in contents order, including -1 for the empty and hidden
        // ones.
        indicesList.Clear();
        foreach (GameObject go in contents) {
            indicesList.Add(GetWidget(go).Index);
        }
    }

    public enum Direction
    {
        Horizontal,
        Vertical
    }
}
