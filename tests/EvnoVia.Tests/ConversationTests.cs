/*
 * Tests the story layer without a full scene: Story builds the application, story and character
 * managers and returns the active StoryManager. The tests drive conversations through
 * StartConversation, UserInput, PlayerResponse and Continue while listening to the line and
 * response events. They check the saved story state, analytics, the order of end handlers,
 * variable substitution, parsed conditions, the CSV reader and the localised string table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace EvnoVia.Tests
{
    public class ConversationTests : GameTest
    {
        static StoryManager Story()
        {
            Scenes.Root<ApplicationManager>("ApplicationManager");
            Scenes.Root<StoryManager>("StoryManager");
            Scenes.Root<CharacterLookup>("CharacterLookup");
            Scenes.Activate();
            return StoryManager.Instance;
        }

        [Fact]
        public void IntroductionPlaysLineByLineAndSavesItsState()
        {
            var story = Story();
            var lines = new List<string>();
            List<ConversationLine> responses = null;
            // Lines are formatted as they arrive, so variables set by user input appear in later
            // lines.
            story.OnConversationLine += line => lines.Add(story.FormatMasterText(line.MasterText));
            story.OnConversationResponses += r => responses = r.ToList();
            story.StartConversation("Introduction");
            story.UserInput("Ada");
            story.UserInput("40");
            story.Continue();
            Assert.Equal(2, responses.Count);
            // Response 1 sets $questpath to A and $lovedone to its default; three more Continues
            // end the conversation after five lines.
            story.PlayerResponse(1);
            story.Continue();
            story.Continue();
            story.Continue();
            Assert.False(story.IsConversationActive);
            Assert.Contains("to meet you, Ada.", lines[1]);
            Assert.StartsWith("I am so sorry", lines[3]);
            Assert.StartsWith("Here is a map", lines[4]);
            Assert.Equal(5, lines.Count);
            // A fresh session loaded from storage shows the state was saved, not only held in
            // memory.
            var saved = new PlayerSessionDAO();
            saved.Load();
            Assert.Equal(new[] { "Ada", "40", "A", "your loved one" }, new[] { "$name", "$age", "$questpath", "$lovedone" }.Select(v => saved.Story.Variables[v]));
            Assert.Contains(ItemType.Map, saved.Story.Inventory);
            Assert.Contains("introduction", saved.Story.DisplayedConversations);
        }

        [Fact]
        public void AgeIsReportedInBandsAndNameIsNot()
        {
            var story = Story();
            // Each pair of ages straddles a band edge; "old" is not a number, so its event carries
            // no range, yet it is still stored as the age.
            var ages = new[] { "7", "8", "12", "13", "18", "19", "25", "26", "40", "41", "60", "61", "old" };
            foreach (var age in ages)
            {
                story.StartConversation("Introduction");
                story.UserInput("Ada");
                story.UserInput(age);
                story.StopConversation();
            }
            // Thirteen ages give exactly thirteen User Input events, so entering the name adds
            // none.
            Assert.Equal(new object[] { "<8", "8-12", "8-12", "13-18", "13-18", "19-25", "19-25", "26-40", "26-40", "41-60", "41-60", ">60", null },
                EngineHost.AnalyticsEvents.Where(e => e.name == "User Input").Select(e => e.data.TryGetValue("$ageRange", out var r) ? r : null));
            Assert.Equal("old", StoryManager.DAO.Variables["$age"]);
        }

        [Fact]
        public void ConversationStartedByAnEndHandlerWaitsForAllHandlers()
        {
            var story = Story();
            bool activeInHandlers = true;
            Action first = null;
            // The handler removes itself before starting Exit Cave, so it does not fire again when
            // that conversation ends.
            first = () => { story.OnConversationEnd -= first; story.StartConversation("Exit Cave"); };
            story.OnConversationEnd += first;
            story.OnConversationEnd += () => activeInHandlers &= story.IsConversationActive;
            story.StartConversation("Enter Cave");
            story.Continue();
            // The second handler saw no active conversation, so Exit Cave started only after every
            // end handler had run.
            Assert.False(activeInHandlers);
            Assert.True(story.IsConversationActive);
            Assert.Equal("Exit Cave", story.LastConversationStarted);

            // One queued that ends at once plays once.
            story.Story.Conversations["Quiet"] = new() { new ConversationLine("Guide", StoryCondition.Parse(""), new List<ConversationActionDetails>(), "") };
            int ends = 0;
            Action queue = null;
            queue = () => { story.OnConversationEnd -= queue; story.StartConversation("Quiet"); };
            story.OnConversationEnd += queue;
            // Ends are counted for Exit Cave and Quiet; a third end would fail the assert inside
            // the handler.
            story.OnConversationEnd += () => Assert.True(++ends <= 2);
            story.Continue();
            Assert.Equal(2, ends);
            Assert.False(story.IsConversationActive);
        }

        /// <summary>Each variable is put in once: one right after an empty value is still replaced, a value holding its own name stays as typed.</summary>
        [Fact]
        public void VariablesAreReplacedOnce()
        {
            var story = Story();
            StoryManager.DAO.Variables["$lovedone"] = "";
            StoryManager.DAO.Variables["$name"] = "Jo$name";
            // $lovedone becomes empty and the $name right after it is still found, while Jo$name
            // is inserted once and not expanded again.
            Assert.Equal("Hello Jo$name.", story.FormatMasterText("Hello $lovedone$name."));
        }

        [Fact]
        public void ConditionsNestAndTestTheLiveState()
        {
            Story();
            var vars = StoryManager.DAO.Variables;
            vars["$age"] = "10";
            vars["$questpath"] = "A";
            StoryManager.DAO.Inventory.Add(ItemType.Net);
            bool Test(string condition) => StoryCondition.Parse(condition).Test();
            // Parsed once, the condition reads the state on each Test, so adding mailbox flips it;
            // Displayed(Mailbox) matches the lower-case entry.
            var notDisplayed = StoryCondition.Parse("Not(Displayed(Mailbox))");
            Assert.True(notDisplayed.Test());
            StoryManager.DAO.DisplayedConversations.Add("mailbox");
            Assert.False(notDisplayed.Test());
            Assert.True(Test(""));
            // Function names are case-insensitive and nest; with age 10, a net and no map, the
            // first holds and the next fails because $age > 10 is false.
            Assert.True(Test("and(hasitem(net), Or(HasItem(Map), Comparison($age >= 10)), Not(Comparison($age < 9)))"));
            Assert.False(Test("Or(HasItem(Map), And(HasItem(Net), Comparison($age > 10)))"));
            Assert.True(Test("Comparison($age <= 10)"));
            // $questpath == a matches the stored A regardless of case, and an unset variable
            // compares equal to an empty value.
            Assert.True(Test("Comparison($questpath == a)"));
            Assert.True(Test("Comparison($unset == )"));
            // An unknown function name is rejected at parse time.
            Assert.Throws<ArgumentException>(() => StoryCondition.Parse("Bogus(1)"));
        }

        /// <summary>Each condition on the game's progress is false, then true once the game's classes reach that state.</summary>
        [Fact]
        public void ProgressConditionsFollowTheGame()
        {
            Story();
            var missions = Scenes.Root<MissionManager>("MissionManager");
            missions._Missions.Add(new MissionManager.Mission { Name = "Post" });
            Scenes.Activate();
            var session = ApplicationManager.Instance.PlayerSessionDAO;
            var quests = StoryManager.Instance.Quests;
            string[] conditions = { "LocationDiscovered(Cave)", "MissionActive(Post)", "MissionComplete(Post)", "AllMissionsComplete", "ActiveQuests", "AllQuestsComplete", "XpLevel(2)", "HasSosCrystal", "Random(0)", "Random(1)" };
            bool[] Test() => conditions.Select(c => StoryCondition.Parse(c).Test()).ToArray();
            // Random(0) stays false and Random(1) true in every state, while the other conditions
            // start false.
            Assert.Equal(new[] { false, false, false, false, false, false, false, false, false, true }, Test());

            session.Map.DiscoveredPins.Add("Cave");
            missions.ActivateMission("Post");
            // Every quest is activated so that completing all of them below makes
            // AllQuestsComplete true.
            for (int i = 0; i < QuestManager.QuestList.Count; i++)
                QuestManager.DAO.ActiveQuests.Add(new PlayerSessionDAO.ActiveQuestDAO(i));
            session.Player.Level = 2;
            session.Pool.SosCrystalPlaced = true;
            Assert.Equal(new[] { true, true, false, false, true, false, true, true, false, true }, Test());

            missions.CompleteMission("Post");
            foreach (var quest in QuestManager.DAO.ActiveQuests.ToArray())
                quests.CompleteQuest(quest, true);
            // Completing Post ends MissionActive, and finishing every quest turns ActiveQuests
            // false and AllQuestsComplete true.
            Assert.Equal(new[] { true, false, true, true, false, true, true, true, false, true }, Test());
        }

        [Fact]
        public void CsvReadsQuotedFieldsAndBothLineEnds()
        {
            // Doubled quotes unescape, a quoted field keeps its comma and CRLF, an empty last
            // field is kept, rows split on CRLF or LF, and the final LF adds no empty row.
            Assert.Equal(new[] { new List<string> { "a", "b, \"c\"\r\nd", "" }, new List<string> { "", "e" } },
                Csv.Parse("a,\"b, \"\"c\"\"\r\nd\",\r\n,e\n"));
        }

        [Fact]
        public void StringTableFallsBackToTheMasterText()
        {
            EngineHost.SetSystemLanguage(SystemLanguage.French);
            // With French active, Hello is found in fr-FR, Bye's empty fr-FR cell falls back to
            // its master text, and Other, absent from the table, is returned as given.
            var table = StoryData.Unpack(Csv.Parse("Conversation,Character,Condition,Action,en,fr-FR\nA,Guide,,,Hello,Bonjour\n,,,,Bye,\n")).StringTable;
            Assert.Equal(new[] { "Bonjour", "Bye", "Other" }, new[] { "Hello", "Bye", "Other" }.Select(t => table[t]));
            // An unknown system language gives a culture that returns the master text.
            EngineHost.SetSystemLanguage(SystemLanguage.Unknown);
            table.ActiveCulture = StringTable.GetSystemCulture();
            Assert.Equal("Hello", table["Hello"]);
        }
    }
}
