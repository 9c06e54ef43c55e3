/*
 * Shows the current daily mission's objective and as many of its modifiers as there are listing
 * rows, refreshing when a mission starts and on first player input. Each modifier's name gets a
 * symbol and colour from its tags: positive, negative, or neutral when it has neither.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Ellavex;

public class CockpitMissionDisplay : MonoBehaviour 
{
  public Text objectiveListing;
  public ModifierListing[] modifierListings;
  public Color modifierColorPositive;
  public Color modifierColorNegative;
  public Color modifierColorNeutral;
  public void bootstrap()
  {
    NotificationServer.instance.addObserver(gameObject, "DailyMissionWasStarted", (object mission) => UpdateModifierFields(mission as DailyMission));
    NotificationServer.instance.addObserver(gameObject, "FirstPlayerInputNotification", () => UpdateModifierFields(SingletonMono<DailyMissionController>.instance.currentDailyMission));
  }

  /// <summary>
  /// Every row is hidden first, so rows from a mission with more modifiers do not linger; a null
  /// mission leaves all rows hidden and the objective blank.
  /// </summary>
  private void UpdateModifierFields(DailyMission mission)
  {
    if(!Cockpit.visible)
      return;

    for(int i = 0;i < modifierListings.Length;i++)
      modifierListings[i].gameObject.SetActive(false);

    if(mission == null)
    {
      objectiveListing.text = string.Empty;
      return;
    }

    objectiveListing.text = mission.objective.localizedName;
    var modifiers = mission.modifiers;
    // Modifiers beyond the row count are not shown; e.g. 5 modifiers and 3 rows show the first 3.
    int minValue = Mathf.Min(modifiers.Count, modifierListings.Length);
    for(int i = 0;i < minValue;i++)
    {
      modifierListings[i].gameObject.SetActive(true);
      string localizedName = LocalizationController.stringForKey(modifiers[i].localizedNameKey);
      modifierListings[i].modifierName.text = localizedName;
      bool isPositive = modifiers[i].tags.Contains("positive");
      bool isNegative = modifiers[i].tags.Contains("negative");
      modifierListings[i].plusSymbol.SetActive(isPositive);
      modifierListings[i].minusSymbol.SetActive(isNegative);
      // A modifier tagged both ways shows both symbols but takes the positive colour.
      if(isPositive)
        modifierListings[i].modifierName.color = modifierColorPositive;
      else if(isNegative)
        modifierListings[i].modifierName.color = modifierColorNegative;
      else
        modifierListings[i].modifierName.color = modifierColorNeutral;
    }
  }
}
