// The achievements and leaderboard screens: their scroll lists with one listing a row, the level rows, the unlock
// banner, the badge on the hangar's achievements button, the platform achievements button; the pilot's XP bar.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Adds the game's achievement, leaderboard and progression components onto objects already
    /// under the canvas, found by path; a missing path throws on Find's null result.
    /// </summary>
    public static class SceneAchievements
    {
        /// <summary>
        /// Makes count Image objects named name0 to name(count-1): ("Star", 3) gives Star0, Star1
        /// and Star2.
        /// </summary>
        static GameObject[] Children(Transform parent, string name, int count)
        {
            var list = new GameObject[count];
            for (int i = 0; i < count; i++) list[i] = Kit.MakeUi<Image>(name + i, parent).gameObject;
            return list;
        }

        /// <summary>
        /// One Image of the same name inside each parent, so result[i] belongs to parents[i].
        /// </summary>
        static GameObject[] Inside(GameObject[] parents, string name)
        {
            var list = new GameObject[parents.Length];
            for (int i = 0; i < parents.Length; i++) list[i] = Kit.MakeUi<Image>(name, parents[i].transform).gameObject;
            return list;
        }

        // A ScrollRect with its viewport (600 x 800) and the content the listings go into.
        static ScrollRect List(Transform panel)
        {
            // Scrolls vertically only.
            var scroll = Kit.MakeUi<ScrollRect>("List", panel);
            scroll.horizontal = false;
            // The viewport and content are bare RectTransforms with no Image or Mask.
            scroll.viewport = (RectTransform)Kit.Ui("Viewport", scroll.transform).transform;
            scroll.viewport.sizeDelta = new Vector2(600f, 800f);
            scroll.content = (RectTransform)Kit.Ui("Content", scroll.viewport).transform;
            return scroll;
        }

        /// <summary>
        /// Both scroll panels share these values: banners 100 units tall, the focused one 150, and
        /// a 0.25 s snap. The constraints repeat ScrollPanel's own.
        /// </summary>
        static void Sizes<TListing, TPanel>(ScrollPanel<TListing, TPanel> panel, ScrollRect scroll) where TListing : MonoBehaviour, IScrollListing where TPanel : ScrollPanel<TListing, TPanel>
        {
            panel.scrollRect = scroll;
            panel.bannerHeight = 100f;
            panel.focusedHeight = 150f;
            panel.snapDuration = 0.25f;
            panel.snapAtVelocity = 0.1f;
            panel.bannerGrey = Color.grey;
            panel.focusColor = Color.white;
        }

        public static void Build(Transform canvas, MenuController menu)
        {
            // The panel object already exists in the canvas; only the component is added here.
            var ach = canvas.Find("AchievementsPanel").gameObject.AddComponent<AchievementsPanel>();
            var scroll = List(ach.transform);
            Sizes(ach, scroll);
            ach.listParent = scroll.content;
            // Eight rows are made ahead of time under the scroll content.
            for (int i = 0; i < 8; i++)
            {
                var row = Kit.Ui("AchievementListing" + i, scroll.content);
                row.AddComponent<LayoutElement>();
                row.AddComponent<Image>();
                var listing = row.AddComponent<AchievementListing>();
                listing.bannerImage = row.GetComponent<Image>();
                listing.achievementText = Kit.Label(row.transform, "Name");
                listing.numberText = Kit.Label(row.transform, "Number");
                listing.icon = Kit.MakeUi<Image>("Icon", row.transform);
                // Three star holders, each with an InProgress and an Unlocked image, index-aligned
                // across the three arrays.
                listing.starParents = Children(row.transform, "Star", 3);
                listing.inProgressStars = Inside(listing.starParents, "InProgress");
                listing.unlockedStars = Inside(listing.starParents, "Unlocked");
            }
            ach.descriptionText = Kit.Label(ach.transform, "Description");
            ach.currProgressText = Kit.Label(ach.transform, "Progress");
            ach.streakInfo = Kit.Ui("StreakInfo", ach.transform);
            ach.streakProgressText = Kit.Label(ach.streakInfo.transform, "Streak");
            ach.streakDotsParent = Kit.Ui("StreakDots", ach.streakInfo.transform).transform;
            // The returned array is dropped; only the parent transform is handed to the panel.
            Children(ach.streakDotsParent, "Dot", 10);
            ach.dotsParent = Kit.Ui("Dots", ach.transform).transform;
            Children(ach.dotsParent, "Dot", 10);
            // Three level rows, Level1 to Level3, whose rank labels read "1" to "3".
            ach.levelListings = new AchievementLevelListing[3];
            for (int i = 0; i < 3; i++)
            {
                var level = ach.levelListings[i] = Kit.MakeUi<AchievementLevelListing>("Level" + (i + 1), ach.transform);
                level.countText = Kit.Label(level.transform, "Count");
                level.rankText = Kit.Label(level.transform, "Rank", (i + 1).ToString());
                level.unlockedStar = Kit.Ui("Unlocked", level.transform);
                level.inProgressStar = Kit.Ui("InProgress", level.transform);
                level.lockedStar = Kit.Ui("Locked", level.transform);
            }
            // The back button is taken from an existing object under the canvas rather than made
            // here.
            ach.backButton = canvas.Find("AchievementsBackButton/backbutton").GetComponent<Button>();
            ach.coinExplodeOverlay = Kit.MakeUi<RawImage>("CoinExplodeOverlay", ach.transform);
            // The overlay starts hidden.
            ach.coinExplodeOverlay.gameObject.SetActive(false);
            ach.headerText = Kit.Localized(ach.transform, "Header", "ACHIEVEMENTS").gameObject;
            ach.achievementRewardPause = 0.5f;

            var info = canvas.Find("AchievementsInfoPanel");
            Kit.Localized(info, "Title", "ACHIEVEMENTS");
            // The button is named "dismiss button" and calls ach.hideInfo, so the host's click
            // command reaches it as "click dismiss button".
            Kit.Localized(Kit.Btn(info, "dismiss button", ach.hideInfo).transform, "Label", "CONTINUE");

            var banner = canvas.Find("AchievementUnlockedBanner").gameObject.AddComponent<AchievementDisplay>();
            banner.nameText = Kit.Label(banner.transform, "Name");
            banner.starParents = Children(banner.transform, "Star", 3);
            banner.unlockedStars = Inside(banner.starParents, "Unlocked");

            // The hangar's achievements button blinks and shows the count of levels whose tickets are unclaimed.
            var button = canvas.Find("FitoutBottomButtons/AchievementsButton");
            // The two sprites come from Resources through Kit.Art; a missing one is null.
            var blinker = button.gameObject.AddComponent<AchievementsButtonBlinker>();
            blinker.theButtonImage = button.GetComponent<Image>();
            blinker.sprites = new[] { Kit.Art<Sprite>("achievements_button_0"), Kit.Art<Sprite>("achievements_button_1") };
            // The badge starts inactive.
            blinker.badge = Kit.Ui("Badge", button, false);
            blinker.badgeCount = Kit.Label(blinker.badge.transform, "BadgeCount");

            var os = canvas.Find("FitoutTopButtons/AchievementsOSButton");
            var osButton = os.gameObject.AddComponent<AchievementsOSButton>();
            osButton.showAchievementOSButton = os.GetComponent<Button>();
            osButton.buttonImage = os.GetComponent<Image>();
            osButton.iconImage = Kit.MakeUi<Image>("Icon", os);
            // The listener is added in code, so a click calls tryToShowOsAchievementScreen.
            osButton.showAchievementOSButton.onClick.AddListener(osButton.tryToShowOsAchievementScreen);

            // Built after the achievements objects, on the same canvas.
            Leaderboard(canvas);
            Progression(canvas);
        }

        // The pilot's XP bar (shown by VerticalProgressionController when its switch is on) with its dots and playhead.
        static void Progression(Transform canvas)
        {
            // A VerticalProgressionController must already be in the scene, or this line throws.
            Object.FindObjectOfType<VerticalProgressionController>().bannerDisplayTime = 3f;
            var bar = canvas.Find("LevelProgressBanner").gameObject.AddComponent<LevelProgressBanner>();
            bar.dotsHolder = Kit.Ui("Dots", bar.transform).transform;
            Children(bar.dotsHolder, "Dot", 10);
            bar.playhead = Kit.Ui("Playhead", bar.transform).transform;
            bar.currentPointsLabel = Kit.Label(bar.transform, "Points");
            // Linear from 0.5 at time 0 to 1.5 at time 1.
            bar.boxMoveTimeCurve = Kit.Curve(0.5f, 1.5f);
            bar.dotFlashTime = 0.1f;
        }

        static void Leaderboard(Transform canvas)
        {
            var board = canvas.Find("LeaderboardPanel").gameObject.AddComponent<LeaderboardPanel>();
            // A second component on the same panel object, holding the two board IDs.
            var steam = board.gameObject.AddComponent<SteamController>();
            steam.highScoresBoardID = "highscores";
            steam.ballScoresBoardID = "ballscores";
            var scroll = List(board.transform);
            Sizes(board, scroll);
            board.listParent = scroll.content;
            board.numTopEntries = 10;
            board.numEntriesNearPlayer = 3;
            // Seventeen rows made ahead of time, all inactive.
            for (int i = 0; i < 17; i++)
            {
                var row = Kit.Ui("LeaderboardListing" + i, scroll.content, false);
                row.AddComponent<LayoutElement>();
                row.AddComponent<Image>();
                var listing = row.AddComponent<LeaderboardListing>();
                listing.bannerImage = row.GetComponent<Image>();
                listing.rankText = Kit.Label(row.transform, "Rank");
                listing.nameText = Kit.Label(row.transform, "Name");
                listing.scoreText = Kit.Label(row.transform, "Score");
                listing.pilotText = Kit.Label(row.transform, "Pilot");
                listing.boostText = Kit.Label(row.transform, "Boost");
                listing.icon = Kit.MakeUi<RawImage>("PilotIcon", row.transform);
                listing.boostIcon = Kit.MakeUi<RawImage>("BoostIcon", row.transform);
            }
            // Inactive, 600 wide like the viewport and 50 tall.
            board.sectionSpacer = (RectTransform)Kit.Ui("Spacer", scroll.content, false).transform;
            board.sectionSpacer.sizeDelta = new Vector2(600f, 50f);
            board.descriptionText = Kit.Label(board.transform, "Description");
            board.currRank = Kit.Label(board.transform, "Rank");
            board.boardHeader = Kit.Label(board.transform, "Header");
            // The header object is the same one as the boardHeader label.
            board.headerText = board.boardHeader.gameObject;
            board.waitOverlay = Kit.Ui("WaitOverlay", board.transform);
            // Each button calls the panel method that switches the board scope or mode.
            board.globalButton = Kit.Btn(board.transform, "GlobalButton", board.SetGlobal);
            board.friendsButton = Kit.Btn(board.transform, "FriendsButton", board.SetFriends);
            board.normalModeButton = Kit.Btn(board.transform, "NormalModeButton", board.SetHighScoreBoard);
            board.ballModeButton = Kit.Btn(board.transform, "BallModeButton", board.SetBallModeBoard);
            // Only a localized title is added to the existing error panel.
            Kit.Localized(canvas.Find("LeaderboardErrorPanel"), "Title", "error");
        }
    }
}
