/*
 * Tracks which carousel slot is inside this trigger and sends selection changes to it.
 * OnTriggerStay calls select on each physics step, and select ignores repeats of the same slot, or
 * of the same group. For a grouped slot it uses the group's slotToShowOnCarouselChange when that
 * is not null. The previous slot is told it will be deselected before the new one is told it was
 * selected.
 */
using UnityEngine;
using Cytera.Valrevex.Common;

public class CarouselSelector : MonoBehaviour
{
    public SoundEventType carouselScrollTickSound;
	
	internal CarouselSlot selected;
	internal CarouselItemGroup selectedGroup;

	public void select(GameObject theSelection)
	{
		// A null selection clears both the slot and the group, after deselecting the current slot.
		if (theSelection == null)
		{
            if (this.selected != null)
            {
                this.selected.slotWillBeDeselected();
            }
            
            this.selected = null;
            this.selectedGroup = null;
            return;
		}

        CarouselSlot slot = theSelection.GetComponent<CarouselSlot>();
        
        // Moving between slots of the group already selected changes nothing, even if the touched
        // slot differs.
        if (slot.group)
        {
            if (slot.group == this.selectedGroup)
            {
                return;
            }
            this.selectedGroup = slot.group;
            slot = slot.group.slotToShowOnCarouselChange ?? slot;
        }
        else if (slot == this.selected)
        {
            return;
        }
        else
        {
            this.selectedGroup = null;
        }

        if (this.selected != null)
        {
            this.selected.slotWillBeDeselected();
        }

        this.selected = slot;
        if (this.selected != null)
        {
            this.selected.slotWasSelected();
        }
	}

    public void OnTriggerEnter(Collider other)
    {
        // Plays the scroll tick once on each entry into the trigger.
        SoundController.playSoundEvent(this.carouselScrollTickSound);
    }

    public void OnTriggerStay(Collider other)
    {
        //Some reason sometimes the trigger does not get tripped when it should, but still runs the on trigger stay
        this.select(other.gameObject);
    }
}
