/*
 * Renders one 3D head, slot item or pilot pack through a dedicated camera into a square render
 * texture. Start creates the texture and records the default mount positions. Each activate method
 * switches the camera and shows at most one of the starter-pack, four-pack, six-pack or
 * single-model mounts. The loadup methods then fill a mount with pooled or instantiated models.
 * Gold variants and locked secret pilots are shown by swapping materials, and oversizedPilotPacks
 * overrides the pack mount position for particular pack IDs.
 */
using System.Collections.Generic;
using UnityEngine;
using Ellavex;

/// <summary>
/// Pairs a pack item ID with the local position its pack mount uses in place of the default.
/// </summary>
[System.Serializable]
public class OversizePilots
{
    public string itemId;
    public Vector3 mountPoint;
}

/// <summary>
/// A pack's root object plus its ordered head slots; loadupPilotPack places the pack's i-th item in
/// slot i.
/// </summary>
[System.Serializable]
public class ItemPackMount
{
    public string itemId;
    public GameObject thePackMount;
    public List<Transform> theHeadMounts;
}

public class HeadDisplayRenderer : MonoBehaviour
{
    public int renderTextureWidth = 256;
    public int renderTextureHeight = 256;
    public Camera headCam;
    public RenderTexture headSpinTexture;
    public GameObject headPrefab;
    public Material defaultMaterial;
    public GameObject starterPackMount;
    public ItemPackMount pilotSixPackMount;
    public ItemPackMount pilotFourPackMount;
    public Transform geoMount;
    /// <summary>
    /// Holds the last ID passed to loadupHead or loadupItem, including any _gold suffix.
    /// </summary>
    public string displayedHeadID;
    public Material secretPilotMaterial;
    /// <summary>
    /// These three are overwritten in Start with the scene's positions, so values set in the
    /// inspector do not survive.
    /// </summary>
    public Vector3 defaultMountPosition;
    public Vector3 defaultFourPackMountPosition;
    public Vector3 defaultSixPackMountPosition;
    public Material goldMaterial;
    public List<OversizePilots> oversizedPilotPacks;

    private void Start()
    {
        // Uses a 16-bit depth buffer; the camera aspect is fixed at 1 whatever the width and
        // height fields are.
        headSpinTexture = new RenderTexture(renderTextureWidth, renderTextureHeight, 16, RenderTextureFormat.Default);
        headCam.targetTexture = headSpinTexture;
        headCam.aspect = 1.0f;
        clearAllObjects();
        defaultMountPosition = geoMount.localPosition;
        defaultFourPackMountPosition = pilotFourPackMount.thePackMount.transform.localPosition;
        defaultSixPackMountPosition = pilotSixPackMount.thePackMount.transform.localPosition;
    }
    /// <summary>
    /// Hides all four mounts but leaves the camera state alone; every activate method calls this
    /// first.
    /// </summary>
    public void clearAllObjects()
    {
        starterPackMount.SetActive(false);
        pilotSixPackMount.thePackMount.SetActive(false);
        pilotFourPackMount.thePackMount.SetActive(false);
        geoMount.gameObject.SetActive(false);
    }

    public void activateStarterPackDisplay(bool doActivate)
    {
        clearAllObjects();
        headCam.enabled = doActivate;
        starterPackMount.SetActive(doActivate);
    }

    /// <summary>
    /// Counts below 6 (1 to 5) use the four-pack mount and 6 or more use the six-pack mount, the
    /// same threshold loadupPilotPack uses.
    /// </summary>
    public void activatePilotPackDisplay(bool doActivate, int pilotsInPack = 6)
    {
        clearAllObjects();
        headCam.enabled = doActivate;
        if (pilotsInPack < 6)
            pilotFourPackMount.thePackMount.SetActive(doActivate);
        else
            pilotSixPackMount.thePackMount.SetActive(doActivate);
    }

    public void activateHead(bool doActivate)
    {
        clearAllObjects();
        headCam.enabled = doActivate;
        geoMount.gameObject.SetActive(doActivate);
    }

    public void loadupHead(string itemID, bool rotateForIcon = false, bool useBlackIfLockedSecret = false, Vector3? mountPosition = null)
    {
        displayedHeadID = itemID;
        // Old children are scaled to zero before DestroyChildren, so they drop out of this frame's
        // render even if their removal is not immediate.
        for (int c = 0; c < geoMount.childCount; c++)
        {
            geoMount.GetChild(c).localScale = Vector3.zero;
        }
        geoMount.DestroyChildren();

        bool isGold = false;

        // Example: "pilot_gold" sets isGold and loads "pilot"; an ID containing goodguy_piggy
        // keeps its suffix and is loaded under its full ID.
        if (itemID.EndsWith("_gold", System.StringComparison.Ordinal))
        {
            isGold = true;
            if (!itemID.Contains("goodguy_piggy"))
            {
                itemID = itemID.Remove(itemID.Length - "_gold".Length);
            }
        }

        GameObject newHead = ObjectFactory.instance.pooledObject(itemID);


        geoMount.localEulerAngles = new Vector3(0, rotateForIcon ? 45 : 0, 0);

        if (!newHead)
        {
            MDebug.Log("Could not find head: " + itemID);
            return;
        }
        newHead.transform.SetParent(geoMount);
        newHead.transform.localPosition = Vector3.zero;
        newHead.transform.localScale = Vector3.one;
        geoMount.localEulerAngles = new Vector3(0, 255, 0);
        // A null mountPosition returns the mount to the position captured in Start.
        geoMount.localPosition = mountPosition != null ? mountPosition.Value : defaultMountPosition;

        ModelSwapAnimation[] swappers = newHead.GetComponentsInChildren<ModelSwapAnimation>(true);
		CharacterMeta info = GameController.instance.specials.getCharacterInfo(itemID);
        // Locked secret pilots get secretPilotMaterial when the caller asks for it; otherwise gold
        // IDs get goldMaterial and all others defaultMaterial. The lookups use the ID after the
        // suffix is stripped.
        bool useBlack = (useBlackIfLockedSecret && info.startingState == "secret" && !EconomyController.itemIsUnlocked(itemID) );
        for (int c = 0; c < swappers.Length; c++)
        {
            Material mat = useBlack? secretPilotMaterial : defaultMaterial;
            if (mat == defaultMaterial && isGold)
            {
                mat = goldMaterial;
            }
            swappers[c].changeMaterialOnAllFrames(mat);
            swappers[c].prepModels();
            swappers[c].startAnimation();
        }

    }

    /// <summary>
    /// Picks the mount by item count with the under-6 rule and clears every slot. It then fills
    /// slots in order until items or slots run out; a head missing from the pool leaves its slot
    /// empty. Showing the mount is left to activatePilotPackDisplay.
    /// </summary>
    public void loadupPilotPack(string itemID, Vector3? mountPosition = null)
    {
        List<string> theItems = EconomyController.instance.itemsInPack(itemID);
        ItemPackMount itemPackMount;
        Vector3 defaultMount = Vector3.zero;
        if (theItems.Count < 6)
        {
            itemPackMount = pilotFourPackMount;
            defaultMount = defaultFourPackMountPosition;
        }
        else
        {
            itemPackMount = pilotSixPackMount;
            defaultMount = defaultSixPackMountPosition;
        }

        for (int i = 0; i < itemPackMount.theHeadMounts.Count; i++)
        {
            for (int c = 0; c < itemPackMount.theHeadMounts[i].childCount; c++)
            {
                itemPackMount.theHeadMounts[i].GetChild(c).localScale = Vector3.zero;
            }
            itemPackMount.theHeadMounts[i].DestroyChildren();
        }

        for (int i = 0; i < itemPackMount.theHeadMounts.Count; i++)
        {
            if (i >= theItems.Count)
            {
                MDebug.LogCarnation("Sam: we've reached max slots");
                break;
            }
            GameObject newHead = ObjectFactory.instance.pooledObject(theItems[i]);

            if (!newHead)
            {
                MDebug.Log("Could not find head: " + theItems[i]);
                continue;
            }
            newHead.transform.SetParent(itemPackMount.theHeadMounts[i]);
            newHead.transform.localPosition = Vector3.zero;
            newHead.transform.localScale = Vector3.one;
            newHead.transform.localEulerAngles = new Vector3(0, 0, 0);
            // The mount position depends only on the pack ID, so each filled slot sets it to the
            // same value; an oversized entry overrides the default.
            Vector3? mountPoint = getMountPoint(itemID);
            itemPackMount.thePackMount.transform.localPosition = mountPoint != null ? mountPoint.Value : defaultMount;
            ModelSwapAnimation[] swappers = newHead.GetComponentsInChildren<ModelSwapAnimation>(true);
            for (int c = 0; c < swappers.Length; c++)
            {
                swappers[c].prepModels();
                swappers[c].startAnimation();
            }
        }
    }
// returns "true" if item was loaded successfully.
    public bool loadupItem(string itemID)
    {
        // Clears the single mount the same way loadupHead does, then clones the geo from the
        // scene's SlotItemController. Returns false when there is no controller or the controller
        // has no geo for the ID.
        displayedHeadID = itemID;
        for (int c = 0; c < geoMount.childCount; c++)
        {
            geoMount.GetChild(c).localScale = Vector3.zero;
        }
        geoMount.DestroyChildren();

        SlotItemController controller = FindObjectOfType<SlotItemController>();
        if (controller != null)
        {
            GameObject startingGeo = controller.grabGeoForID(itemID);
            if (startingGeo != null)
            {
                GameObject newGeo = Instantiate(startingGeo);
                newGeo.SetActive(true);
                // Permanently unlocked items other than item_single_gun get goldMaterial on their
                // root MeshRenderer only; child renderers keep their materials.
                if ((EconomyController.itemIsPermanentlyUnlocked(itemID) && itemID != "item_single_gun"))
                {
                    MeshRenderer myRend = newGeo.GetComponent<MeshRenderer>();
                    if (myRend != null)
                    {
                        myRend.sharedMaterial = goldMaterial;
                    }
                }
                geoMount.transform.localEulerAngles = new Vector3(0, 0, 0);
                newGeo.transform.SetParent(geoMount);
                newGeo.transform.localPosition = new Vector3(0, 0.05f, 0);
                newGeo.transform.localScale = Vector3.one;
                if (itemID == "item_tom_cruze_missile")
                {
                    newGeo.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                }
                // Ends at the same 255-degree yaw that loadupHead uses for heads.
                geoMount.transform.localEulerAngles = new Vector3(0, 255, 0);
                return true;
            }
            else
                return false;
        }
        MDebug.LogBlue("Well, we have no SlotItemController");
        return false;
    }

    /// <summary>
    /// Returns the first matching entry's mountPoint, or null when the ID is not listed.
    /// </summary>
    private Vector3? getMountPoint(string id)
    {
        for (int i=0; i<this.oversizedPilotPacks.Count; i++)
        {
            if (id == this.oversizedPilotPacks[i].itemId)
            {
                return this.oversizedPilotPacks[i].mountPoint;
            }
        }
        return null;
    }
}
