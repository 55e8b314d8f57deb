using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace EvnoVia
{
	/// <summary>
	/// A single response, action, or line of text in a conversation.
	/// </summary>
	public class ConversationLine
	{
		/// <summary>
		/// The character who speaks or thinks this line, or "Player" for a player response.
		/// </summary>
		public readonly string Character;

		/// <summary>
		/// Condition that must be true for line to be displayed.
		/// </summary>
		public readonly StoryCondition Condition;

		/// <summary>
		/// Actions to run after this line completes. Empty if none. 
		/// </summary>
		public readonly IList<ConversationActionDetails> Actions;

		/// <summary>
		/// The text of this line in the master language.
		/// </summary>
		public readonly string MasterText;

		/// <summary>
		/// Case-insensitive, so "player" or "PLAYER" in the sheet also marks a player response.
		/// </summary>
		public bool IsPlayer
		{
			get { return Character.Equals("Player", StringComparison.InvariantCultureIgnoreCase); }
		}

		/// <summary>
		/// Character and text are trimmed here, so the caller must pass non-null strings.
		/// </summary>
		public ConversationLine(string character, StoryCondition condition, IList<ConversationActionDetails> actions, string masterText)
		{
			Character = character.Trim();
			Condition = condition;
			Actions = actions;
			MasterText = masterText.Trim();
		}

		/// <summary>
		/// True when any action on this line pauses for typed input, so a line with no text still
		/// waits for the player.
		/// </summary>
		public bool RequiresUserInput
		{
			get { return Actions.Any(a => a.RequiresUserInput); }
		}
	}

	/// <summary>
	/// Stores the unpacked contents of the story data file.
	/// </summary>
	public class StoryData
	{
		/// <summary>
		/// The supported cultures are filled in from the heading row while unpacking.
		/// </summary>
		public readonly StringTable StringTable = new StringTable();

		/// <summary>
		/// List of all conversations. This will never be modified at runtime.
		/// </summary>
		public readonly Dictionary<string, List<ConversationLine>> Conversations = new Dictionary<string, List<ConversationLine>>(StringComparer.InvariantCultureIgnoreCase);

		/// <summary>
		/// Unpacks the CSV table into story data file format. 
		/// </summary>
		public static StoryData Unpack(List<List<string>> data)
		{
			StoryData story = new StoryData();

			// Row 0 must be the heading row; an empty table throws here.
			UnpackHeadings(data[0], story.StringTable.SupportedCultures);

			// Rows before the first named conversation look up this empty id and throw.
			string currentConversationId = "";

			for (int i = 1; i < data.Count; i++)
			{
				// Each row may leave the conversation id blank, so the id carries forward from row
				// to row.
				currentConversationId = UnpackLine(data[i], currentConversationId, story);
			}

			// The culture is set only after every row is loaded, so the string table is complete
			// first.
			story.StringTable.ActiveCulture = StringTable.GetSystemCulture();

			return story;
		}

		/// <summary>
		/// The first four columns must match these names in this order. Every later column is read
		/// as a language tag.
		/// </summary>
		private static readonly string[] ColumnHeadings = new string[] { "Conversation", "Character", "Condition", "Action" };

		private static void UnpackHeadings(List<string> headings, List<CultureInfo> supportedCultures)
		{
			supportedCultures.Clear();

			for (int i = 0; i < headings.Count; i++)
			{
				if (i < ColumnHeadings.Length)
				{
					// A heading mismatch is only logged, so loading goes on with the columns taken
					// by position.
					if (string.Compare(headings[i], ColumnHeadings[i], ignoreCase: true) != 0)
					{
						Debug.LogError("Expected '" + ColumnHeadings[i] + "' column but got '" + headings[i] + "' instead.");
					}
				}
				else
				{
					// Each extra column is a language, in column order. That order must match the
					// text columns that UnpackLine stores.
					supportedCultures.Add(CultureInfo.GetCultureInfoByIetfLanguageTag(headings[i]));
				}
			}
		}

		private static string UnpackLine(List<string> row, string currentConversationId, StoryData story)
		{
			// Blank lines are designators only.
			if (row.All(Field => string.IsNullOrEmpty(Field)))
			{
				// An empty row keeps the current conversation, so blank spacer rows do not split
				// it.
				return currentConversationId;
			}

			List<ConversationLine> conversation;

			if (string.IsNullOrEmpty(row[0]) || row[0].Equals(currentConversationId, StringComparison.InvariantCultureIgnoreCase))
			{
				// Same conversation. Specifying the conversation ID is optional.
				conversation = story.Conversations[currentConversationId];
			}
			else
			{
				// New conversation.
				if (story.Conversations.ContainsKey(row[0]))
				{
					Debug.LogError("Duplicate conversation id '" + row[0] + "'.");
					// The duplicate row is dropped. Later rows with a blank id still join the
					// conversation that came before it.
					return currentConversationId;
				}

				conversation = new List<ConversationLine>();
				story.Conversations.Add(row[0], conversation);

				currentConversationId = row[0];
			}

			// Specifying the character is optional if they are the same as the last character.
			string character = row[1];
			// A first line with no character keeps the empty name.
			if (string.IsNullOrEmpty(character) && conversation.Count > 0)
			{
				character = conversation.Last().Character;
			}

			// This only checks that the counts match. For example, ")(" passes here.
			if (row[2].Count(c => c == '(') != row[2].Count(c => c == ')'))
			{
				throw new ArgumentException("Mismatched parentheses in story condition '" + row[2] + "'.", "row");
			}

			StoryCondition condition = StoryCondition.Parse(row[2]);

			IList<ConversationActionDetails> action = UnpackActions(row[3]);

			string text = row[4].Trim();

			conversation.Add(new ConversationLine
				(character,
				 condition,
				 action,
				 text
				 ));

			// The same master text is stored only once; a later row reuses the first row's
			// translations.
			if ((!string.IsNullOrEmpty(text)) && !story.StringTable.Text.ContainsKey(text))
			{
				// Column 4 onward holds the master text, then one column per supported culture.
				story.StringTable.Text.Add(text, row.Skip(4).ToList());
			}

			return currentConversationId;
		}

		private static IList<ConversationActionDetails> UnpackActions(string actions)
		{
			IList<ConversationActionDetails> list = new List<ConversationActionDetails>();

			bool hasInputAction = false;

			// Actions are comma-separated, so an operand cannot contain a comma. An empty cell
			// gives one None action.
			foreach (string action in actions.Split(',').Select(action => action.Trim()))
			{
				string param = "";
				ConversationAction type = ConversationAction.None;

				if (!string.IsNullOrEmpty(action))
				{
					string typeName = action;
					int space = action.IndexOf(' ');
					if (space != -1)
					{
						// Everything after the first space is the operand. For example, "Set $x 5"
						// has type Set and operand "$x 5".
						param = action.Substring(space + 1);
						typeName = action.Substring(0, space);
					}

					type = GenericUtils.ParseEnum<ConversationAction>(typeName, true);
				}

				if (ConversationActionDetails.IsInputAction(type))
				{
					// More than one input action on a single line makes the load fail with an
					// exception.
					if (hasInputAction)
					{
						throw new InvalidOperationException("Each Conversation can only contain a maximum of 1 input action");
					}

					hasInputAction = true;
				}

				list.Add(new ConversationActionDetails(type, param));
			}

			return list;
		}
	}
}
