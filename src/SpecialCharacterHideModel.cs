/*
 * Shows or hides modelsToHide depending on where the object is mounted. Under a PlayerController
 * it counts as a ship mount and follows hideInFitout; anywhere else it follows hideInCarousel.
 * Start finds the mount once and caches it, and OnEnable reapplies the cached choice whenever the
 * object is enabled again.
 */
using UnityEngine;

public class SpecialCharacterHideModel : MonoBehaviour
{
    public GameObject[] modelsToHide;
    public bool hideInFitout;
    public bool hideInCarousel;

    private bool isShipMount;
	
	void Start()
    {
        figureOutWhereIAm();
	}

    void OnEnable()
    {
        // On the first enable, Unity calls OnEnable before Start, so isShipMount is still false
        // and carousel settings apply until Start corrects them.
        reactivate();
    }

    private void reactivate()
    {
        if (isShipMount)
        {
            setFitoutModels();
        }
        else
        {
            setCarouselModels();
        }
    }

    private void figureOutWhereIAm()
    {
        // Walks every ancestor, not just the direct parent, so a PlayerController anywhere above
        // marks a ship mount.
        for (Transform parent = this.transform.parent; parent != null; parent = parent.parent)
        {
            PlayerController parentPlayer = parent.GetComponent<PlayerController>();

            if (parentPlayer != null)
            {
                isShipMount = true;
                setFitoutModels();
                return; // I'm a ship mount
            }
        }

        isShipMount = false;
        setCarouselModels();
        // I'm an item carousel mount
    }

    private void setFitoutModels()
    {
        // Each call sets every model's state, showing them when the flag is false, so a later call
        // undoes an earlier hide.
        if (hideInFitout)
        {
            for (int i = 0; i < modelsToHide.Length; i++)
            {
                modelsToHide[i].SetActive(false);
            }
        }
        else
        {
            for (int i = 0; i < modelsToHide.Length; i++)
            {
                modelsToHide[i].SetActive(true);
            }
        }
    }

    private void setCarouselModels()
    {
        if (hideInCarousel)
        {
            for (int i = 0; i < modelsToHide.Length; i++)
            {
                modelsToHide[i].SetActive(false);
            }
        }
        else
        {
            for (int i = 0; i < modelsToHide.Length; i++)
            {
                modelsToHide[i].SetActive(true);
            }
        }
    }
}
