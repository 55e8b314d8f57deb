/*
 * Button for one firefly type. A click starts the conversation "Firefly_" plus the type and
 * recalls the matching firefly. The button is interactable only when the story manager reports
 * that conversation as displayed; otherwise its label shows "?". When its conversation ends, the
 * firefly flies away, and disabling an interactable button deactivates the firefly.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Linq;

namespace EvnoVia
{
	[RequireComponent(typeof(Button))]
	public class FireflyButton : MonoBehaviour
	{
		[SerializeField] public FireflyType _Type;
		[SerializeField] public Text _Text;

		string _OriginalText;

		public void Click()
		{
			StoryManager.Instance.StartConversation(this.ConversationName);
			this.Firefly.Recall();
		}

		void Awake()
		{
			_OriginalText = _Text.text;
			GetComponent<Button>().onClick.AddListener(Click);
		}

		void OnEnable()
		{
			StoryManager.Instance.OnConversationEnd += OnConversationEnd;

			bool interactable = StoryManager.Instance.IsConversationDisplayed(this.ConversationName);
			GetComponent<Button>().interactable = interactable;
			_Text.text = interactable ? _OriginalText : "?";
		}

		void OnDisable()
		{
			if (StoryManager.Instance)
				StoryManager.Instance.OnConversationEnd -= OnConversationEnd;

			if (GetComponent<Button>().interactable)
				this.Firefly.Deactivate();
		}

		void OnConversationEnd()
		{
			if (StoryManager.Instance.LastConversationStarted == this.ConversationName)
				this.Firefly.FlyAway();
		}

		string ConversationName => "Firefly_" + _Type;
		/// <summary>
		/// Single throws unless exactly one firefly in AllFireflies has this type.
		/// </summary>
		Firefly Firefly => Firefly.AllFireflies.Where(F => F.Type == _Type).Single();
	}
}
