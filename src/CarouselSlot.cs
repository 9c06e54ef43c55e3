/*
 * Passes selection and deselection on to its own GameObject as the messages
 * "carouselSlotWasSelected" and "carouselSlotWasDeselected", which components such as
 * CarouselMoveOnSelect receive; no receiver is required.
 */
using UnityEngine;

public class CarouselSlot : MonoBehaviour
{
    /// <summary>
    /// The parent lookup runs only once, and a missing group is cached as null.
    /// </summary>
    public CarouselItemGroup group
    {
        get
        {
            if (!checkedForGroup)
            {
                _group = GetComponentInParent<CarouselItemGroup>();
                checkedForGroup = true;
            }
            return _group;
        }
    }
    private CarouselItemGroup _group;
    private bool checkedForGroup = false;

    private string selectionMessage = "carouselSlotWasSelected";
	private string deselectionMessage = "carouselSlotWasDeselected";

	public void slotWasSelected()
	{
		this.gameObject.SendMessage(this.selectionMessage, SendMessageOptions.DontRequireReceiver);
	}

	public void slotWillBeDeselected()
	{
		this.gameObject.SendMessage(this.deselectionMessage, SendMessageOptions.DontRequireReceiver);
	}
}
