/*
 * Shows a long list inside a fixed area by recycling a small pool of clones of a prototype child,
 * not one clip per item. Init must run first, after prototypeName (or the prototype) and both
 * delegates are set: it measures bounds, builds the pool and subscribes to press and per-frame
 * events. While the pointer is held, each frame turns pointer movement into scrollProgress.
 * RefreshValues then splits that progress into a first visible index and a sub-item offset,
 * repositions the pool, and asks popDelegate to fill items only when the first index changes.
 * Clear removes the clones and listeners so Init can run again.
 */
using System;
using pumpkin.swf;
using pumpkin.display;
using pumpkin.geom;
using pumpkin.events;
using UnityEngine;
using System.Collections.Generic;

public class SWFScrollArea : MovieClip
{
    public enum ScrollType
    {
        Horizontal,
        Vertical
    }

    public delegate int ItemCount();
    public delegate void PopulateValues(int index, MovieClip item);
    
    /// <summary>
    /// Child name looked up in Init only when no prototype clip is held yet.
    /// </summary>
    public string prototypeName;
    /// <summary>
    /// Called as (list index, pool clip) to fill a clone with that item's data; must be set before
    /// Init, which calls it.
    /// </summary>
    public SWFScrollArea.PopulateValues popDelegate;
    /// <summary>
    /// Queried on every refresh and positioning pass, so it must be set before Init and may return
    /// a changing count.
    /// </summary>
    public SWFScrollArea.ItemCount itemCount;
    public float decelerationRate = 0.1f;
    public SWFScrollArea.ScrollType scrollType = SWFScrollArea.ScrollType.Vertical;

    /// <summary>
    /// Clones laid out in display order; slot i shows item topIndex + i.
    /// </summary>
    private List<MovieClip> scrollableItemPool;
    private Rectangle areaBounds;
    private float visibleAreaInervalSize;
    /// <summary>
    /// Remainder of scrollProgress within one item; keeps the sign of scrollProgress because C# %
    /// does, so it is negative when scrolling horizontally.
    /// </summary>
    private float offset;
    private int topIndex;
    /// <summary>
    /// Index that was last populated, compared against topIndex so scrolling within one item does
    /// not repopulate the clones.
    /// </summary>
    private int lastRefreshedTopIndex;
    /// <summary>
    /// Vertical scrolling keeps this in [0, maxProgress]; horizontal scrolling keeps it in
    /// [-maxProgress, 0].
    /// </summary>
    private float scrollProgress;
    private float maxProgress;
    private bool isInitialized;
    private MovieClip prototype;
    private Vector2 lastTouchPosition;
    private Camera uiCamera;
    private bool underTouchControl;
    /// <summary>
    /// Name prefix that SwfScreen uses to detect scroll areas while walking a SWF.
    /// </summary>
    public const string CLASS_PREFIX = "scrollArea";

    public SWFScrollArea()
        : base()
    {
    }

    public SWFScrollArea(string uri)
        : base(uri)
    {
    }
    
    public Rectangle prototypeBounds { get; private set; }

    public void Init()
    {
        this.offset = 0f;
        this.topIndex = 0;
        this.scrollProgress = 0f;
        this.addEventListener(MouseEvent.MOUSE_DOWN, this.touchedEnter);
        this.addEventListener(CEvent.ENTER_FRAME, this.updateLoop);
        if (this.prototype == null)
            this.prototype = this.getChildByName<MovieClip>(this.prototypeName);
        // Bounds must be read before maxProgress is computed, because calculateMaxProgress reads
        // areaBounds and prototypeBounds.
        this.areaBounds = this.getBounds(this);
        this.prototypeBounds = this.prototype.getBounds(this);
        this.visibleAreaInervalSize = this.calculateVisibleAreaIntervalSize();
        this.maxProgress = this.calculateMaxProgress();
        this.scrollableItemPool = new List<MovieClip>();
        // Integer visible count plus two covers partly shown items at both edges, e.g. area 300
        // high with 80-high items gives 3.75, so 3 + 2 = 5 clones.
        for (int index = 0; index < (int) this.visibleAreaInervalSize + 2; ++index)
        {
            this.scrollableItemPool.Add(this.clonePrototype());
        }
        // Hidden so only the clones show; Clear makes it visible again.
        this.prototype.visible = false;
        this.RefreshValues(true);
        this.isInitialized = true;
    }

    public void RefreshValues(bool forcePop = true)
    {
        this.maxProgress = this.calculateMaxProgress();
        // When every item fits in the truncated visible count, no scrolling layout is needed and
        // the list is pinned at index 0.
        if (this.itemCount() <= (int) this.visibleAreaInervalSize)
        {
            this.positionForStaticShortList(forcePop);
        }
        else
        {
            this.positionForDynamicLongList(forcePop);
            this.lastRefreshedTopIndex = this.topIndex;
        }
    }

    private void positionForDynamicLongList(bool forcePop)
    {
        // E.g. progress 250 with spacing 80 gives topIndex 3 and offset 10; progress -250
        // (horizontal) also gives topIndex 3 but offset -10.
        this.topIndex = (int) ((double) Mathf.Abs(this.scrollProgress) / (double) Mathf.Abs(this.getSpacingInterval()));
        this.offset = this.scrollProgress % this.getSpacingInterval();
        this.positionForTopIndex(this.topIndex, forcePop);
    }

    private void positionForTopIndex(int topIndex, bool forcePop = false)
    {
        for (int index = 0; index < this.scrollableItemPool.Count; ++index)
        {
            this.positionVisibleItem(this.scrollableItemPool[index], index);
            if (topIndex + index < this.itemCount())
            {
                this.scrollableItemPool[index].visible = true;
                // popDelegate runs only on a changed first index or a forced refresh; otherwise
                // clones keep their content and just move.
                if (topIndex != this.lastRefreshedTopIndex || forcePop)
                    this.popDelegate(topIndex + index, this.scrollableItemPool[index]);
            }
            else
                this.scrollableItemPool[index].visible = false;
        }
        this.lastRefreshedTopIndex = topIndex;
    }

    private float getSpacingInterval()
    {
        if (this.scrollType == SWFScrollArea.ScrollType.Vertical)
            return this.prototype.height;
        return this.prototype.width;
    }

    private void positionForStaticShortList(bool forcePop = false)
    {
        this.offset = 0.0f;
        this.topIndex = 0;
        for (int index = 0; index < this.scrollableItemPool.Count; ++index)
        {
            if (index < this.itemCount())
            {
                this.scrollableItemPool[index].visible = true;
                if (this.topIndex != this.lastRefreshedTopIndex || forcePop)
                    this.popDelegate(this.topIndex + index, this.scrollableItemPool[index]);
            }
            else
                this.scrollableItemPool[index].visible = false;
            this.positionVisibleItem(this.scrollableItemPool[index], index);
        }
        this.lastRefreshedTopIndex = this.topIndex;
    }

    private void positionVisibleItem(MovieClip visibleItem, int displayOrder)
    {
        if (this.scrollType == SWFScrollArea.ScrollType.Vertical)
        {
            visibleItem.x = this.prototype.x;
            // Vertical layout subtracts offset, so a growing positive progress shifts the clones
            // by the same amount.
            visibleItem.y = this.prototype.y + this.prototype.getBounds(this).height * displayOrder - this.offset;
        }
        else
        {
            visibleItem.y = this.prototype.y;
            // Horizontal layout adds offset, which is negative there, so the shift has the same
            // direction relative to progress as the vertical case.
            visibleItem.x = this.prototype.x + this.offset + this.prototype.getBounds(this).width * displayOrder;
        }
    }

    private float calculateVisibleAreaIntervalSize()
    {
        Rectangle bounds = this.getBounds(this);
        Rectangle itemBounds = this.prototype.getBounds(this);
        if (this.scrollType == SWFScrollArea.ScrollType.Vertical)
            return bounds.height / itemBounds.height;
        return bounds.width / itemBounds.width;
    }

    private float calculateMaxProgress()
    {
        // E.g. 10 items 80 high in a 300-high area gives 500. The horizontal form adds half an
        // item width of extra travel.
        if (this.scrollType == SWFScrollArea.ScrollType.Vertical)
            return this.prototypeBounds.height * this.itemCount() - this.areaBounds.height;
        return this.prototypeBounds.width * this.itemCount() - this.areaBounds.width + this.prototypeBounds.width / 2f;
    }

    private MovieClip clonePrototype()
    {
        string swf = this.getRootMovieClip(this).swfUri.swf;
        // Each clone is a fresh instance of the prototype's SWF class, loaded from the root clip's
        // SWF.
        MovieClip movieClip = new MovieClip(swf, this.prototype.movieClipInfo.className);
        // The "ScrollItem" prefix is what Clear searches for; numChildren keeps the names distinct
        // while clones are added.
        movieClip.name = "ScrollItem" + this.numChildren;
        this.addChild(movieClip);
        movieClip.visible = true;
        return movieClip;
    }

    public void Clear()
    {
        if (!this.isInitialized)
            return;
        // Removal is done after the scan, because removing children while indexing by numChildren
        // would shift later indices and skip items.
        List<DisplayObject> scrollItems = new List<DisplayObject>();
        for (int index = 0; index < this.numChildren; ++index)
        {
            DisplayObject child = this.getChildAt(index);
            if (child.name.Contains("ScrollItem"))
                scrollItems.Add(child);
        }
        foreach (DisplayObject scrollItem in scrollItems)
            this.removeChild(scrollItem);
        // Init adds these again.
        this.removeEventListener(MouseEvent.MOUSE_DOWN, this.touchedEnter);
        this.removeEventListener(CEvent.ENTER_FRAME, this.updateLoop);
        this.prototype.visible = true;
        this.isInitialized = false;
    }

    private MovieClip getRootMovieClip(MovieClip mc)
    {
        // Walks up until a clip has no parent or its parent is the Stage.
        if (mc.parent != null && !(mc.parent is Stage))
            return this.getRootMovieClip(mc.parent as MovieClip);
        return mc;
    }

    private Vector2 getTouchPosition()
    {
        return Input.mousePosition;
    }

    private bool touchIsDown()
    {
        return M3InputManager.GetInstance().GetInputHold();
    }

    private void applyTouchMovement()
    {
        if (this.scrollType == SWFScrollArea.ScrollType.Vertical)
            this.advanceScrollProgress(this.getTouchPosition().y - this.lastTouchPosition.y);
        if (this.scrollType == SWFScrollArea.ScrollType.Horizontal)
            this.advanceScrollProgress(this.getTouchPosition().x - this.lastTouchPosition.x);
        this.lastTouchPosition = this.getTouchPosition();
    }

    private void advanceScrollProgress(float amount)
    {
        this.scrollProgress += amount;
        if (this.scrollType == SWFScrollArea.ScrollType.Vertical)
        {
            if (this.scrollProgress < 0.0)
                this.scrollProgress = 0.0f;
            if (this.scrollProgress > this.maxProgress)
                this.scrollProgress = this.maxProgress;
        }
        else
        {
            if (this.scrollProgress > 0.0)
                this.scrollProgress = 0.0f;
            if (this.scrollProgress < -this.maxProgress)
                this.scrollProgress = -this.maxProgress;
        }
    }

    private void updateLoop(CEvent e)
    {
        // Releasing the hold ends the drag; a new press must come through touchedEnter.
        if (!this.touchIsDown())
            this.underTouchControl = false;
        // No work is done when the pointer has not moved, so a held but still pointer neither
        // scrolls nor refreshes.
        if (!this.underTouchControl || this.lastTouchPosition == this.getTouchPosition())
            return;
        this.applyTouchMovement();
        // Not forced, so clones are repopulated only when the first index changes.
        this.RefreshValues(false);
    }

    private void touchedEnter(CEvent e)
    {
        // Records the press point so the first frame's delta is measured from where the drag
        // began.
        this.underTouchControl = true;
        this.lastTouchPosition = this.getTouchPosition();
    }
}
