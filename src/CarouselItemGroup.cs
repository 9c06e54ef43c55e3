/*
 * Groups several variants of one character (normal and gold) into one carousel position, where the
 * item at the current index sits in front and the others are offset behind it. AddSlot makes a
 * slot per variant and registers its CarouselMoveOnSelect with this group. Each mover then asks
 * GetPlacement where to go, and the first call after the group switches between idle and shown
 * moves every other item as well. Rotate and RotateToSlot change the current index and send the
 * new selection upwards. A static reference to the last shown group lets a newly shown group send
 * the previous one back to idle.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Cytera.Valrevex.Common;

public class CarouselItemGroup : MonoBehaviour
{
    [Serializable]
    public class Placement
    {
        public Vector3 position = Vector3.zero;
        public Vector3 scale = Vector3.one;
        /// <summary>
        /// position is where the item right after the current one goes, and spacing is added once
        /// per further rank.
        /// </summary>
        public Vector3 spacing = Vector3.zero;
    }

    [Serializable]
    private class Item
    {
        public string itemID;
        public CarouselMoveOnSelect mover;
        public CarouselItemSlot itemSlot;
        public PilotVariant variantType;
    }

    /// <summary>
    /// Shared by all groups, so only one group at a time counts as shown.
    /// </summary>
    private static CarouselItemGroup lastShown;
    public CarouselItemSlot itemPrefab;
    public CarouselItemGroup.Placement idleVariantPlacement;
    public CarouselItemGroup.Placement shownVariantPlacement;
    internal string baseItemID;
    
    public CarouselSlot slotToShowOnCarouselChange
    {
        get
        {
            CarouselSlot result = null;
            
            // While the group is idle this returns the current item's slot, so CarouselSelector
            // selects the front item whatever collider it touched. While the group is shown it
            // returns null, and the selector keeps the slot it already has.
            if ( !lastPlacementWasToShow )
            {
                result = this.items[this.currentMoverIndex].itemSlot.GetComponent<CarouselSlot>();
            }
            
            return result;
        }
    }

	private List<CarouselItemGroup.Item> items = new List<CarouselItemGroup.Item>();
    /// <summary>
    /// Index into items of the item shown in front; it starts at 0, the first slot added.
    /// </summary>
    private int currentMoverIndex;
    /// <summary>
    /// The shown flag from the last GetPlacement call; a change in it is what triggers the
    /// group-wide move.
    /// </summary>
    private bool lastPlacementWasToShow;

    public CarouselItemSlot AddSlot( CharacterMeta meta, PilotVariant variant = PilotVariant.Normal, CarouselItemSlot slotPrefab = null )
	{
        slotPrefab = slotPrefab ?? this.itemPrefab;
        CarouselItemSlot carouselItemSlot = UnityEngine.Object.Instantiate<CarouselItemSlot>(slotPrefab, this.transform, false);
        CarouselMoveOnSelect component = carouselItemSlot.GetComponent<CarouselMoveOnSelect>();

        string id = meta.characterID;
        if( variant == PilotVariant.Gold )
        {
            // A gold variant gets its own ID, for example "pilot" becomes "pilot_gold".
            id += "_gold";
        }

        CarouselItemGroup.Item item = new CarouselItemGroup.Item
        {
            itemID = id,
            mover = component,
            itemSlot = carouselItemSlot,
            variantType = variant
        };
        component.itemGroup = this;
        this.items.Add(item);
        carouselItemSlot.attachHead(meta, variant);
        // Snaps all items to their idle places, so the new item takes its rank behind the current
        // one.
        this.MoveItemsIntoPosition(false, true, -1);
        BoxCollider componentInChildren = carouselItemSlot.GetComponentInChildren<BoxCollider>();
        // Only the first slot keeps its BoxCollider, if it was enabled. Later slots are disabled,
        // so the selector's trigger sees one collider per group.
        componentInChildren.enabled = (componentInChildren.enabled && this.items.Count <= 1);

        return carouselItemSlot;
    }

    public bool HasVariant(PilotVariant variant)
    {
        foreach(Item item in items)
        {
            if (item.variantType == variant)
            {
                return true;
            }
        }
        return false;
    }
	
	/// <summary>
	/// Called by a mover with its own default position and scale. These are overwritten only for
	/// items that are not current, so the current item keeps the caller's default.
	/// </summary>
	public void GetPlacement(CarouselMoveOnSelect mover, bool shown, ref Vector3 position, ref Vector3 scale, bool snap)
	{
        bool flag = false;
        if (shown != this.lastPlacementWasToShow)
        {
            this.lastPlacementWasToShow = shown;
            flag = true;
        }
        // When this group becomes shown while another group was shown, the other group is sent
        // back to idle two frames later, but only if it still counts as shown at that point.
        if (shown && lastShown != this)
        {
            if (lastShown)
            {
                CarouselItemGroup delayedCheckGroup = lastShown;
                    AnimationHelper.playAfterFrames(this, 2, delegate
                    {
                        if (delayedCheckGroup.lastPlacementWasToShow)
                        {
                            delayedCheckGroup.MoveItemsIntoPosition(false, false, -1);
                        }
                    });
            }
            lastShown = this;
        }
        CarouselItemGroup.Placement placement = (!shown) ? this.idleVariantPlacement : this.shownVariantPlacement;
        int num = -1;
        for (int i = 0; i < this.items.Count; i++)
        {
            if (!(this.items[i].mover != mover))
            {
                num = i;
                if (i != this.currentMoverIndex)
                {
                    // Rank behind the current item. Example: 3 items with current index 1. The
                    // mover at 2 gets (2+3-1-1)%3 = 0 and sits at placement.position. The mover at
                    // 0 gets (0+3-1-1)%3 = 1 and sits one spacing further.
                    int num2 = (i + this.items.Count - this.currentMoverIndex - 1) % this.items.Count;
                    position = placement.position + placement.spacing * (float)num2;
                    scale = placement.scale;
                }
            }
        }
        // The flag is set only on the first call after a state change. The calling mover is
        // skipped, and the other movers' calls see the same state, so they do not start another
        // group-wide move.
        if (flag)
        {
            this.MoveItemsIntoPosition( shown, snap, num );
        }
	}

    /// <summary>
    /// If the slot is not in items, the index stays where it was, but the group still moves and the
    /// selection is still announced.
    /// </summary>
    public void RotateToSlot( CarouselItemSlot slot )
    {
        for (int i = 0; i < this.items.Count; i++)
        {
            if (this.items[i].itemSlot == slot)
			{
                this.currentMoverIndex = i;
                break;
            }
        }
        this.MoveItemsIntoPosition( true, false, -1);
        base.SendMessageUpwards("carouselSelectionDidChange", this.items[this.currentMoverIndex].itemSlot);
    }

    public void Rotate()
	{
        // Cycles through the items, e.g. with 3 items the index goes 0, 1, 2, 0. With no items the
        // modulo throws.
        this.currentMoverIndex = (this.currentMoverIndex + 1) % this.items.Count;
        this.MoveItemsIntoPosition( true, false, -1);
        base.SendMessageUpwards("carouselSelectionDidChange", this.items[this.currentMoverIndex].itemSlot);
	}

    /// <summary>
    /// snap places items at once through the snapTo methods, otherwise the movers animate. skip is
    /// the index of the item left alone, and -1 moves all items.
    /// </summary>
    public void MoveItemsIntoPosition(bool selected, bool snap, int skip = -1)
    {
        for (int i = 0; i < this.items.Count; i++)
        {
            if (i != skip)
            {
                if (snap)
                {
                    if (selected)
                    {
                        this.items[i].mover.snapToShowPosition();
                    }
                    else
                    {
                        this.items[i].mover.snapToIdlePosition();
                    }
                }
                else if (selected)
                {
                    this.items[i].mover.carouselSlotWasSelected();
                }
                else
                {
                    this.items[i].mover.carouselSlotWasDeselected();
                }
            }
        }
    }   
}
