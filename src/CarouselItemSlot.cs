/*
 * Shows one character head on the carousel, together with its lock state and info text.
 * attachHead, called from CarouselItemGroup.AddSlot, mounts a head model, picks its
 * ModelSwapAnimation components and sets defaultState and unlocked from the character metadata.
 * isUnlocked combines EconomyController state with the local flag and relocks expired time-limited
 * items. The display methods and the shouldShow button checks all depend on it. The button
 * handlers hide and show named panels through GameController and the vending controller, and the
 * later methods pass terrain, ship and ability choices on to headMeta.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using Cytera.Valrevex.Common;
using UnityEngine.UI;

public class CarouselItemSlot : MonoBehaviour
{
	public string itemIdKey = "MAIN_CAT";
	/// <summary>
	/// The character ID without the "_gold" suffix; used as the localization fallback in
	/// updateInfoFields.
	/// </summary>
	internal string baseItemKey;
	public CarouselItemState defaultState;
	public bool unlocked = false;
	public string secretInfoKey = "NOT_AVAILABLE_IN_MACHINE";
	public string unlockedInfoKey = string.Empty;
	public string externalURLKey = string.Empty;
	public GameObject geometry;
	public Transform mountPoint;
	public float selectedYPos;
	public float selectedZPos = -1.1f;
	public ModelSwapAnimation swapper;
    public ModelSwapAnimation secondaySwapper;
	private SpecialCharacterInformation headInfo;
	private static CharacterSelectionController charSelectController;
	/// <summary>
	/// Material used when unlocked; replaced by goldMaterial when the slot shows as gold.
	/// </summary>
	private Material unlockedMaterial;
	public Material blackMaterial;
	public Material lockedMaterial;
    public Material goldMaterial;
    public GameObject goldPiggyPrefab;
    public ParticleSystem itemParticleEffect;
    public bool killOnAndroid = false;
    public const string goldPilotNamePrefixKey = "GOLD_PILOT_NAME_PREFIX";
    /// <summary>
    /// The parent lookup runs only once; a missing group is also cached, as null.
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


    private void Awake()
    {
        if (killOnAndroid)
        {
            UnityEngine.Object.DestroyImmediate(this.gameObject);
        }

        // For non-gold slots with a swapper already assigned, the first material is kept as the
        // unlocked look. attachHead sets it again later.
        if (this.swapper != null && !isGoldVariant)
        {
            this.unlockedMaterial = this.swapper.getFirstMaterial();
        }

        // Only slots whose ID contains "item_" listen for these notifications, which can switch
        // them to the gold material.
        if (itemIdKey.Contains("item_"))
        {
            NotificationServer.instance.addObserver(base.gameObject, "checkBoostForMaterialChange", new Action(this.checkBoostForMaterialChange));
            NotificationServer.instance.addObserver(base.gameObject, "BootstrapDidCompleteNotification", new Action(this.checkBoostForMaterialChange));
        }
    }
    
	public CharacterMeta headMeta;
    public bool isGoldVariant = false;
    /// <summary>
    /// isGoldVariant is set only by a Gold variant. showAsGoldVariant is also set when the base ID
    /// itself ends in "_gold".
    /// </summary>
    public bool showAsGoldVariant = false;
	
	public void attachHead(CharacterMeta meta, PilotVariant variant = PilotVariant.Normal)
	{
        // Cache the metadata for later
		headMeta = meta;

        // Create the object to show
        itemIdKey = baseItemKey = headMeta.characterID;
        // Example: ID "goodguy_piggy" with Gold gives itemIdKey "goodguy_piggy_gold", while
        // baseItemKey stays "goodguy_piggy".
        if( variant == PilotVariant.Gold)
        {
            itemIdKey += "_gold";
            isGoldVariant = showAsGoldVariant = true;
        }
        showAsGoldVariant |= baseItemKey.EndsWith( "_gold");

        GameObject headObject;
        string characterID = headMeta.characterID;
        // This one gold ID uses its own prefab. All others take a pooled model keyed by the plain
        // character ID, so a gold variant gets the same model as the normal one and differs only
        // in material.
        if (itemIdKey == "goodguy_piggy_gold")
        {
            headObject = Instantiate<GameObject>(goldPiggyPrefab);
        }
        else
        {
            headObject = ObjectFactory.instance.pooledObject( characterID );
        }
        headObject.transform.SetParent( this.mountPoint );
        headObject.transform.localPosition = Vector3.zero;
        headObject.transform.localEulerAngles = Vector3.zero;
        headObject.transform.localScale = Vector3.one;
        headObject.layer = gameObject.layer;

        // Inactive children are included, so every part of the head ends up on the slot's layer.
        Transform[] allModelTransforms = headObject.GetComponentsInChildren<Transform>(true);
        foreach( Transform trans in allModelTransforms)
        {
            trans.gameObject.layer = gameObject.layer;
        }

        ModelSwapAnimation[] modelSwaps = headObject.GetComponentsInChildren<ModelSwapAnimation>(true);
        // Expects at least one ModelSwapAnimation in the head; the first one is the main model and
        // the second, if any, is the effects geometry.
        swapper = modelSwaps[0];
        if ( modelSwaps.Length > 1)
        {
            //this one is a fx geometry swapper
            secondaySwapper = modelSwaps[1];
        }

        this.unlockedMaterial = this.swapper.getFirstMaterial();
        
        if ( this.showAsGoldVariant )
        {
            this.unlockedMaterial = this.goldMaterial;
        }

        headInfo = headObject.GetComponent<SpecialCharacterInformation>();
		
		if (headInfo != null)
		{
			secretInfoKey = headInfo.secretInfoKey;
			unlockedInfoKey = headInfo.unlockedInfoKey;
			externalURLKey = headInfo.externalURLKey;
		}
		else // No headInfo component found
		{
			secretInfoKey = string.Empty;
			unlockedInfoKey = string.Empty;
			externalURLKey = string.Empty;
		}
		
        // Starts from locked. Gold variants are secret unless the character is the coin doubler
        // item. A "secret" or "info" starting state sets that state, and "unlocked" also sets the
        // unlocked flag. Any other value stays locked.
        this.defaultState = CarouselItemState.locked;
        this.unlocked = false;
		if (meta.startingState == "secret" || (variant == PilotVariant.Gold && meta.characterID != PowerupController.instance.coinDoublerItemID))
        {
			this.defaultState = CarouselItemState.secret;
		}
        else if ( meta.startingState == "info" )
        {
            this.defaultState = CarouselItemState.info;
        }
        else if ( meta.startingState == "unlocked" )
        {
            this.defaultState = CarouselItemState.defaultUnlocked;
            this.unlocked = true;
        }
	}
    
	public virtual void carouselSlotWasSelected()
	{
        SendMessageUpwards("carouselSelectionDidChange", this);
	}

	/// <summary>
	/// Reads the remaining time once and then counts it down locally in 0.2 second steps, rewriting
	/// the text until isSelected turns false. Example: 65 s remaining shows about 64 s after five
	/// ticks.
	/// </summary>
	private IEnumerator updateTimeDisplay(Text textField)
	{
		string prefix = LocalizationController.stringForKey("UNLOCK_TIME_PREFIX");
		TimeSpan timeToUnlock = EconomyController.timeToLimitedLock(this.itemIdKey);
		while (this.isSelected)
		{
			string time = EconomyController.timeToSimpleString(timeToUnlock);
			textField.text = prefix + " " + time;
			yield return new WaitForSeconds(0.2f);
			timeToUnlock = timeToUnlock.Subtract(TimeSpan.FromSeconds(0.2));
		}
		yield break;
	}
	
	/// <summary>
	/// Order matters. A permanent unlock wins. A time-limited item whose remaining time is zero or
	/// less is locked in the economy and returns false, even if the local flag was set. Otherwise
	/// the local flag counts, then the economy's unlock. Each true result is cached in unlocked.
	/// </summary>
	public bool isUnlocked()
	{
		if (EconomyController.itemIsPermanentlyUnlocked(this.itemIdKey))
		{
			this.unlocked = true;
			return true;
		}
		if (EconomyController.itemIsTimeLimited(this.itemIdKey))
		{
			MDebug.Log(this.itemIdKey + " is on limited unlock");
			TimeSpan timeSpan = EconomyController.timeToLimitedLock(this.itemIdKey);
			MDebug.Log(this.itemIdKey + " has seconds " + timeSpan.TotalSeconds);
			if (timeSpan.TotalSeconds <= 0.0)
			{
				EconomyController.lockItem(this.itemIdKey);
				this.unlocked = false;
				return false;
			}
		}
		if (this.unlocked)
		{
			return true;
		}
		if (EconomyController.itemIsUnlocked(this.itemIdKey))
		{
			this.unlocked = true;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Hides the character-select panels and carousel input and shows the info back button.
	/// upgradeButtonWasPressed does the same.
	/// </summary>
	public virtual void infoButtonWasPressed(VendingItemController controller)
	{
		GameController.instance.hidePanelWithName("CharacterSelectionWorldBanner");
		GameController.instance.hidePanelWithName("CharacterSelectBackButton");
		GameController.instance.hidePanelWithName("CharacterSelectName");
		GameController.instance.hidePanelWithName("CharacterSelectButtons");
		controller.hideUnselected();
		controller.inputControl.gameObject.SetActive(false);
		GameController.instance.showPanelWithName("InfoPanelBackButton", 0.1f);
	}
	public virtual void upgradeButtonWasPressed(VendingItemController controller)
	{
		GameController.instance.hidePanelWithName("CharacterSelectionWorldBanner");
		GameController.instance.hidePanelWithName("CharacterSelectBackButton");
		GameController.instance.hidePanelWithName("CharacterSelectName");
		GameController.instance.hidePanelWithName("CharacterSelectButtons");
		controller.hideUnselected();
		controller.inputControl.gameObject.SetActive(false);
		GameController.instance.showPanelWithName("InfoPanelBackButton", 0.1f);
	}
	/// <summary>
	/// Does nothing here; subclasses override it.
	/// </summary>
	public virtual void infoActionButtonWasPressed(VendingItemController controller)
	{
	}

	/// <summary>
	/// Undoes the info or upgrade button handlers and restores the character-select panels and
	/// input.
	/// </summary>
	public virtual void infoActionBackButtonWasPressed(VendingItemController controller)
	{
		controller.showUnselected();
		controller.inputControl.gameObject.SetActive(true);
		GameController.instance.hidePanelWithName("InfoPanelBackButton");
		GameController.instance.showPanelWithName("CharacterSelectBackButton", 0.1f);
        controller.showWinAPrizeInCarouselButton();
		GameController.instance.showPanelWithName("CharacterSelectionWorldBanner", 0f);
		GameController.instance.showPanelWithName("CharacterSelectName", 0.1f);
		GameController.instance.showPanelWithName("CharacterSelectButtons", 0.1f);
	}

	/// <summary>
	/// Has two branches. A secret slot that is still locked gets placeholder text, or the prize
	/// machine text if it is a gold variant. Any other slot gets its localized name and, if
	/// unlocked, link and countdown details.
	/// </summary>
	public virtual void updateInfoFields (Text nameField, Text specialInfoField, GameObject linkButton, Image linkButtonImage, GameObject linkButtonLabel, Text creditsLabel, GameObject creditsButton, Image itemNameSlug, GameObject levelParent)
	{

        // Is this special style slot not owned and still locked?
		if (this.defaultState == CarouselItemState.secret && !isUnlocked()) 
		{
			nameField.text = LocalizationController.stringForKey("SECRET_CHARACTER_DESCRIPTION");
			
			// Check the credits button, if any
			checkCreditsButton(creditsLabel, creditsButton);
		
            if (this.isGoldVariant)
            {   // This is a gold effect prize wheel pilot
                nameField.text = LocalizationController.stringForKey( "unlock_goldprizemachine" );
                specialInfoField.text = string.Empty;

            }
            else
            {
                specialInfoField.text = LocalizationController.stringForKey(this.secretInfoKey);
            }

			linkButton.SetActive(false);
		}
		else // Either show the secret character or the regular character
		{
			bool itemIsTimeLimited = EconomyController.itemIsTimeLimited(this.itemIdKey);
			
			string text = itemIdKey.ToLower();
            bool showcaptain = text.StartsWith("goodguy_");
			string localizedName = LocalizationController.stringForKey(this.itemIdKey);
            // A gold ID with no text of its own falls back to the plain character name.
            if (string.IsNullOrEmpty(localizedName) && !string.IsNullOrEmpty(this.baseItemKey))
            {
                string baseName = LocalizationController.stringForKey(this.baseItemKey);
                if ( !string.IsNullOrEmpty( baseName ) )
                {
                    localizedName = baseName;
                }
            }

            if (this.showAsGoldVariant)
            {
                localizedName = "<color=#FEEA00FF>" + localizedName + "</color>";
            }

            if (itemNameSlug != null)
            {   // Turn on the extra nameplate for gold characters
                itemNameSlug.enabled = showAsGoldVariant;
            }

			// Captains (IDs starting with "goodguy_") and items that are not time-limited show
			// only the name. Other items get the configured unlock duration appended.
			if (showcaptain || !itemIsTimeLimited)
			{
				nameField.text = localizedName;
			}
			else
			{
				string appendedString = LocalizationController.stringForKey("UNLOCK_TIME_SUFFIX");
				int timeForLimitedItems = EnvironmentController.intForKey("limited time item unlock duration seconds");
				TimeSpan timeSpan = new TimeSpan(0, 0, timeForLimitedItems);
				appendedString = appendedString + " " + EconomyController.timeToString(timeSpan);
				nameField.text = localizedName + " " + appendedString;
			}
			
            // In this branch, only "item_single_gun" shows the secretInfoKey text.
            if (this.itemIdKey != "item_single_gun")
            {
                specialInfoField.text = string.Empty;
            }
            else
            {
                specialInfoField.text = LocalizationController.stringForKey(this.secretInfoKey);
            }

            // Check the credits button, if any
            checkCreditsButton(creditsLabel, creditsButton);

            if ( levelParent != null && SingletonMono<VerticalProgressionController>.instance.TurnVerticalProgressionOn )
            {
                levelParent.GetComponent<CharacterLevelUI>().fillIcons(headMeta.level);
                levelParent.SetActive(true);
            }
            
            if (this.isUnlocked())
            {
                if (linkButton != null)
                {
                    if (this.externalURLKey != null && this.externalURLKey.Length > 0)
                    {
                        // In a demo build the link button is left as it was.
                        if (!GameController.instance.isDemoBuild())
                        {
                            string urlString = EnvironmentController.stringForKey( this.externalURLKey );
                            
                            linkButton.SetActive(true);
                            if (urlString != null && !urlString.ToLower().Contains("itunes.apple") && !urlString.ToLower().Contains("play.google"))
                            {
                                linkButtonImage.enabled = false;
                                linkButtonLabel.SetActive(true);

                                Text linkButtonTextField = linkButtonLabel.GetComponentInChildren<Text>();
                                
                                if (linkButtonTextField != null)
                                {
                                    linkButtonTextField.text = urlString.Replace("http://", string.Empty);
                                }
                            }
                            else
                            {
                                linkButtonImage.enabled = true;
                                linkButtonLabel.SetActive(false);
                            }
                        }
                    }
                    else
                    {
                        linkButton.SetActive(false);
                    }
                }
                
                // A time-limited item that is unlocked swaps the appended duration for a live
                // countdown in the info field.
                if (itemIsTimeLimited)
                {
                    string prefix = LocalizationController.stringForKey("UNLOCK_TIME_PREFIX");
					
                    string time = EconomyController.timeToSimpleString(EconomyController.timeToLimitedLock(this.itemIdKey));

                    specialInfoField.text = prefix + " " + time;
					StartCoroutine(updateTimeDisplay(specialInfoField));
					nameField.text = localizedName;
                }
            }
            else if (linkButton != null)
            {
                linkButton.SetActive(false);
            }
        }
	}
	
	/// <summary>
	/// The credits button and label show only when unlockedInfoKey is set; either UI reference may
	/// be null.
	/// </summary>
	private void checkCreditsButton(Text creditsLabel, GameObject creditsButton)
	{
        if (this.unlockedInfoKey != null && this.unlockedInfoKey.Length > 0)
        {
			if (creditsLabel != null)
			{
           		creditsLabel.text = LocalizationController.stringForKey(this.unlockedInfoKey);
			}
			if (creditsButton != null)
			{
				creditsButton.SetActive(true);
			}
		}
		else if (creditsButton != null)
		{
			creditsButton.SetActive(false);
		}
	}
    
    /// <summary>
    /// Both button checks return false once unlocked; otherwise the answer depends only on
    /// defaultState.
    /// </summary>
    public bool shouldShowInfoButton()
    {
        if (this.isUnlocked())
        {
            return false;
        }
        if (this.defaultState == CarouselItemState.info)
        {
            return true;
        }
        return false;
	}
	
	public bool shouldShowSecretButton()
	{
		if(this.isUnlocked())
		{
			return false;
		}

		if( this.defaultState == CarouselItemState.secret)
		{	// gold and "? ? ?" slots have a secret state
			return true;
		}

		return false;
	}
	
	/// <summary>
	/// Resets to frame 0. An unlocked slot gets its unlocked material, animation and particles. A
	/// secret slot gets the black material, and any other locked slot gets the locked material with
	/// its particles stopped.
	/// </summary>
	public virtual void updateHeadDisplay()
	{
		this.swapper.setFrame(0);
		if (this.isUnlocked())
		{
			this.geometry.BroadcastMessage("activateSecondaryMovement", true, SendMessageOptions.DontRequireReceiver);
            this.swapper.changeMaterialOnAllFrames(this.unlockedMaterial);
            if ( this.secondaySwapper != null)
            {
                this.secondaySwapper.changeMaterialOnAllFrames(this.unlockedMaterial);
                this.secondaySwapper.startAnimation();
            }
            if ( this.itemParticleEffect != null)
            {
                this.itemParticleEffect.Play();
            }
            this.swapper.startAnimation();
		}
		else
		{
			this.geometry.BroadcastMessage("activateSecondaryMovement", false, SendMessageOptions.DontRequireReceiver);
			if (this.defaultState == CarouselItemState.secret)
			{
				this.swapper.changeMaterialOnAllFrames(this.blackMaterial);
                if ( this.secondaySwapper != null)
                {
                    this.secondaySwapper.changeMaterialOnAllFrames(this.blackMaterial);
                }
            }
            else
            {
                this.swapper.changeMaterialOnAllFrames(this.lockedMaterial);
                if ( this.secondaySwapper != null)
                {
                    this.secondaySwapper.changeMaterialOnAllFrames(this.lockedMaterial);
                }
                if (this.itemParticleEffect != null)
				{
                    this.itemParticleEffect.Stop(true);
                }
            }
        }
    }

    public void UpdateHeadPackDisplay()
	{
		updateHeadDisplay();
	}

    public void setInitialRotation()
    {
        CharacterHeadSpinner headSpinner = this.geometry.GetComponent<CharacterHeadSpinner>();
        if (headSpinner != null)
        {
            headSpinner.resetHeadRotation(0f, 250f);
        }
    }

    /// <summary>
    /// Destroys the main frames, then the effect frames; if there is no main swapper, neither is
    /// touched.
    /// </summary>
    public void destroyModels()
    {
        if (this.swapper == null)
        {
            return;
        }
        this.swapper.destroyFrames();
        if (this.secondaySwapper == null)
        {
            return;
        }
        this.secondaySwapper.destroyFrames();
    }
    
    public void addModel(GameObject theModel)
    {
        if (this.swapper == null)
        {
            return;
        }

        // Only the first model added stays active; later ones start hidden until the swapper shows
        // them.
        if ( this.swapper.modelsToSwap.Count > 0)
        {
            theModel.SetActive(false);
        }
        theModel.layer = base.gameObject.layer;
        this.swapper.modelsToSwap.Add(theModel);
    }

    public List<string> possibleTerrains()
    {
        return this.headMeta.selectableTerrainKeys;
    }
	
	public List<string> possibleShips()
	{
		return this.headMeta.selectableShipKeys;
	}
	 
	/// <summary>
	/// The reroll methods take new keys from VerticalProgressionController and store them in
	/// headMeta.
	/// </summary>
	public void rerollAlternateTerrains(int numberToReturn)
	{
		this.headMeta.newAlternateTerrainKeys( SingletonMono<VerticalProgressionController>.instance.rerollAlternateTerrains(numberToReturn));
	}

	public void rerollAlternateShips(int numberToReturn)
	{
		this.headMeta.newAlternateShipKeys( SingletonMono<VerticalProgressionController>.instance.rerollAlternateShips(numberToReturn));
	}

	public void rerollAlternateAbilities(int numberToReturn,string characterID)
	{
		this.headMeta.newAlternateAbilities( SingletonMono<VerticalProgressionController>.instance.rerollAlternateAbilities(numberToReturn, characterID));
	}

    public void changeTerrain(string key)
    {
        this.headMeta.changeTerrain( key );
    }
    
    public void changeShip(string key)
    {
        this.headMeta.changeShip( key );
    }
	
	public void changeAbilitySlotOne(string key)
	{
		this.headMeta.changeAbilitySlotOne(key);
	}

	public void changeAbilitySlotTwo(string key)
	{
		this.headMeta.changeAbilitySlotTwo(key);
	}

	public void changeAbilitySlotThree(string key)
	{
		this.headMeta.changeAbilitySlotThree(key);
	}
	
	/// <summary>
	/// Keeps the updateTimeDisplay loop running while it is true.
	/// </summary>
	public bool isSelected;
	
	/// <summary>
	/// A permanently unlocked item, other than "item_single_gun", switches to the gold material.
	/// </summary>
	private void checkBoostForMaterialChange()
	{
		if (EconomyController.itemIsPermanentlyUnlocked(this.itemIdKey))
		{
            if (this.itemIdKey == "item_single_gun")
			{
				return;
			}
            this.unlockedMaterial = this.swapper.getFirstMaterial();
            this.unlockedMaterial = goldMaterial;
		}
	}
}
