/*
 * Drives the difficulty options panel. The current level from DifficultyController sets the name
 * label, the description and the icon highlights, and the panel refreshes them whenever a new
 * level is chosen. Buttons and icons are indexed by the DifficultyLevel integer value, so their
 * array order must match the enum. It also opens and closes the detail and info panels through
 * GameController, swapping back buttons and the header around them.
 */
using UnityEngine;
using UnityEngine.UI;
using Renronex;

public class DifficultyPanel : SingletonMono<DifficultyPanel>, IVariableDefaultSelectable
{
    public UnityEngine.GameObject headerText;
	public Selectable[] difficultyButtons;
	public Image[] difficultyIcons;
	public Text difficultyNameLabel;
	public Text description;
	
    /// <summary>
    /// Static so other code can check visibility without a reference; set true on move-in and false
    /// on move-out.
    /// </summary>
    public static bool isShowing { get; private set; }
    public Selectable defaultSelectable { get { return difficultyButtons[(int)DifficultyController.instance.currentDifficulty]; } }

    public void showDifficultyOptions()
    {
        GameController.instance.menuController.showDifficulties();
    }

    public void hideDifficultyOptions()
    {
        GameController.instance.showOptionsMenu();
    }

    void panelWillMoveIn()
    {
        isShowing = true;
        SetDetails();
    }

    /// <summary>
    /// level is cast to DifficultyLevel without a range check, so callers must pass a defined enum
    /// value.
    /// </summary>
    public void SelectNewDifficulty(int level)
    {
        DifficultyLevel dLevel = (DifficultyLevel)level;
        MDebug.LogSeaFoam("[DifficultyPanel] Changing difficulty to " + dLevel);
        DifficultyController.instance.changeDifficulty(dLevel);
        SetDetails();
    }
    
    void SetDetails()
    {
        int currentIndex = (int)DifficultyController.instance.currentDifficulty;
        var currentDifficulty = (DifficultyLevel)currentIndex;
        var difficultyString = currentDifficulty.ToString();
        // Keys are built from the enum name and upper-cased, so a level named X reads
        // DIFFICULTY_LABEL_X and DIFFICULTY_DESCRIPTION_X; the description's <1> placeholder
        // becomes that level's bonusTickets count.
        difficultyNameLabel.text = LocalizationController.stringForKey(("DIFFICULTY_LABEL_" + difficultyString).ToUpper());
        var settings = DifficultyController.instance.getDifficultySettings(difficultyString);
        description.text = LocalizationController.stringForKey(("DIFFICULTY_DESCRIPTION_" + difficultyString).ToUpper()).Replace("<1>", settings.bonusTickets.ToString());
        for (int i = 0; i < difficultyIcons.Length; i++)
        {
            difficultyIcons[i].color = i == currentIndex ? Color.white : Color.black;
        }
    }

    void panelWillMoveOut()
    {
        isShowing = false;
    }

    public void showDetailForDifficulty(int difficulty)
    {
        GameController.instance.hidePanelWithName("DifficultyBackButton");
        // The detail panel is given its level before it is shown, so it appears already filled in.
        GameController.instance.interfacePanels.panelWithName("DifficultyDetailPanel").GetComponent<DifficultyDetailPanel>().ShowLevelDetails((DifficultyLevel)difficulty);
        GameController.instance.showPanelWithName("DifficultyDetailPanel", 0);
        GameController.instance.showPanelWithName("DifficultyDetailBackButton", 0.1f);
    }

    public void ShowInfo()
    {
        GameController.instance.showPanelWithName("DifficultyInfoPanel", 0.1f);
        GameController.instance.hidePanelWithName("DifficultyBackButton");
        headerText.SetActive(false);
    }

    public void hideInfo()
    {
        GameController.instance.showPanelWithName("DifficultyBackButton", 0.1f);
        GameController.instance.hidePanelWithName("DifficultyInfoPanel");
        headerText.SetActive(true);
    }

    public void MoveToRandomDifficulty()
    {
       
    }
}
