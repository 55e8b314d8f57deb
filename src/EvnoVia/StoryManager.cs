/*
 * Runs branching conversations from a CSV story resource and applies their actions to session
 * state. StartConversation picks a conversation, and ContinueInternal moves _CurrentLine past
 * lines whose conditions fail. PlayLine then raises an event for a character line or a group of
 * player responses, or runs an action-only line at once. Callers drive progress with Continue,
 * UserInput and PlayerResponse. Actions may pause, end, chain to another conversation or hold
 * playback until a scene loads. Variables, inventory and displayed conversations live in the
 * session DAO.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;

namespace EvnoVia
{
	using EventUtils;

	/// <summary>
	/// Manages game "story" which generally includes quest, inventory, and conversation management.
	/// </summary>
	public class StoryManager : Singleton<StoryManager>
	{
		public static PlayerSessionDAO.StoryDAO DAO
		{
			get { return ApplicationManager.Instance.PlayerSessionDAO.Story; }
		}

		public StoryData Story { get; private set; }
		public QuestManager Quests { get; private set; }

		public ISet<ItemType> Inventory { get { return DAO.Inventory; } }

		public event Action<IEnumerable<ConversationLine>> OnConversationStart;
		public event Action<ConversationLine> OnConversationLine;
		public event Action<IEnumerable<ConversationLine>> OnConversationResponses;
		public event Action OnConversationEnd;

		/// <summary>
		/// -1 is the idle value. EndConversation resets to it, and ContinueInternal moves off it
		/// when a conversation starts.
		/// </summary>
		public bool IsConversationActive { get { return _CurrentLine != -1; } }
		public string LastConversationStarted { get; private set; }

		/// <summary>
		/// EndConversation stores names lowercased, so this check ignores case like the
		/// conversation dictionary does.
		/// </summary>
		public bool IsConversationDisplayed(string name)
		{
			return DAO.DisplayedConversations.Contains(name.ToLowerInvariant());
		}

		public bool ConversationExists(string name)
		{
			return Story.Conversations.ContainsKey(name);
		}

		/// <summary>
		/// Starts a conversation. Note that any event handlers must be attached BEFORE calling this method.
		/// </summary>
		public void StartConversation(string name)
		{
			// End callbacks run while EndConversation is still finishing, so a start from inside
			// them is only recorded. One can wait; a second replaces the first after an error is
			// logged.
			if (_InvokingEndCallbacks)
			{
				// Callback started another conversation. Need to delay it.
				if (!string.IsNullOrEmpty(_StartConversationAfterEndCallbacks))
				{
					Debug.LogError("Tried to start conversation '" + name + "' while invoking end callbacks but '" + _StartConversationAfterEndCallbacks + "' was already queued.");
				}

				_StartConversationAfterEndCallbacks = name;
				return;
			}

			if (Story == null)
			{
				Debug.LogError("Conversation '" + name + "' requested when story is null.");
				return;
			}

			if (!Story.Conversations.ContainsKey(name))
			{
				Debug.LogError("Conversation '" + name + "' not found in story.");
				return;
			}

			if (IsConversationActive)
			{
				Debug.LogError("Tried to start conversation '" + name + "' while '" + LastConversationStarted + "' was active.");
				return;
			}

			LastConversationStarted = name;
			_CurrentLine = -1;

			if (OnConversationStart != null)
			{
				OnConversationStart.Invoke(CurrentConversation);
			}

			Dictionary<string, object> eventParams = new Dictionary<string, object>
			{
				{"Conversation", name}
			};

			Analytics.CustomEvent("Conversation Started", eventParams);

			ContinueInternal();
		}

		/// <summary>
		/// Used to force end of a conversation, if there is one playing.
		/// </summary>
		public void StopConversation()
		{
			if (IsConversationActive)
			{
				EndConversation();
			}
			else
			{
				Debug.LogError("Tried to stop a conversation while no conversation was in progress.");
			}
		}

		/// <summary>
		/// Obtains the current line of the current conversation, or null if no active conversation.
		/// </summary>
		public ConversationLine GetCurrentLine()
		{
			if (!IsConversationActive)
			{
				return null;
			}

			return CurrentConversationLine;
		}

		/// <summary>
		/// Obtains the next line of the current conversation, or null if at the end. Only valid when waiting for user input.
		/// </summary>
		public ConversationLine GetNextLine()
		{
			if (IsConversationActive)
			{
				// Uses the same index calculation as ContinueInternal but does not store it, so
				// _CurrentLine is unchanged.
				int line = AdvanceConversationLine();
				if (line < CurrentConversation.Count)
				{
					return CurrentConversation[line];
				}
			}

			return null;
		}

		/// <summary>
		/// Call to continue the conversation after the last line/response has been processed.
		/// </summary>
		public void Continue()
		{
			if (!IsConversationActive)
			{
				throw new InvalidOperationException("Cannot continue the story when no conversation is in progress.");
			}

			// False means an action ended the conversation, chained to another or waits for input.
			// In that case the index must not move here.
			if (PerformAllActions())
			{
				ContinueInternal();
			}
		}

		/// <summary>
		/// Sends user input at the appropriate time.
		/// </summary>
		public void UserInput(string input)
		{
			if (!IsConversationActive)
			{
				throw new InvalidOperationException("Cannot accept user input when no conversation is in progress.");
			}

			IList<ConversationActionDetails> inputActionDetails = CurrentConversationLine.Actions.Where(
				a => a.Action == ConversationAction.NumericInput || a.Action == ConversationAction.TextInput || a.Action == ConversationAction.NameInput).ToList();

			if (!inputActionDetails.Any())
			{
				throw new InvalidOperationException("Cannot accept user input for the current conversation line.");
			}

			// StoryData.UnpackActions already rejects a second input action on one line at load
			// time.
			Utils.Assert.Condition(() => inputActionDetails.Count == 1, "Only one user input valid per line.");

			ConversationActionDetails actionDetail = inputActionDetails[0];

			ConversationAction action = actionDetail.Action;
			if (action == ConversationAction.NumericInput || action == ConversationAction.TextInput || action == ConversationAction.NameInput)
			{
				string variableName = actionDetail.Operand;

				// Input is stored under the action's operand before any parsing, so non-numeric
				// text for NumericInput still becomes the variable value.
				DAO.Variables[variableName] = input;

				Dictionary<string, object> eventParams = new Dictionary<string, object>();

				if (actionDetail.Action == ConversationAction.NumericInput)
				{
					int age;
					if (int.TryParse(input, out age))
					{
						eventParams[variableName] = age;

						// Example: input 15 fails the <8 and <13 tests and passes <19, giving
						// "13-18". An input of 61 or more keeps ">60".
						if (variableName == "$age")
						{
							string range = ">60";
							if (age < 8)
							{
								range = "<8";
							}
							else if (age < 13)
							{
								range = "8-12";
							}
							else if (age < 19)
							{
								range = "13-18";
							}
							else if (age < 26)
							{
								range = "19-25";
							}
							else if (age < 41)
							{
								range = "26-40";
							}
							else if (age < 61)
							{
								range = "41-60";
							}

							eventParams["$ageRange"] = range;
						}
					}
				}
				else
				{
					eventParams[variableName] = input;
				}

				if (actionDetail.Action != ConversationAction.NameInput)
				{
					Analytics.CustomEvent("User Input", eventParams);
				}

				// Advances without rerunning the line's actions. On the Continue path they already
				// ran, and the input action returned false to pause.
				ContinueInternal();
			}
		}

		/// <summary>
		/// Picks a response from a set of player responses.
		/// </summary>
		/// <param name="response">The zero-based index of the response that was picked.</param>
		public void PlayerResponse(int response)
		{
			if (!IsConversationActive)
			{
				throw new InvalidOperationException("Cannot accept a player response when no conversation is in progress.");
			}

			// Applies the same condition filter PlayLine uses for OnConversationResponses, so the
			// index counts only the responses offered.
			List<ConversationLine> playerResponses = GetPlayerResponses().Where(R => R.Condition.Test()).ToList();
			if (playerResponses.Count == 0)
			{
				throw new InvalidOperationException("Cannot accept a player response for the current conversation line.");
			}

			if (response < 0 || response >= playerResponses.Count)
			{
				throw new ArgumentOutOfRangeException("response");
			}

			_CurrentLine = CurrentConversation.IndexOf(playerResponses[response]);
		}

		/// <summary>
		/// Provides runtime variable substition for master language text.
		/// </summary>
		public string FormatMasterText(string masterText)
		{
			return ReplaceVariables(Story.StringTable[masterText]);
		}

		/// <summary>
		/// Obtains all the immediate responses the player can give in the active conversation.
		/// </summary>
		private IEnumerable<ConversationLine> GetPlayerResponses()
		{
			if (_CurrentLine == -1)
			{
				return new ConversationLine[0];
			}

			// Counts consecutive player lines from the current one, including lines whose
			// conditions fail. A non-player current line yields nothing.
			return CurrentConversation.Skip(_CurrentLine).TakeWhile(R => R.IsPlayer);
		}

		/// <summary>
		/// Index into CurrentConversation. Inside ContinueInternal it may briefly equal Count
		/// before EndConversation resets it.
		/// </summary>
		private int _CurrentLine = -1;
		/// <summary>
		/// Set by a LoadLevel action. While set, the index advances but the line waits for
		/// SceneLoaded.
		/// </summary>
		private bool _PendingSceneLoad = false;
		private bool _InvokingEndCallbacks = false;
		/// <summary>
		/// Single slot for a start deferred from an end callback; it is cleared in EndConversation.
		/// </summary>
		private string _StartConversationAfterEndCallbacks;

		protected void Awake()
		{
			if (!RegisterSingleton())
			{
				return;
			}

			// Kept across scene loads, since a LoadLevel action holds a conversation open over the
			// load.
			DontDestroyOnLoad(gameObject);

			TextAsset dataAsset = (TextAsset) Resources.Load("Story");
			if (dataAsset != null)
			{
				string csv = Encoding.UTF8.GetString(dataAsset.bytes);
				 Story = StoryData.Unpack(Csv.Parse(csv));
			}
			else
			{
                Debug.LogError("Story file not found.");
				 // An empty story keeps Story non-null, so StartConversation logs "not found"
				 // instead of failing on null.
				 Story = new StoryData();
			}
			
			Quests = GetComponent<QuestManager>();
			if (!Quests)
			{
				Quests = gameObject.AddComponent<QuestManager>();
			}

			// Stored as strings because story variables are string-valued and substituted into
			// text.
			DAO.Variables["$ActiveQuestCount"] = QuestManager.DAO.ActiveQuests.Count.ToString();
			DAO.Variables["$CompletedQuestCount"] = QuestManager.DAO.CompletedQuests.Count.ToString();

			// sceneLoaded resumes a line held by LoadLevel; sceneUnloaded prunes handlers through
			// CleanEvents.
			SceneManager.sceneLoaded += (Scene, Mode) => SceneLoaded();
			SceneManager.sceneUnloaded += _ => CleanEvents();
		}

		private List<ConversationLine> CurrentConversation
		{
			get { return Story.Conversations[LastConversationStarted]; }
		}

		private ConversationLine CurrentConversationLine
		{
			get { return CurrentConversation[_CurrentLine]; }
		}

		/// <summary>
		/// Steps past the whole run of player responses starting at the current index, or one line
		/// otherwise. The result may equal Count, which means the end.
		/// </summary>
		private int AdvanceConversationLine()
		{
			// Figure out the next line. If only one player response, skip past all of them.
			int nextLine = _CurrentLine + Math.Max(GetPlayerResponses().Count(), 1);

			// Skip lines that don't meet their story conditions.
			while (nextLine < CurrentConversation.Count && !CurrentConversation[nextLine].Condition.Test())
			{
				++nextLine;
			}

			return nextLine;
		}

		private void ContinueInternal()
		{
			_CurrentLine = AdvanceConversationLine();

			if (_CurrentLine >= CurrentConversation.Count)
			{
				EndConversation();
			}
			else if (!_PendingSceneLoad)
			{
				// While a scene load is pending, SceneLoaded plays this line later.
				PlayLine();
			}
		}

		private void EndConversation()
		{
			_PendingSceneLoad = false;
			_CurrentLine = -1;
			// Recorded before the callbacks run, so handlers already see the conversation as
			// displayed.
			DAO.DisplayedConversations.Add(LastConversationStarted.ToLowerInvariant());

			if (OnConversationEnd != null)
			{
				// While this flag is set, StartConversation calls from handlers are queued instead
				// of running inside this invocation.
				_InvokingEndCallbacks = true;
				OnConversationEnd.Invoke();
				_InvokingEndCallbacks = false;

				if (!string.IsNullOrEmpty(_StartConversationAfterEndCallbacks))
				{
					string queuedConversation = _StartConversationAfterEndCallbacks;
					// Cleared before starting, so a conversation that ends at once does not see
					// its own name still queued.
					_StartConversationAfterEndCallbacks = null;
					StartConversation(queuedConversation);
				}
			}
		}

		private void PlayLine()
		{
			// One of three paths: a player response group; an action-only line, which Continue
			// runs and passes with no event (chaining through consecutive ones); or a text/input
			// line.
			IEnumerable<ConversationLine> playerResponses = GetPlayerResponses();

			if (playerResponses.Any())
			{
				// Player responses
				if (OnConversationResponses != null)
				{
					// The handler gets only responses whose conditions pass, which may be none.
					OnConversationResponses.Invoke(playerResponses.Where(R => R.Condition.Test()));
				}
			}
			else if (string.IsNullOrEmpty(CurrentConversationLine.MasterText) && !CurrentConversationLine.RequiresUserInput)
			{
				// Actions only
				Continue();
			}
			else
			{
				// Character text and/or input
				if (OnConversationLine != null)
				{
					OnConversationLine.Invoke(CurrentConversationLine);
				}
			}
		}

		private bool PerformAllActions()
		{
			bool result = true;

			foreach (ConversationActionDetails actionDetails in CurrentConversationLine.Actions)
			{
				// PerformAction is evaluated before && result, so an earlier false does not skip
				// later actions.
				result = PerformAction(actionDetails) && result;
			}

			return result;
		}

		/// <summary>
		/// True lets the conversation advance. False means it ended, moved to another conversation
		/// or waits for input.
		/// </summary>
		public bool PerformAction(ConversationActionDetails actionDetails)
		{
			ConversationAction action = actionDetails.Action;

			switch (action)
			{
				case ConversationAction.Trigger:
					{
						string convoName = actionDetails.Operand;
						// Ending first keeps StartConversation from rejecting the new conversation
						// as overlapping.
						EndConversation();
						StartConversation(convoName);
						return false;
					}
				case ConversationAction.End:
					EndConversation();
					return false;
				case ConversationAction.NumericInput:
				case ConversationAction.TextInput:
				case ConversationAction.NameInput:
					return false; // Pause.
				case ConversationAction.LoadLevel:
                    LoadingScreen.Instance.Show(actionDetails.Operand, "");
					// Returns true so Continue still advances the index, but the next line is held
					// until the scene loads.
					_PendingSceneLoad = true;
					return true;
				case ConversationAction.ActivateMission:
					MissionManager.Instance.ActivateMission(actionDetails.Operand);
					return true;
				case ConversationAction.CompleteMission:
					MissionManager.Instance.CompleteMission(actionDetails.Operand);
					return true;
				case ConversationAction.Set:
					{
						// Splits at the first space only. Example: "$mood very happy" sets $mood
						// to "very happy"; a lone name is set to "".
						int space = actionDetails.Operand.IndexOf(' ');
						if (space != -1)
						{
							string variableName = actionDetails.Operand.Substring(0, space);
							string variableValue = actionDetails.Operand.Substring(space + 1);
							DAO.Variables[variableName] = variableValue;
						}
						else
						{
							DAO.Variables[actionDetails.Operand] = "";
						}

						return true;
					}
				case ConversationAction.Give:
					{
						ItemType item = GenericUtils.ParseEnum<ItemType>(actionDetails.Operand, true);
						 Inventory.Add(item);
						 // The found-item message uses the player's position when a player exists,
						 // otherwise the origin.
						 Messenger<Vector3, ItemType>.Invoke("OnItemFound", Singleton<CharacterLookup>.Instance.Player ? Singleton<CharacterLookup>.Instance.Player.transform.position : Vector3.zero, item);
						return true;
					}
				case ConversationAction.EmotionalCheckIn:
					EmotionalCheckIn.Instance.Show();
					return true;
				case ConversationAction.TriggerQuest:
					Quests.TriggerQuest();
					return true;
				case ConversationAction.AcceptQuest:
					// Returns false so Continue does not advance a conversation that has already
					// ended.
					EndConversation();
					Quests.AcceptQuest();
					return false;
				case ConversationAction.UnlockStory:
					DAO.UnlockedStories.Add(actionDetails.Operand);
					return true;
				case ConversationAction.SetNotification:
					string[] setNotifArgs = actionDetails.Operand.Split(' ');
					// Needs exactly two space-separated words; any other count does nothing.
					if (setNotifArgs.Length == 2)
					{
						string tag = setNotifArgs[0];
						string message = setNotifArgs[1];
						NotificationManager.Instance.SetNotification(tag, message);
					}
					return true;
				case ConversationAction.CancelNotification:
					// One word cancels by tag alone, two by tag and message; other counts do
					// nothing.
					string[] cancelNotifArgs = actionDetails.Operand.Split(' ');
					if (cancelNotifArgs.Length == 2)
					{
						string tag = cancelNotifArgs[0];
						string message = cancelNotifArgs[1];
						NotificationManager.Instance.CancelNotification(tag, message);
					}
					else if (cancelNotifArgs.Length == 1)
					{
						string tag = cancelNotifArgs[0];
						NotificationManager.Instance.CancelNotification(tag);
					}
					return true;
				case ConversationAction.CancelAllNotifications:
					NotificationManager.Instance.CancelAllNotifications();
					return true;
				case ConversationAction.DiscoverLocation:
					ApplicationManager.Instance.PlayerSessionDAO.Map.DiscoveredPins.Add(actionDetails.Operand);
					return true;
				case ConversationAction.None:
				default:
					return true;
			}
		}

		/// <summary>
		/// Provides runtime variable substition for localized text.
		/// </summary>
		private static string ReplaceVariables(string text)
		{
			// Search goes on past each inserted value, so a value that itself holds "$" is not
			// expanded.
			for (int found = FindNextVariable(text); found != -1; found = FindNextVariable(text, found))
			{
				// Find terminating whitespace and delimit variable name.
				int end = found + 1;
				// A variable is '$' followed by letters or digits, and the lookup name keeps the
				// '$'. A '$' alone is left as text.
				while (end < text.Length && char.IsLetterOrDigit(text, end))
				{
					++end;
				}

				if (end - found > 1)
				{
					string left = text.Substring(0, found);
					string variable = text.Substring(found, end - found);

					string value;
					if (!DAO.Variables.TryGetValue(variable, out value))
					{
						Debug.LogError("Missing story variable '" + variable + "' in '" + text + "'.");
						value = "";
					}

					string right = (end == text.Length ? "" : text.Substring(end));

					// Replace variable with its value and continue searching for more variables.
					text = left + value + right;
					// Example: in "Hi $name!" with $name = "Ann", found is 3 and end is 8. The
					// text becomes "Hi Ann!" and found becomes 5, so the search resumes at 6. An
					// empty value moves found back one.
					found += value.Length - 1;
				}
			}

			return text;
		}

		/// <summary>
		/// Utility to find variables.
		/// </summary>
		private static int FindNextVariable(string text, int previousIndex = -1)
		{
			// Searches from previousIndex + 1, so the default -1 starts at 0. At the last
			// character nothing is left to search.
			if (previousIndex < text.Length - 1)
			{
				return text.IndexOf('$', previousIndex + 1);
			}
			else
			{
				return -1;
			}
		}

		private void SceneLoaded()
		{
			if (_PendingSceneLoad)
			{
				_PendingSceneLoad = false;
				PlayLine();
			}
		}

		private void CleanEvents()
		{
			// Each of the four events drops every handler that GetNullTargets returns for it.
			foreach (Action<IEnumerable<ConversationLine>> action in OnConversationStart.GetNullTargets())
			{
				OnConversationStart -= action;
			}

			foreach (Action<ConversationLine> action in OnConversationLine.GetNullTargets())
			{
				OnConversationLine -= action;
			}

			foreach (Action<IEnumerable<ConversationLine>> action in OnConversationResponses.GetNullTargets())
			{
				OnConversationResponses -= action;
			}

			foreach (Action action in OnConversationEnd.GetNullTargets())
			{
				OnConversationEnd -= action;
			}
		}
	}

	/// <summary>
	/// CustomYieldInstruction that allows a coroutine to yield until a story conversation ends.
	/// This can be more convenient than disabling/enabling scripts based on conversation status.
	/// </summary>
	public class WaitForConversation : CustomYieldInstruction
	{
		public override bool keepWaiting
		{
			// Polled each frame. The coroutine resumes once the index is back at -1, including
			// after an action ends the conversation.
			get { return StoryManager.Instance.IsConversationActive; }
		}
	}
}
