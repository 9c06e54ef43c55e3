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

    // On the desktop build the arrows move the focus down the keyboard-controls column; the highlight frame
    // comes on over the focused control and follows it, goes off on a touch; the button guide names the panel's keys;
    // arrows across a panel and Return or Space press the focused control.
    [Fact]
    public void OnTheDesktopBuildTheHighlightFrameFollowsTheFocus()
    {
        var game = Play.Start(Play.PastTutorial(), "--desktop");
        foreach (string command in new[] { "frames 600", "click options", "frames 30", "click KeyboardControlsButton", "frames 30" })
            game.Run(command);
        var frame = UINavFrame.instance.transform;
        var outline = frame.GetComponentInChildren<Image>(true);
        Assert.False(outline.enabled);

        game.Run("key DownArrow");   // the first key focuses the panel's first control (100 x 100, centred at y 200)
        game.Run("key DownArrow");
        Assert.Equal("RebindDownButton", EventSystem.current.currentSelectedGameObject.name);
        Assert.True(outline.enabled);
        Assert.Equal(new Vector3(-50f, 50f, 0f), frame.position);   // the frame's corner on the control's corner
        game.Run("key UpArrow");
        Assert.Equal(new Vector3(-50f, 150f, 0f), frame.position);
        var guide = ButtonGuide.instance;
        Assert.Equal(new[] { "Back", "Change", "Navigate" }, new[] { guide.backLabel.text, guide.submitLabel.text, guide.yNavLabel.text });
        Assert.False(guide.xNavParent.activeSelf);

        game.Run("touch 0.1 0.1");
        game.Run("lift");
        Assert.False(outline.enabled);

        // Submit presses the focused control: in the fire-mode panel Return picks the second mode, Space the first again;
        // the keyboard still in use, the keyboard controls come in with their first control focused, so two downs and
        // Return rebind the third.
        string run = "";
        foreach (string line in ("click LanguageBack\nframes 30\nclick FireModeButton\nframes 30\nkey RightArrow\nframes 5\nkey RightArrow\nframes 5\n"
            + "key Return\nframes 5\nscreen\nkey LeftArrow\nframes 5\nkey Space\nframes 5\nscreen\nclick backbutton\nframes 30\nscreen\n"
            + "click KeyboardControlsButton\nframes 30\nkey DownArrow\nframes 5\nkey DownArrow\nframes 5\nkey Return\nframes 2\nscreen").Split('\n'))
            run += game.Run(line);
        string[] screens = run.Split("[Player]");
        Assert.Contains("[FireModePanel]\n  text: Missiles\n", screens[0]);
        Assert.Contains("[FireModePanel]\n  text: Bullets\n", screens[1]);
        Assert.Contains("[OptionsPanel]", screens[2]);
        Assert.Contains("text: Up arrow\n  text: Down arrow\n  text: ??\n  text: Right arrow", screens[3]);

        // On the carousel Return presses its shown play control: the pilot is taken, back to the hangar. The daily reward's
        // claim is focused by the first key and pressed by Return.
        string[] pressed = Play.Run(Play.PastTutorial(), "frames 600\nclick backbutton\nframes 30\nclick PilotButton\nframes 120\nkey DownArrow\n"
            + "key Return\nframes 120\nscreen\nclick DailyRewardButton\nframes 60\nkey DownArrow\nkey Return\nframes 300\nscreen", "--desktop").Split("[Player]");
        Assert.Contains("[FitoutBottomButtons]", pressed[0]);
        Assert.Contains("[FreeGiftMoney]", pressed[1]);
    }

    // The keys close the what's-new popup and go up from Play to the options; back from a panel by keys:
    // up from the first control reaches the top back button (LanguageBack), Return presses it; in the fire-mode panel,
    // then in the options and in the coin shop (reached by Return on the not-enough-coins popup), Esc presses the back button (ExitButton);
    // in the key controls Esc cancels a listening rebind, then goes back to the options; Esc closes the quit popup it opened.
    [Fact]
    public void OnTheDesktopBuildUpThenReturnOrEscGoesBackFromThePanel()
    {
        string[] screens = Play.Run(Play.PastTutorial(), "frames 600\nkey DownArrow\nkey Return\nframes 30\nkey UpArrow\nkey UpArrow\nkey Return\nframes 30\n"
            + "click KeyboardControlsButton\nframes 30\nkey UpArrow\nkey UpArrow\nkey Return\nframes 30\nscreen\nclick FireModeButton\nframes 30\n"
            + "key Escape\nframes 30\nscreen\nkey Escape\nframes 30\nscreen\nclick options\nframes 30\nclick KeyboardControlsButton\nframes 30\nkey DownArrow\n"
            + "key Return\nkey Escape\nframes 30\nscreen\nkey Escape\nframes 30\nscreen\nclick backbutton\nframes 30\nkey Escape\nframes 30\nkey Escape\nframes 30\nscreen", "--desktop").Split("[Player]");
        Assert.Contains("[OptionsPanel]", screens[0]);
        Assert.DoesNotContain("[KeyboardControls]", screens[0]);
        Assert.Contains("[OptionsPanel]", screens[1]);
        Assert.DoesNotContain("[FireModePanel]", screens[1]);
        Assert.DoesNotContain("[OptionsPanel]", screens[2]);
        Assert.Contains("[FitoutTopButtons]", screens[2]);   // the hangar the options were opened from
        Assert.Contains("[KeyboardControls]", screens[3]);
        Assert.Contains("[OptionsPanel]", screens[4]);
        Assert.DoesNotContain("[QuitConfirmationPanel]", screens[5]);
        string shop = Play.Run(Play.PastTutorial(), "frames 600\nclick CoinMachineButton\nframes 120\nclick BuyPrizeButton\nframes 30\nkey RightArrow\nkey Return\nframes 60\n"
            + "key Escape\nframes 60\nscreen", "--desktop");
        Assert.Contains("[PrizeButtons]", shop);   // Esc in the coin shop goes back to the prize machine it was opened from
    }

    // On the in-game leaderboard (a marketplace that uses it) the focused list switch flips global/friends by left/right.
    [Fact]
    public void OnTheDesktopBuildRightOnTheLeaderboardsSwitchShowsTheFriendsBoard()
    {
        string run = Play.Run(Play.PastTutorial(), "frames 600\nclick scoresactive\nframes 60\nkey LeftArrow\nkey RightArrow\nframes 5\nscreen", "--desktop", "-marketplace", "steam");
        Assert.Contains("button: GlobalButton\n  button: FriendsButton (off)\n", Play.Panel(run, "LeaderboardPanel"));
    }

    // On the difficulty detail page the arrow greyed at the end hands the focus to the other one
    // (InactiveNavRedirect): Return on next reaches the last level, Return again goes back one.
    [Fact]
    public void OnTheDesktopBuildAGreyedDifficultyArrowHandsTheFocusToTheOther()
    {
        string run = Play.Run(Play.PastTutorial(), "frames 600\nclick options\nframes 30\nclick DifficultyHardButton\nframes 60\nclick HardDetailButton\n"
            + "frames 30\nkey RightArrow\nkey RightArrow\nkey Return\nframes 5\nkey Return\nframes 5\nscreen", "--desktop");
        Assert.Contains("text: Hard\n", Play.Panel(run, "DifficultyDetailPanel"));
    }
}
