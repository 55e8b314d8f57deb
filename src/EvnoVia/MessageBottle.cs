/*
 * A collectible bottle whose catch runs as one coroutine. The coroutine may start a conversation
 * and waits for it, uses the fishing rod, and keeps this bottle's notebook page open until it
 * starts closing. It then records the bottle in StoryManager.DAO.CollectedBottles, spawns an XP
 * reward and shrinks the bottle away. Awake reads the same set, so a bottle that is already caught
 * starts inactive.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

namespace EvnoVia
{
	[RequireComponent(typeof(Rigidbody))]
	public class MessageBottle : MonoBehaviour
	{
		public void Catch()
		{
			StartCoroutine(CoCatch());
		}

		public void Disappear()
		{
			VfxFactory.CreateVfx( VfxFactory.vfx_id_type.VFX_ID_HIT_LIGHT_C_AIR, transform.position, null );

			// Shrinks to zero over 0.35 s with an ease-in-back curve; the oncomplete callback
			// OnDisappearCompleteCb then deactivates the object.
			iTween.ScaleTo(   gameObject, iTween.Hash(
							"name", Random.Range(0, int.MaxValue).ToString(),
							"scale", Vector3.zero,
							"easetype", iTween.EaseType.easeInBack,
							"time", 0.35f, 
							"oncomplete", "OnDisappearCompleteCb"
							));
		}

		void Awake()
		{
			// Bottles already recorded as collected are hidden as soon as they load.
			if(IsBottleCaught(_BottleType))
			{
				gameObject.SetActive(false);
			}
		}

		void OnEnable()
		{
			GetComponentInChildren<MeshRenderer>().transform.localEulerAngles = new Vector3(-23.8f, 0f, .37f);
			GetComponentInChildren<Rigidbody>().isKinematic = true;

			// Stops any running tween, such as a shrink started by Disappear, before growing back
			// to full size.
			iTween.Stop(gameObject);

			iTween.ScaleTo( gameObject, iTween.Hash(
							"name", Random.Range(0, int.MaxValue).ToString(),
							"scale", new Vector3(1, 1, 1),
							"easetype", iTween.EaseType.easeOutBack,
							"time", 0.35f
							));
		}

		System.Collections.IEnumerator CoCatch()
		{
			Singleton<CharacterLookup>.Instance.Player.LookAt(transform.position);

			// The "First Bottle" conversation takes priority until it has been displayed, even if
			// this is also the last bottle; after that, "Last Bottle" plays only when every other
			// type is collected.
			if(!Singleton<StoryManager>.Instance.IsConversationDisplayed("First Bottle"))
			{
				Singleton<StoryManager>.Instance.StartConversation("First Bottle");
			}
			else if(IsLastBottle())
			{
				Singleton<StoryManager>.Instance.StartConversation("Last Bottle");
			}

			yield return new WaitForConversation();

			Analytics.CustomEvent("Message-in-bottle", new Dictionary<string, object>
			{
				{"Bottle Type", _BottleType} 
			});

			iTween.Stop(gameObject);
			Singleton<CharacterLookup>.Instance.Player.UseTool(ItemType.FishingRod, transform.position);

			yield return new WaitForSeconds(1.5f);

			Singleton<GameHud>.Instance.Notebook.Open(_BottleType);
			// Waits while the notebook is showing or shown, so the bottle is recorded only after
			// the notebook starts to hide.
			while(Singleton<GameHud>.Instance.Notebook.AnimationState == AnimatedPanelState.Showing || Singleton<GameHud>.Instance.Notebook.AnimationState == AnimatedPanelState.Shown)
			{
				yield return null;
			}

			StoryManager.DAO.CollectedBottles.Add(_BottleType);
			Singleton<XpRewardFactory>.Instance.Create(Singleton<ApplicationManager>.Instance.GameConfigDAO.Xp.Rewards.findMessageBottle, transform.position);

			Singleton<CharacterLookup>.Instance.Player.StopUsingTool();

			Disappear();
		}

		void OnDisappearCompleteCb()
		{
			gameObject.SetActive(false);
		}

		bool IsLastBottle()
		{
			// Example: with types A, B and C and this bottle set to C, returns true only when A
			// and B are both collected. The bottle's own type is skipped because it is not
			// recorded until later in CoCatch.
			MessageBottleType[] bottleTypes = (MessageBottleType[]) System.Enum.GetValues(typeof(MessageBottleType));
			foreach(MessageBottleType bottleType in bottleTypes)
			{
				if(bottleType == _BottleType) continue;

				if(!IsBottleCaught(bottleType))
				{
					return false;
				}
			}

			return true;
		}

		static bool IsBottleCaught(MessageBottleType type)
		{
			return StoryManager.DAO.CollectedBottles.Contains(type);
		}

		public MessageBottleType BottleType
		{
			get { return _BottleType; }
		}

		[SerializeField]
		public MessageBottleType _BottleType;
	}
}
