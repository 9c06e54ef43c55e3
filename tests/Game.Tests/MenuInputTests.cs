using InControl;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// Menu controls driven by keys, through the game's ControllerSupportManager and the UI selection.
public class MenuInputTests
{
    [Fact]
    public void AHeldArrowOnASelectedListSwitchClicksItsNextButtonOnce()
    {
        Fresh.Engine();
        var events = new GameObject("EventSystem");
        var system = events.AddComponent<EventSystem>();
        events.AddComponent<StandaloneInputModule>();
        var module = events.AddComponent<InControlInputModule>();
        new GameObject("Canvas").AddComponent<GraphicRaycaster>();
        var controllers = new GameObject("Controllers");
        controllers.SetActive(false);
        controllers.AddComponent<ControllerSupportManager>().InputModule = module;
        controllers.SetActive(true);
        var list = new GameObject("LanguageSwitch").AddComponent<ListSwitch>();
        list.navigation = new Navigation { mode = Navigation.Mode.None };
        list.prev = new GameObject("prev").AddComponent<Button>();
        list.next = new GameObject("next").AddComponent<Button>();
        int prevClicks = 0, nextClicks = 0;
        list.prev.onClick.AddListener(() => prevClicks++);
        list.next.onClick.AddListener(() => nextClicks++);
        Fresh.Frames(2);
        system.SetSelectedGameObject(list.gameObject);

        Input.SetKey(KeyCode.RightArrow, true);
        Fresh.Frames(10);

        Assert.Equal(1, nextClicks);
        Assert.Equal(0, prevClicks);
    }
}
