/*
 * The guide character built on NPC. Start places it at its home or intro waypoint, depending on
 * whether the intro is complete. FollowWayPoints turns it toward each waypoint in turn and waits
 * for a trigger contact at that waypoint before moving on. Animator state exits are forwarded to
 * registered listeners. When the "Introduction" conversation ends for the first time, it marks the
 * intro complete, walks home and applies any enabled cheats.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System;

using System.Collections;
using System.Collections.Generic;

namespace EvnoVia
{
	public class Oracle : NPC
	{
		public void AddStateMachineListener(IStateMachineListener stateMachineListener)
		{
			// Duplicate registrations are ignored, so each listener is notified once per exit.
			if(!m_stateMachineListenerList.Contains(stateMachineListener))
			{
				m_stateMachineListenerList.Add(stateMachineListener);
			}
		}

		public void RemoveStateMachineListener(IStateMachineListener stateMachineListener)
		{
			m_stateMachineListenerList.Remove(stateMachineListener);
		}

		public void Greet()
		{
			Animator.SetTrigger("greeting");
		}

		/// <summary>
		/// Starts the walk coroutine; completionCallback, if given, runs after the last waypoint is
		/// reached.
		/// </summary>
		public void FollowWayPoints(float forward, Transform[] wayPoints, Action completionCallback = null)
		{
			StartCoroutine(FollowWayPointsCo(forward, wayPoints, completionCallback));
		}

		public void OnTriggerEnter(Collider coll)
		{
			// Any collider tagged "OracleWP" counts as arrival; the walk coroutine reads this flag
			// and clears it.
			if(coll.tag == "OracleWP")
			{
				m_isAtWP = true;
			}
		}

		/// <summary>
		/// Invoked by the walk and greeting StateMachineBehaviours when their animator state exits;
		/// the call is passed on to each registered listener.
		/// </summary>
		public void OnAnimatorStateExitCb()
		{
			foreach(IStateMachineListener stateMachineListener in m_stateMachineListenerList)
			{
				stateMachineListener.OnStateExit();
			}
		}

		protected override void OnConversationEnd()
		{
			base.OnConversationEnd();

			// Runs only once, the first time a conversation ends with "Introduction" as the last
			// conversation started before the intro was marked complete; the flag is set straight
			// away so later endings skip this block.
			if(!StoryManager.DAO.IsIntroComplete && Singleton<StoryManager>.Instance.LastConversationStarted == "Introduction")
			{
				StoryManager.DAO.IsIntroComplete = true;
				FollowWayPoints(0.75f, _oracleWaypointManager.FromLandingZoneToHomeTrack, () => 
				{
					StoryManager.DAO.Variables["$arrivedAtHut"] = "1";
				});

				if(Cheats.ForceAllStories)
				{
					foreach(KeyValuePair<string, StoryDAO.StoryDetails> kvp in Singleton<ApplicationManager>.Instance.StoryDAO.Stories)
					{
						StoryManager.DAO.UnlockedStories.Add(kvp.Key);
					}
				}

				if(Cheats.ForceAllCrystals)
				{
					// Marks rock indices 0 to 5 as both collected and placed.
					for(int curIndex = 0; curIndex < 6; curIndex ++)
					{
						Singleton<ApplicationManager>.Instance.PlayerSessionDAO.Pool.CollectedRocks.Add(curIndex);
						Singleton<ApplicationManager>.Instance.PlayerSessionDAO.Pool.PlacedCrystals.Add(curIndex);
					}
					Singleton<ApplicationManager>.Instance.PlayerSessionDAO.Pool.ForceAllPlayed = true;
				}

				if(Cheats.ForceAllFireflies)
				{
					foreach(Firefly firefly in Firefly.AllFireflies)
					{
						firefly.ForceCatch();
					}
					Singleton<StoryManager>.Instance.Inventory.Add(ItemType.Candle);
				}

				if(Cheats.ForceAllBottles)
				{
					foreach(MessageBottleType bottleType in Enum.GetValues(typeof(MessageBottleType)))
					{
						StoryManager.DAO.CollectedBottles.Add(bottleType);
					}
					Singleton<StoryManager>.Instance.Inventory.Add(ItemType.FishingRod);
					Singleton<StoryManager>.Instance.Inventory.Add(ItemType.Notebook);
				}

				if(Cheats.ForceTools)
				{
					foreach(ItemType itemType in Enum.GetValues(typeof(ItemType)))
					{
						Singleton<StoryManager>.Instance.Inventory.Add(itemType);
					}
				}

				if(Cheats.ForceMapPins)
				{
					Singleton<ApplicationManager>.Instance.PlayerSessionDAO.Map.DiscoveredPins.Add("Cave");
					Singleton<ApplicationManager>.Instance.PlayerSessionDAO.Map.DiscoveredPins.Add("Guide's Hut");
					Singleton<ApplicationManager>.Instance.PlayerSessionDAO.Map.DiscoveredPins.Add("Rockpool");
				}

				if(Cheats.ForceNearlyGuide)
				{
					Singleton<ApplicationManager>.Instance.PlayerSessionDAO.Player.Level = 3;
					Singleton<ApplicationManager>.Instance.PlayerSessionDAO.Player.Xp = 950;
				}

				if(Cheats.ForceAllTalkQuests)
				{
					StoryManager.DAO.Variables["$lovedone"] = "your loved one";
					StoryManager.DAO.Variables["$questpath"] = QuestPath.C.ToString();
					// Adds one active quest per entry in the quest list, identified by its index.
					for(int index = 0; index < Singleton<ApplicationManager>.Instance.AliveQuestIndexDAO.QuestList.Count; index ++)
					{
						Singleton<ApplicationManager>.Instance.PlayerSessionDAO.Quest.ActiveQuests.Add(new PlayerSessionDAO.ActiveQuestDAO(index));
					}

					Singleton<StoryManager>.Instance.Inventory.Add(ItemType.QuestLog);
				}

				if(Cheats.ForceAllNoTalkQuests)
				{
					StoryManager.DAO.Variables["$lovedone"] = "your loved one";
					// Same as the block above, except that the quest path is set to A.
					StoryManager.DAO.Variables["$questpath"] = QuestPath.A.ToString();
					for(int index = 0; index < Singleton<ApplicationManager>.Instance.AliveQuestIndexDAO.QuestList.Count; index ++)
					{
						Singleton<ApplicationManager>.Instance.PlayerSessionDAO.Quest.ActiveQuests.Add(new PlayerSessionDAO.ActiveQuestDAO(index));
					}

					Singleton<StoryManager>.Instance.Inventory.Add(ItemType.QuestLog);
				}
			}
		}

		/// <summary>
		/// Hides NPC.Start, so base.Start must be called to keep the conversation event
		/// subscriptions.
		/// </summary>
		protected void Start()
		{
			base.Start();

			// After the intro, spawns at home and sets "$arrivedAtHut", the same variable the
			// intro walk's completion callback sets.
			if(StoryManager.DAO.IsIntroComplete)
			{
				StoryManager.DAO.Variables["$arrivedAtHut"] = "1";
				transform.position = _oracleWaypointManager.HomeWP.position;
				transform.rotation = _oracleWaypointManager.HomeWP.rotation;
			}
			else
			{
				transform.position = _oracleWaypointManager.IntroWP.position;
				transform.rotation = _oracleWaypointManager.IntroWP.rotation;
			}
		}

		IEnumerator FollowWayPointsCo(float forward, Transform[] wayPoints, Action completionCallback)
		{
			IsWalking = true;

			// The index advances only inside the loop, after the current waypoint has been
			// reached.
			for(int currentWpIndex = 0; currentWpIndex < wayPoints.Length;)
			{
				// Heading error is measured on the XZ plane as an unsigned angle in degrees, then
				// negated when the waypoint lies counter-clockwise.
				Vector3 toWpDir = wayPoints[currentWpIndex].transform.position - transform.position;
				Vector2 wpDir = new Vector2(toWpDir.x, toWpDir.z);
				wpDir.Normalize();
				float angle = Vector2.Angle(wpDir, new Vector2(transform.forward.x, transform.forward.z));

				if (AlgebraUtils.FindRotDir(new Vector2(transform.forward.x, transform.forward.z), wpDir) == AlgebraUtils.rot_dir_type.ROT_DIR_CCW)
				{
					angle *= -1;
				}

				// Turning also stops early if a waypoint trigger is hit during the turn.
				while (Mathf.Abs(angle) > _targetAngleErrorMargin && !m_isAtWP)
				{
					// With t fixed at 1, this Lerp always returns _movingTurnSpeed, which is 2 by
					// default.
					var rotationSpeedCalc = Mathf.Lerp(_stationaryTurnSpeed, _movingTurnSpeed, 1f);
					// Each step turns in proportion to the remaining angle; for example, 90° at
					// speed 2 and 60 fps gives 3° this frame. The clamp below stops a long frame
					// from overshooting.
					float turnAngle = angle * rotationSpeedCalc * Time.deltaTime;
					if(Mathf.Abs(turnAngle) > Mathf.Abs(angle))
					{
						turnAngle = angle;
					}
					transform.Rotate(0, turnAngle, 0);
					// Subtracts the turn from the remaining angle and clamps it at zero when the
					// sign would flip, which ends the loop.
					if(angle > 0)
					{
						angle -= turnAngle;
						if(angle < 0) 
						{
							angle = 0;
						}
					}
					else if(angle < 0)
					{
						angle -= turnAngle;
						if(angle > 0) 
						{
							angle = 0;
						}
					}
					yield return null;
				}

				// Forward movement is not applied here; the coroutine only waits until
				// OnTriggerEnter reports contact with a waypoint.
				while (!m_isAtWP)
				{
					yield return null;
				}

				// Cleared so the next waypoint needs a fresh trigger contact.
				m_isAtWP = false;
				++currentWpIndex;
			}

			IsWalking = false;
			if (completionCallback != null)
			{
				completionCallback();
			}
		}

		[Header("External References")]
		[SerializeField]
		public OracleWaypointManager _oracleWaypointManager;

		[Header("Parameters")]
		[SerializeField]
		private float _movingTurnSpeed = 2f;
		[SerializeField]
		private float _stationaryTurnSpeed = 1f;
		[SerializeField]
		private float _targetAngleErrorMargin = 0.1f;

		/// <summary>
		/// Set by OnTriggerEnter and cleared by FollowWayPointsCo after each waypoint.
		/// </summary>
		private bool m_isAtWP;

		private List<IStateMachineListener> m_stateMachineListenerList = new List<IStateMachineListener>();
	}
}
