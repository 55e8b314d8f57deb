using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using EvnoVia;
using UnityEngine;
using UnityEngine.SceneManagement;
using UTNotifications;

/// <summary>
/// The game's host: loads the first scene and runs frames at 1/30 s; the console stands for the screen and the finger
/// whenever the game waits for the player, while frames go on at 1/30 s of real time.
/// </summary>
static class Program
{
    static readonly BlockingCollection<string> s_Lines = new BlockingCollection<string>();
    static StoryManager s_Story;
    static ConversationLine s_Line;
    static List<ConversationLine> s_Responses;

    static void Main(string[] args)
    {
        // --notification PROFILE CODE: the player tapped that notification to start the game.
        if (args.Length == 3 && args[0] == "--notification")
            Manager.Instance.TappedNotification = new ReceivedNotification { notificationProfile = args[1], userData = new Dictionary<string, string> { ["code"] = args[2] } };
        new Thread(() =>
        {
            for (string line; (line = Console.ReadLine()) != null;)
                s_Lines.Add(line);
            s_Lines.CompleteAdding();
        }) { IsBackground = true }.Start();
        Scenes.Register();
        SceneManager.LoadScene("menu");
        for (int idle = 0; !EngineHost.QuitRequested;)
        {
            EngineHost.Step();
            Listen();
            Action<string> answer = Waiting(ref idle);
            if (answer == null)
                continue;
            string input = Read();
            if (input == null)
            {
                Application.Quit();
                break;
            }
            try
            {
                answer(input.Trim());
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    /// <summary>The player's next line, or null at the end of input; game time goes on meanwhile, as it does while a player reads.</summary>
    static string Read()
    {
        string line;
        while (!s_Lines.TryTake(out line, 1000 / 30))
        {
            if (s_Lines.IsCompleted)
                return null;
            EngineHost.Step();
            Listen();
        }
        return line;
    }

    /// <summary>Prints the conversation of the story manager that lives now.</summary>
    static void Listen()
    {
        if (!StoryManager.Instance || StoryManager.Instance == s_Story)
            return;
        s_Story = StoryManager.Instance;
        s_Story.OnConversationLine += line =>
        {
            s_Line = line;
            s_Responses = null;
            if (line.MasterText != "")
                Console.WriteLine($"{line.Character}: {s_Story.FormatMasterText(line.MasterText)}");
        };
        s_Story.OnConversationResponses += responses =>
        {
            s_Responses = responses.ToList();
            s_Line = null;
            for (int i = 0; i < s_Responses.Count; i++)
                Console.WriteLine($"  {i + 1}. {s_Story.FormatMasterText(s_Responses[i].MasterText)}");
        };
    }

    /// <summary>What the player's line of input does now, or null while nothing waits for the player.</summary>
    static Action<string> Waiting(ref int idle)
    {
        if (GameObject.Find("LoadingCanvas"))
            return null;
        var popup = YesNoPopup.Instance;
        if (popup && popup._Canvas.activeInHierarchy)
            return Ask($"{popup._Title.text}: {popup._Description.text} [yes | no]", s => { if (s == "yes") popup.Yes(); else if (s == "no") popup.No(); });
        if (Find<ConfirmationPopup>() is ConfirmationPopup done)
            return Ask("Progress deleted. [Enter]", _ => done.OnCloseButton_Click());
        if (Find<SettingsScreen>() is SettingsScreen settings)
            return Ask("Settings [delete | back]", s => { if (s == "delete") settings.DeleteProgress(); else if (s == "back") settings.Back(); });
        if (Find<SplashScreen>() is SplashScreen splash)
            return Ask("EvnoVia [play | settings]", s => { if (s == "play") splash.OnPlayButton_Click(); else if (s == "settings") splash.OnSettingsButton_Click(); });
        if (s_Story && s_Story.IsConversationActive && s_Line is ConversationLine line)
            return s =>
            {
                s_Line = null;
                if (line.RequiresUserInput) s_Story.UserInput(s);
                else s_Story.Continue();
            };
        if (s_Story && s_Story.IsConversationActive && s_Responses is List<ConversationLine> responses)
            return s =>
            {
                if (!int.TryParse(s, out int n) || n < 1 || n > responses.Count)
                    return;
                s_Responses = null;
                s_Story.PlayerResponse(n - 1);
                s_Story.Continue();
            };
        // Free to roam the island (no conversation, HUD shown): after a second, Enter lets another second pass.
        bool roaming = s_Story && !s_Story.IsConversationActive && GameHud.Instance && GameHud.Instance._homeButton.gameObject.activeInHierarchy;
        idle = roaming ? idle + 1 : 0;
        if (idle < 30)
            return null;
        idle = 0;
        return Ask("(the island) [Enter]", _ => { });
    }

    static T Find<T>() where T : Component => GameObject.Find(typeof(T).Name)?.GetComponent<T>();

    static Action<string> Ask(string prompt, Action<string> answer)
    {
        Console.WriteLine(prompt);
        return answer;
    }
}
