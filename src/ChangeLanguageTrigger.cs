/*
 * Switches the game's language on click or submit and then hides the language list; outside play
 * mode, drawing gizmos renames the object after its language and passes that language to a child
 * LanguageUIText.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ChangeLanguageTrigger : MonoBehaviour, IPointerClickHandler, ISubmitHandler
{
  public SystemLanguage language;

  void OnDrawGizmos()
  {
    if (Application.isPlaying) return;
    name = language.ToString();
    var linker = GetComponentInChildren<LanguageUIText>();
    if ( linker != null)
    {
      linker.language = language;
    }
  }

  public void OnPointerClick(PointerEventData eventData)
  {
    LocalizationController.instance.userRequestLanguageChange(language);
    GameController.instance.menuController.hideLanguages();
  }

  public void OnSubmit(BaseEventData eventData)
  {
    OnPointerClick(null);
  }
}
