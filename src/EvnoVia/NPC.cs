/*
 * Drives an NPC's Animator parameters and reacts to StoryManager conversation events. When a
 * conversation starts, it checks whether any line's character matches _Name, ignoring case. On a
 * match the NPC is marked as talking and, unless it is walking, the player and the NPC turn toward
 * each other. The end of any conversation clears the talking flag. Subclasses can extend both
 * handlers.
 */
using UnityEngine;

namespace EvnoVia
{
	[RequireComponent(typeof(Animator))]
	public class NPC : MonoBehaviour
	{
		public string Name
		{
			get {return _Name; }
		}

		public bool IsTalking
		{
			get { return Animator.GetBool(_TalkingParameter); }
			set	{ Animator.SetBool(_TalkingParameter, value); }
		}

		public bool IsWalking
		{
			get	{ return Animator.GetBool(_WalkingParameter); }
			set	{ Animator.SetBool(_WalkingParameter, value); }
		}

		public void LookAt(Vector3 position)
		{
			// Rotates only about the y axis toward the player's current position, over
			// _lookAtAnimDuration seconds with linear easing.
			iTween.LookTo(gameObject, iTween.Hash(	"looktarget", Singleton<CharacterLookup>.Instance.Player.transform.position,
													"time", _lookAtAnimDuration,
													"easetype", iTween.EaseType.linear,
													"axis", "y"));
		}

		protected void Awake()
		{
			// Caches the Animator that the properties and Update rely on; RequireComponent makes
			// sure it is present.
			Animator = GetComponent<Animator>();
		}

		protected void Start()
		{
			Singleton<StoryManager>.Instance.OnConversationStart += OnConversationStart;
			Singleton<StoryManager>.Instance.OnConversationEnd += OnConversationEnd;
		}

		protected void Update()
		{
			// Sends a new value between 0 and 1 to the "random" parameter every frame.
			Animator.SetFloat(_RandomParameter, Random.value);
		}

		protected virtual void OnConversationStart(System.Collections.Generic.IEnumerable<ConversationLine> conversation)
		{
			foreach(ConversationLine line in conversation)
			{
				// Stops at the first matching line, so the NPC turns at most once per
				// conversation.
				if(line.Character.Equals(_Name, System.StringComparison.OrdinalIgnoreCase))
				{
					IsTalking = true;
					if(!IsWalking)
					{
						Singleton<CharacterLookup>.Instance.Player.LookAt(transform.position);
						LookAt(Singleton<CharacterLookup>.Instance.Player.transform.position);
					}
					break;
				}
			}
		}

		protected virtual void OnConversationEnd()
		{
			IsTalking = false;
		}
			

		[SerializeField]
		public string _Name;

		[SerializeField]
		public float _lookAtAnimDuration = 0.5f;

		protected Animator Animator { get; private set; }

		private static readonly int _RandomParameter = Animator.StringToHash("random");
		private static readonly int _TalkingParameter = Animator.StringToHash("isTalking");
		private static readonly int _WalkingParameter = Animator.StringToHash("isWalking");
	}
}
