/*
 * Exercises the backpack panels on an island prepared by QuestTests.Island. It covers map pins
 * found through a location trigger plus a mission pin, the notebook's bottle pages and list
 * navigation, the quest log's complete and abort buttons, and the escape key. Panels animate in
 * and out, so each test runs the engine past the show or hide time before checking AnimationState
 * or activeSelf. EngineHost.Exceptions is checked last to catch errors raised during those frames.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace EvnoVia.Tests
{
    /// <summary>The backpack's map, notebook and quest log panels, and the back key.</summary>
    public class PanelTests : GameTest
    {
        /// <summary>
        /// A trigger at the player's position discovers the Cave pin. The map then shows Cave with
        /// its icon, label and place, leaves Rockpool undiscovered, and drops the mission pin once
        /// that mission's objectives are done.
        /// </summary>
        [Fact]
        public void LocationTriggerDiscoversItsPinAndTheMapShowsItWithAMissionPin()
        {
            QuestTests.Island();
            // The mailbox returned here is what CompleteObjectives takes near the end to remove
            // the mission pin.
            var mailbox = QuestTests.Mission();
            var map = GameHud.Instance._mapPanel;
            Sprite icon = new Sprite(), undiscovered = new Sprite();
            MapPin Pin(string name) => map._Map.Find(name).GetComponent<MapPin>();
            bool At(MapPin pin, float x, float y) => Vector2.Distance(pin.GetComponent<RectTransform>().anchoredPosition, new Vector2(x, y)) < .01f;
            // Both pins get fresh sprites, so the sprite shown tells by reference whether a pin
            // counts as discovered.
            foreach (var name in new[] { "Cave", "Rockpool" })
                (Pin(name)._Icon, Pin(name)._UndiscoveredIcon) = (icon, undiscovered);
            var trigger = new GameObject("CaveEntry").AddComponent<SphereCollider>();
            trigger.isTrigger = true;
            trigger.transform.position = new Vector3(-20, 0, 0);
            trigger.gameObject.AddComponent<LocationInteractionTrigger>()._locationType = LocationType.Cave;
            // Putting the player inside the trigger sphere and stepping one frame fires the
            // trigger and records the discovery.
            CharacterLookup.Instance.Player.transform.position = trigger.transform.position;
            EngineHost.Step();
            Assert.Equal(new[] { "Cave" }, MapPanel.DAO.DiscoveredPins);

            GameHud.Instance.OnMapButton_Click();
            // 2.2 s covers the map's show animation.
            EngineHost.Run(2.2f);
            Assert.Equal(AnimatedPanelState.Shown, map.AnimationState);
            var cave = Pin("Cave");
            // The discovered pin shows its icon and name at anchored position (-160, 80). The
            // undiscovered one shows its other sprite and an empty label.
            Assert.Equal((icon, "Cave", true), (cave._IconImage.sprite, cave._LabelText.text, At(cave, -160, 80)));
            Assert.Equal((undiscovered, ""), (Pin("Rockpool")._IconImage.sprite, Pin("Rockpool")._LabelText.text));
            cave.GetComponent<Button>().onClick.Invoke();
            Assert.Equal(("Cave", "The cave of stories."), (map._PinNameText.text, map._PinDescriptionText.text));
            // Exactly one pin is the mission pin, placed at (40, -80). Clicking it fills the same
            // name and description fields as a location pin.
            var mission = map._Map.GetComponentsInChildren<MapPin>().Single(pin => pin.IsMission);
            mission.GetComponent<Button>().onClick.Invoke();
            Assert.Equal(("Post", "Check the mail", true), (map._PinNameText.text, map._PinDescriptionText.text, At(mission, 40, -80)));

            map._CloseButton.onClick.Invoke();
            EngineHost.Run(1);
            Assert.False(map.gameObject.activeSelf);
            // Closing the map brings the XP bar back.
            Assert.True(XpBar.Instance._Bar.activeSelf);
            MissionManager.Instance.CompleteObjectives(mailbox);
            // Once the mission's objectives are complete and the map is shown again, one frame
            // later no mission pin remains.
            map.gameObject.SetActive(true);
            EngineHost.Step();
            Assert.DoesNotContain(map._Map.GetComponentsInChildren<MapPin>(), pin => pin.IsMission);
            Assert.Empty(EngineHost.Exceptions);
        }

        /// <summary>
        /// Opening the notebook at a collected bottle shows that bottle's page with its title,
        /// image and link. From the list, an item forwards to its page and Back returns to the
        /// list.
        /// </summary>
        [Fact]
        public void NotebookShowsACaughtBottlesPageAndTheListForwardsAndBack()
        {
            QuestTests.Island();
            var sprite = new Sprite();
            // The page loads its image from this asset path, so the image shown can be checked by
            // reference.
            EngineHost.RegisterAsset("images/perspectives/LoveAndLoss", sprite);
            StoryManager.DAO.CollectedBottles.Add(MessageBottleType.LoveAndLoss);
            var notebook = GameHud.Instance.Notebook;
            var page = notebook._ContentPage;
            notebook.Open(MessageBottleType.LoveAndLoss);
            EngineHost.Run(0.6f);
            Assert.Equal(AnimatedPanelState.Shown, notebook.AnimationState);
            Assert.Equal("Love and Loss", page._titleText.text);
            Assert.Same(sprite, page._scrollRectContentTranform.GetComponentInChildren<Image>().sprite);
            var link = page._scrollRectContentTranform.GetComponentInChildren<TextLink>();
            Assert.Equal("talk to someone", link._Text.text);
            // The link's click writes its call to standard error. It is captured by swapping
            // Console.Error for a StringWriter and restored right after, so later output still
            // reaches the real stream.
            var log = new StringWriter();
            var stderr = Console.Error;
            Console.SetError(log);
            link.GetComponent<Button>().onClick.Invoke();
            Console.SetError(stderr);
            Assert.Contains("Application.OpenURL https://www.example.org/support", log.ToString());
            // Opened straight at a page, the notebook has no list to go back to, so Back stays
            // hidden.
            Assert.False(notebook._BackButton.gameObject.activeSelf);

            notebook._CloseButton.onClick.Invoke();
            EngineHost.Run(1);
            GameHud.Instance.OnNotebookButton_Click();
            EngineHost.Run(1.6f);
            Assert.True(notebook._ListPage.gameObject.activeSelf);
            var item = notebook._ListPage.GetComponentInChildren<BottleListItem>();
            Assert.Equal("Love and Loss", item._titleText.text);
            item.GetComponent<Button>().onClick.Invoke();
            // A page reached from the list shows Back instead of Close.
            Assert.True(page.gameObject.activeSelf && notebook._BackButton.gameObject.activeSelf);
            Assert.False(notebook._ListPage.gameObject.activeSelf || notebook._CloseButton.gameObject.activeSelf);
            notebook._BackButton.onClick.Invoke();
            Assert.True(notebook._ListPage.gameObject.activeSelf);
            Assert.False(page.gameObject.activeSelf);
            Assert.Empty(EngineHost.Exceptions);
        }

        /// <summary>A page with one paragraph is all description; a content part that opens on a link gets the link.</summary>
        [Fact]
        public void NotebookPageWithOneParagraphOrOpeningOnALink()
        {
            QuestTests.Island();
            var page = GameHud.Instance.Notebook._ContentPage;
            var message = ApplicationManager.Instance.MessageBottleDAO.Messages[MessageBottleType.Nature];
            // Texts takes the last n text components under the page content, inactive ones
            // included, so only the description's output is compared.
            string[] Texts(int last) => page._scrollRectContentTranform.GetComponentsInChildren<Text>(true).Select(t => t.text).TakeLast(last).ToArray();
            message.description = "One paragraph only.";
            page.Init(MessageBottleType.Nature, false);
            // A lone paragraph yields that paragraph followed by an empty text.
            Assert.Equal(new[] { "One paragraph only.", "" }, Texts(2));
            // The blank line splits two paragraphs. The second one opens on the link, giving an
            // empty text before "Help" and then " is near.".
            message.description = "A short note about the sea.\n\n[link url=\"https://www.example.org/help\"]Help[/link] is near.";
            page.Init(MessageBottleType.Nature, false);
            Assert.Equal(new[] { "A short note about the sea.", "", "Help", " is near." }, Texts(4));
        }

        /// <summary>The quest log button first asks about a change of circumstance; the log then lists path A's quests, and completing one gives XP, aborting one none.</summary>
        [Fact]
        public void QuestLogAfterChangeOfCircumstanceCompletesAndAborts()
        {
            QuestTests.Island();
            var story = StoryManager.Instance;
            // Path C with two active quests makes the quest log button start the Change of
            // Circumstance conversation first. Response 1 leaves the player on path A, as the
            // completed records show later.
            StoryManager.DAO.Variables["$questpath"] = "C";
            QuestManager.DAO.ActiveQuests.Add(new PlayerSessionDAO.ActiveQuestDAO(0));
            QuestManager.DAO.ActiveQuests.Add(new PlayerSessionDAO.ActiveQuestDAO(1));
            GameHud.Instance.OnQuestLogButton_Click();
            Assert.Equal("Change of Circumstance", story.LastConversationStarted);
            story.Continue();
            story.PlayerResponse(1);
            story.Continue();
            story.Continue();
            Assert.False(story.IsConversationActive);
            var log = GameHud.Instance.QuestLog;
            EngineHost.Run(1.6f);
            Assert.Equal(AnimatedPanelState.Shown, log.AnimationState);
            var items = log._QuestList.GetComponentsInChildren<Button>();
            // The list shows the dead quest index's first two names in order, and Abort stays
            // hidden until a quest is picked.
            Assert.Equal(ApplicationManager.Instance.DeadQuestIndexDAO.QuestList.Take(2), items.Select(item => item.GetComponentInChildren<Text>().text));
            Assert.False(log._AbortButton.gameObject.activeSelf);
            // Aborting quest 1 gives no XP reward. After a frame the list holds one item, quest 0,
            // and completing it spawns one reward.
            items[1].onClick.Invoke();
            log._AbortButton.onClick.Invoke();
            Assert.Empty(XpRewardFactory.Instance.ActiveRewards);
            EngineHost.Step();
            items = log._QuestList.GetComponentsInChildren<Button>();
            items.Single().onClick.Invoke();
            log._CompleteButton.onClick.Invoke();
            Assert.Single(XpRewardFactory.Instance.ActiveRewards);
            // Completed records keep their order: quest 1 aborted, then quest 0 completed, both on
            // path A.
            Assert.Equal(new[] { (QuestPath.A, 1, true), (QuestPath.A, 0, false) }, QuestManager.DAO.CompletedQuests.Select(quest => (quest.QuestPath, quest.QuestIndex, quest.Aborted)));
            Assert.Empty(EngineHost.Exceptions);
        }

        /// <summary>The back key closes whichever panel is shown (a notebook page opened from the list goes back to it first); with none shown it quits.</summary>
        [Fact]
        public void BackKeyClosesEachPanel()
        {
            QuestTests.Island();
            var hud = GameHud.Instance;
            void Back()
            {
                EngineHost.PressKey(KeyCode.Escape);
                EngineHost.Run(0.6f);
            }
            StoryManager.DAO.CollectedBottles.Add(MessageBottleType.Nature);
            // Each panel is opened by hand, given 0.6 s to show, then closed with escape. The
            // notebook is forwarded to a page first, so its first escape returns to the list and a
            // second one closes it.
            foreach (AnimatedPanel panel in new AnimatedPanel[] { hud._mapPanel, hud._fireflyPanel, hud.QuestLog, hud.Notebook })
            {
                panel.gameObject.SetActive(true);
                (panel as QuestLogPanel)?.Open();
                (panel as NotebookPanel)?.Open();
                (panel as NotebookPanel)?.Forward(MessageBottleType.Nature);
                EngineHost.Run(0.6f);
                Back();
                if (panel is NotebookPanel notebook)
                {
                    Assert.True(notebook._ListPage.gameObject.activeSelf && notebook.AnimationState == AnimatedPanelState.Shown);
                    Back();
                }
                Assert.False(panel.gameObject.activeSelf);
            }
            // With every panel closed, escape now quits.
            Assert.False(EngineHost.QuitRequested);
            Back();
            Assert.True(EngineHost.QuitRequested);
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
