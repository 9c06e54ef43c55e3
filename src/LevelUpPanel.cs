/*
 * Shows the level-up screen for the current character. On move-in it fills the level icons and
 * shows the character's head in a RawImage, using the HeadDisplayRenderer found in the scene.
 * After move-in it animates the icon at index level − 1, and on move-out it hands control to
 * GameController.finalEndGamePanels.
 */
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 1591

public class LevelUpPanel : MonoBehaviour
{
    public CharacterLevelUI wingsHolder;
    public RawImage characterHeadHolder;
    string characterID;
    CharacterMeta character;
    protected HeadDisplayRenderer theHeadDisplay;
    public float characterHeadAngle = -20.0f;

    private const string panelName = "EndOfGame LevelUpPanel";

    public void panelWillMoveIn()
    {
        characterID = GameController.instance.currentCharacterKey;
        character = SpecialCharacterController.instance.getCharacterInfo(characterID);
        wingsHolder.fillIcons(character.level);

        theHeadDisplay = FindObjectOfType<HeadDisplayRenderer>();
        loadCharacterImage(theHeadDisplay);
    }

    public void panelDidMoveIn()
    {
        wingsHolder.popIcon(character.level - 1);
    }

    public void panelDidMoveOut()
    {
        GameController.instance.finalEndGamePanels();
    }


    private void loadCharacterImage(HeadDisplayRenderer headRenderer)
    {
        if (headRenderer == null)
        {
            MDebug.LogError("[LevelUpPanel] Head renderer is null");
            return;
        }

        CharacterSelectionController carousels = FindObjectOfType<CharacterSelectionController>();
        // The carousel slot for this character supplies the item key used to load the head model.
        CarouselItemSlot target = carousels.slotForID(characterID);

        headRenderer.activateHead(true);
        headRenderer.loadupHead(target.itemIdKey);

        // The RawImage shows the renderer's head texture.
        characterHeadHolder.texture = headRenderer.headSpinTexture;
    }
}
