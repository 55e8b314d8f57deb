/*
 * Parses a condition string once into a tree of StoryCondition nodes and re-evaluates that tree
 * against the current session on each Test. Parse separates the type name from the text inside the
 * outer parentheses. The constructor turns the operands of Not, And and Or into child nodes
 * through SplitTopLevel and Parse, and splits a Comparison into variable, operator and value. Test
 * walks the tree, reading inventory, map, missions, quests, level and story variables, or drawing
 * a random number. Other operands stay raw text until tested, so a bad number throws from Test,
 * not Parse.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace EvnoVia
{
    /// <summary>
    /// A condition from the story's Condition column, tested against the live game state each
    /// time. Written "Type" or "Type(operand)", e.g. "And(HasItem(Net), Not(Displayed(Mailbox)))".
    /// </summary>
    public class StoryCondition
    {
        /// <summary>
        /// Two-character operators come before one-character ones so that "&lt;=" is matched before
        /// "&lt;" at the same position.
        /// </summary>
        private static readonly string[] Operators = { "==", "!=", "<=", ">=", "<", ">" };

        private readonly StoryConditionType m_type;
        private readonly string m_operand;
        private readonly List<StoryCondition> m_children;

        /// <summary>
        /// For a Comparison: the variable, one of Operators, and the value compared with.
        /// </summary>
        private readonly string m_variable;
        private readonly string m_operator;
        private readonly string m_value;

        private StoryCondition(StoryConditionType type, string operand)
        {
            m_type = type;
            m_operand = operand;

            if (type == StoryConditionType.Not || type == StoryConditionType.And || type == StoryConditionType.Or)
            {
                // Each top-level comma-separated piece becomes a child. An empty operand yields
                // one empty piece, which parses to None, so "Not()" is false and "And()" is true.
                m_children = SplitTopLevel(operand).Select(Parse).ToList();
            }
            else if (type == StoryConditionType.Comparison)
            {
                // The first operator character marks the split. For "$count >= 3" that is '>' at
                // index 7, where ">=" matches, giving variable "$count" and value "3".
                int at = operand.IndexOfAny(new[] { '=', '!', '<', '>' });
                // A lone '=' or '!' matches no entry in Operators, so "a = b" throws below.
                m_operator = at == -1 ? null : Operators.FirstOrDefault(o => string.CompareOrdinal(operand, at, o, 0, o.Length) == 0);
                if (m_operator == null)
                {
                    throw new ArgumentException("No comparison operator in '" + operand + "'.", "operand");
                }

                m_variable = operand.Substring(0, at).Trim();
                m_value = operand.Substring(at + m_operator.Length).Trim();
            }
        }

        /// <summary>
        /// An empty cell is always true. The type name ignores case; an unknown one throws
        /// ArgumentException.
        /// </summary>
        public static StoryCondition Parse(string text)
        {
            text = text.Trim();
            if (text.Length == 0)
            {
                return new StoryCondition(StoryConditionType.None, "");
            }

            // Only the first '(' and the final character are checked, and the operand is
            // everything between them, so nested parentheses stay inside it.
            int open = text.IndexOf('(');
            if (open != -1 && text[text.Length - 1] != ')')
            {
                throw new ArgumentException("Malformed story condition '" + text + "'.", "text");
            }

            string typeName = (open == -1 ? text : text.Substring(0, open)).Trim();
            // The name is looked up ignoring case and then passed on with the casing the enum
            // declares.
            string name = Enum.GetNames(typeof(StoryConditionType)).FirstOrDefault(n => n.Equals(typeName, StringComparison.OrdinalIgnoreCase));
            if (name == null)
            {
                throw new ArgumentException("Unknown story condition type '" + typeName + "'.", "text");
            }

            // For "HasItem(Net)", open is 7 and the length is 12, so the substring starts at 8 and
            // takes 3 characters, "Net". A bare name such as "ActiveQuests" gets an empty operand.
            return new StoryCondition(GenericUtils.ParseEnum<StoryConditionType>(name), open == -1 ? "" : text.Substring(open + 1, text.Length - open - 2).Trim());
        }

        public bool Test()
        {
            PlayerSessionDAO session = ApplicationManager.Instance.PlayerSessionDAO;

            switch (m_type)
            {
                case StoryConditionType.Not:
                    // Reads the first child only.
                    return !m_children[0].Test();
                case StoryConditionType.And:
                    // All and Any stop at the first child that decides the result, so later
                    // children, Random ones included, are not tested.
                    return m_children.All(c => c.Test());
                case StoryConditionType.Or:
                    return m_children.Any(c => c.Test());
                case StoryConditionType.Displayed:
                    return StoryManager.Instance.IsConversationDisplayed(m_operand);
                case StoryConditionType.HasItem:
                    return session.Story.Inventory.Contains(GenericUtils.ParseEnum<ItemType>(m_operand));
                case StoryConditionType.LocationDiscovered:
                    return session.Map.DiscoveredPins.Contains(m_operand);
                case StoryConditionType.MissionActive:
                    // Compares by the enum's underlying order, so any phase declared at or after
                    // First counts as active. A mission missing from the session reads as
                    // NotStarted.
                    return GetMissionPhase(session) >= MissionPhase.First;
                case StoryConditionType.MissionComplete:
                    return GetMissionPhase(session) == MissionPhase.Completed;
                case StoryConditionType.AllMissionsComplete:
                    return MissionManager.Instance.AllMissionsComplete();
                case StoryConditionType.ActiveQuests:
                    return session.Quest.ActiveQuests.Count > 0;
                case StoryConditionType.AllQuestsComplete:
                    return QuestManager.AllQuestsComplete();
                case StoryConditionType.XpLevel:
                    // The operand is parsed on every call, and text that is not an integer throws
                    // here.
                    return session.Player.Level >= int.Parse(m_operand, CultureInfo.InvariantCulture);
                case StoryConditionType.Random:
                    // A fresh number is drawn on each call, so "Random(0.25)" can give different
                    // results between calls.
                    return UnityEngine.Random.value < float.Parse(m_operand, CultureInfo.InvariantCulture);
                case StoryConditionType.Comparison:
                    return Compare(session.Story.Variables);
                case StoryConditionType.HasStory:
                    // Without an operand, any unlocked story satisfies the condition.
                    return m_operand.Length == 0 ? session.Story.UnlockedStories.Count > 0 : session.Story.UnlockedStories.Contains(m_operand);
                case StoryConditionType.HasSosCrystal:
                    return session.Pool.SosCrystalPlaced;
                default:
                    // None, the empty condition, and any type without a case here pass.
                    return true;
            }
        }

        private MissionPhase GetMissionPhase(PlayerSessionDAO session)
        {
            PlayerSessionDAO.MissionDAO mission;
            return session.Story.Missions.TryGetValue(m_operand, out mission) ? mission.Phase : MissionPhase.NotStarted;
        }

        /// <summary>
        /// Numbers compare as numbers where both sides parse, else as text with case ignored; a
        /// variable that is not set reads as empty.
        /// </summary>
        private bool Compare(IDictionary<string, string> variables)
        {
            string value;
            if (!variables.TryGetValue(m_variable, out value))
            {
                value = "";
            }

            double left, right;
            // For "$count >= 3" with $count set to "10", both sides parse, so 10 is compared with
            // 3 and the test passes, whereas as text "10" would sort before "3". The empty text of
            // an unset variable never parses as a number, so it is compared as text.
            int order = double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out left) && double.TryParse(m_value, NumberStyles.Float, CultureInfo.InvariantCulture, out right)
                ? left.CompareTo(right)
                : string.Compare(value, m_value, StringComparison.InvariantCultureIgnoreCase);

            switch (m_operator)
            {
                case "==": return order == 0;
                case "!=": return order != 0;
                case "<": return order < 0;
                case "<=": return order <= 0;
                case ">": return order > 0;
                // Only ">=" reaches here, as the constructor accepts no other operator.
                default: return order >= 0;
            }
        }

        /// <summary>
        /// Splits at commas outside parentheses, e.g. "A(b, c), D" gives "A(b, c)" and " D".
        /// </summary>
        private static IEnumerable<string> SplitTopLevel(string text)
        {
            int depth = 0;
            int start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '(')
                {
                    depth++;
                }
                else if (text[i] == ')')
                {
                    depth--;
                }
                else if (text[i] == ',' && depth == 0)
                {
                    // Pieces keep their surrounding spaces; Parse trims them.
                    yield return text.Substring(start, i - start);
                    start = i + 1;
                }
            }

            // The text after the last top-level comma is returned in every case, so empty input
            // yields one empty string and a trailing comma leaves an empty last piece.
            yield return text.Substring(start);
        }
    }
}
