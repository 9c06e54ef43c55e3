// The main scene's video options (desktop: resolution, full screen, anti-aliasing, vSync)
// and the difficulty panels (the list in DifficultyLevel order, the detail page with previous/next and set).
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    public static partial class ScenePanels
    {
        /// <summary>
        /// Adds a VideoOptions component to the VideoOptions panel and points each of its text,
        /// slider and button fields at a newly made control whose handler calls back into that same
        /// component. It then builds the separate prompt panel that is shown for changes that have
        /// not been applied.
        /// </summary>
        static void Video(MenuController menu)
        {
            var panel = P("VideoOptions");
            var video = panel.gameObject.AddComponent<VideoOptions>();
            var t = panel.transform;
            video.resolutionText = Kit.Label(t, "ResolutionText");
            // Resolution changes reach SetResolution as whole-number slider values, one per step.
            video.resSlider = Slider(t, "ResolutionSlider", video.SetResolution);
            video.fullscreenText = Kit.Label(t, "FullscreenText");
            video.fullscreenTurnOnButton = B(panel, "FullscreenOnButton", () => video.SetFullscreen(true));
            video.fullscreenTurnOffButton = B(panel, "FullscreenOffButton", () => video.SetFullscreen(false));
            video.antialiasingText = Kit.Label(t, "AntialiasingText");
            video.antialiasingSlider = Slider(t, "AntialiasingSlider", video.SetAntialiasing);
            // Set after the slider is made, so the anti-aliasing slider keeps Unity's default
            // minimum of 0 and offers the four whole steps 0, 1, 2 and 3.
            video.antialiasingSlider.maxValue = 3;
            video.vSyncText = Kit.Label(t, "VSyncText");
            video.vSyncTurnOnButton = B(panel, "VSyncOnButton", () => video.SetVsync(true));
            video.vSyncTurnOffButton = B(panel, "VSyncOffButton", () => video.SetVsync(false));
            // This button is the only control wired to Apply; its child label carries the text
            // Apply.
            video.applyButton = B(panel, "ApplyButton", video.Apply);
            Kit.Label(video.applyButton.transform, "Label", "Apply");

            var unapplied = P("UnappliedVideoOptionsPanel");
            Kit.Label(unapplied.transform, "Title", "Apply the changed video options?");
            // YES and NO both close the video options through the menu, passing true from the
            // apply button and false from the discard button.
            B(unapplied, "PromptApplyButton", () => menu.closeVideoOptionsFromPrompt(true), "YES");
            B(unapplied, "PromptDiscardButton", () => menu.closeVideoOptionsFromPrompt(false), "NO");
        }

        /// <summary>
        /// Every slider made here snaps to whole numbers and forwards each new value to the given
        /// handler as a float, so a handler can cast it to an index without rounding.
        /// </summary>
        static Slider Slider(Transform parent, string name, UnityAction<float> onChange)
        {
            var slider = Kit.MakeUi<Slider>(name, parent);
            slider.wholeNumbers = true;
            slider.onValueChanged.AddListener(onChange);
            return slider;
        }

        /// <summary>
        /// Index i of this array is the level number handed to SelectNewDifficulty and
        /// showDetailForDifficulty, and it also builds the object names and label keys. The menu's
        /// four fixed button fields read indices 0 to 3, so the array must keep at least four
        /// entries in this order.
        /// </summary>
        static readonly string[] levels = { "Easy", "Medium", "Hard", "Extreme" };

        static void Difficulty(MenuController menu)
        {
            var list = P("DifficultyPanel", "DIFFICULTY");
            var difficulty = list.gameObject.AddComponent<DifficultyPanel>();
            // The list panel must already hold a child named Title, because Transform.Find returns
            // null when there is none and reading gameObject from it would then fail.
            difficulty.headerText = list.transform.Find("Title").gameObject;
            difficulty.difficultyButtons = new Selectable[levels.Length];
            difficulty.difficultyIcons = new Image[levels.Length];
            var detailPanel = P("DifficultyDetailPanel");
            var detail = detailPanel.gameObject.AddComponent<DifficultyDetailPanel>();
            detail.icons = new GameObject[levels.Length];
            // These are gathered only so the four option-panel buttons can be handed to the menu's
            // named fields after the loop.
            var optionButtons = new GameObject[levels.Length];
            var options = P("OptionsPanel");
            for (int i = 0; i < levels.Length; i++)
            {
                // A per-pass copy is needed because the lambdas capture variables; capturing i
                // itself would give every button the value 4 that i holds once the loop ends.
                int level = i;
                // For Easy this gives DIFFICULTY_LABEL_EASY, and the same key labels both the
                // option button and the list button of that level.
                string label = "DIFFICULTY_LABEL_" + levels[i].ToUpper();
                // The options panel shows the button of the current level; each opens the list.
                optionButtons[i] = B(options, "Difficulty" + levels[i] + "Button", menu.showDifficulties, label).gameObject;
                difficulty.difficultyButtons[i] = B(list, levels[i] + "Button", () => difficulty.SelectNewDifficulty(level), label);
                difficulty.difficultyIcons[i] = Kit.MakeUi<Image>(levels[i] + "Icon", list.transform);
                // Each level gets two list buttons: the plain one selects the level directly, and
                // the Detail one opens the detail page at that level.
                B(list, levels[i] + "DetailButton", () => difficulty.showDetailForDifficulty(level));
                // Detail icons follow the same index order as the list, so icons[level] belongs to
                // the level with that number.
                detail.icons[i] = Kit.Ui(levels[i] + "Icon", detailPanel.transform);
            }
            menu.difficultyEasyButton = optionButtons[0];
            menu.difficultyMediumButton = optionButtons[1];
            menu.difficultyHardButton = optionButtons[2];
            menu.difficultyExtremeButton = optionButtons[3];
            difficulty.difficultyNameLabel = Kit.Label(list.transform, "DifficultyName");
            difficulty.description = Kit.Label(list.transform, "DifficultyDescription");
            B(list, "DifficultyInfoButton", difficulty.ShowInfo);
            // The info panel's close button returns to the list component's hideInfo, which pairs
            // with ShowInfo on the info button above.
            B(P("DifficultyInfoPanel"), "dismiss button", difficulty.hideInfo, "CLOSE");

            detail.difficultyNameLabel = Kit.Label(detailPanel.transform, "DifficultyName");
            detail.description = Kit.Label(detailPanel.transform, "DifficultyDescription");
            // Previous, next and set are all handled by the detail component, which is separate
            // from the list component; none of these buttons call the list's handlers.
            detail.prevButton = B(detailPanel, "PrevButton", detail.showPrevDifficulty);
            detail.nextButton = B(detailPanel, "NextButton", detail.showNextDifficulty);
            detail.setButton = B(detailPanel, "SetButton", detail.setDifficulty, "YES");
            B(detailPanel, "DetailInfoButton", detail.ShowInfo);
        }
    }
}
