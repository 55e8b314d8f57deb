/*
 * Runs one breakable rock that holds a gem, plus the cutscene for cracking it. Every rock counts
 * itself in a shared total on Awake. A rock already in the saved collected list hides itself; any
 * other rock adds to a shared remaining count. Crack runs a coroutine that plays a story
 * conversation, moves the camera and player, swings the hammer, and raises the gem. It waits for
 * the tool use to end, then saves the rock as collected, sends analytics and grants XP. Finally it
 * restores the camera and HUD and deactivates the rock.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections;
using System.Collections.Generic;

namespace EvnoVia
{
	public class Rock : MonoBehaviour
	{
		[SerializeField] public float _GemUpDistance = 2f;

		[SerializeField] public int _RockIndex = 0;

		[SerializeField] public GameObject _Rock = null; // Rock
		[SerializeField] public GameObject _Gem = null;
		[SerializeField] public GameObject _Hammer = null;
		[SerializeField] public Transform _PlayerPosition = null;
		[SerializeField] public Transform _CameraPosition = null;

		/// <summary>
		/// Static counts are shared by all rocks; each rock leaves them when it is destroyed.
		/// </summary>
		static int _RemainingRockCount = 0;
		/// <summary>
		/// Counts every Rock that has run Awake and not been destroyed, including collected rocks
		/// hidden at load.
		/// </summary>
		static int _TotalRockCount = 0;
		public  static int TotalRockCount { get { return _TotalRockCount; } }
		public  int RockIndex { get { return _RockIndex; } }

		public  void Crack()
		{
			StartCoroutine( CoCrack() );
		}

		void Awake()
		{
			_TotalRockCount++;

			// A rock already in the save stays out of the remaining count, since it is deactivated
			// rather than counted.
			if( Singleton<ApplicationManager>.Instance.PlayerSessionDAO.Pool.CollectedRocks.Contains( RockIndex ) )
			{
				gameObject.SetActive( false );
			}
			else
			{
				++_RemainingRockCount;
			}
		}

		void OnDestroy()
		{
			_TotalRockCount--;
			// Only active rocks are in the remaining count; a cracked rock is decremented and
			// deactivated at the end of CoCrack, so it is not decremented twice here.
			if( gameObject.activeSelf )
			{
				--_RemainingRockCount;
			}
		}

		IEnumerator CoCrack()
		{
			Singleton<CharacterLookup>.Instance.Player.LookAt( transform.position );

			// Until "First Rock" counts as displayed it takes priority, so if the first rock
			// cracked is also the last one, "Last Rock" does not play.
			if( !Singleton<StoryManager>.Instance.IsConversationDisplayed( "First Rock" ) )
			{
				Singleton<StoryManager>.Instance.StartConversation( "First Rock" );
			}
			else if( IsLastRock() )
			{
				Singleton<StoryManager>.Instance.StartConversation( "Last Rock" );
			}
			
			yield return new WaitForConversation();

			// The saved transform is restored near the end of the coroutine, after the cutscene
			// has moved the main camera.
			Camera.main.GetComponent<DungeonCrawlerCamera>().SaveTransform();
			Camera.main.GetComponent<DungeonCrawlerCamera>().enabled = false;

			Singleton<GameHud>.Instance.HideHud();

			Vector3 a = new Vector3(0f, _GemUpDistance, 0f);
			Vector3 GemEndPosition = transform.position + a;

			Camera.main.transform.position = _CameraPosition.position;
			Camera.main.transform.LookAt(GemEndPosition);

			Singleton<CharacterLookup>.Instance.Player.transform.position = _PlayerPosition.position;
			Singleton<CharacterLookup>.Instance.Player.LookAt(GemEndPosition);

			if (_Hammer)
			{
				_Hammer.SetActive(false);
			}
			// UseTool locks controls and raises the player's tool count; the loop below waits
			// until HideTool brings that count back to zero.
			Singleton<CharacterLookup>.Instance.Player.UseTool( ItemType.Hammer, _Rock.transform.position );

			yield return new WaitForSeconds( 1.5f );

			// Local VFX
			VfxFactory.CreateVfx( VfxFactory.vfx_id_type.VFX_ID_SMOKE_PUFFS_ALT, GemEndPosition, null );

			iTween.ScaleTo( _Rock,
				iTween.Hash( 
					"name", Random.Range( 0, int.MaxValue ).ToString(),
					"scale", Vector3.zero,
					"easetype", iTween.EaseType.easeInBack,
					"time", 0.35f ) );

			iTween.MoveBy( _Gem,
				iTween.Hash( 
					"y", _GemUpDistance,
					"time", 1.5f,
					"easeType", "easeOutBack" ) );
			_Gem.gameObject.SetActive( true );

			AudioController.Play( "sfx_rock_break" );

			while( Singleton<CharacterLookup>.Instance.Player.IsUsingTool )
			{
				yield return null;
			}

			// When HideTool reached zero it re-enabled controls, so they are locked again for the
			// rest of the cutscene.
			Singleton<CharacterLookup>.Instance.Player.SetControlsEnabled( false );

			yield return new WaitForSeconds( 2f );

			// Save the new rock status
			Singleton<ApplicationManager>.Instance.PlayerSessionDAO.Pool.CollectedRocks.Add( RockIndex );

			_Gem.SetActive( false );
			VfxFactory.CreateVfx( VfxFactory.vfx_id_type.VFX_ID_EXPLOSION_SOFT_EDGE_AIR_GREEN, GemEndPosition, null );

			// Analytics rock broken
			Analytics.CustomEvent( "Cracked rock", new Dictionary<string, object>
			{
				{ "Rock", RockIndex },
				{ "Collected Count", Singleton<ApplicationManager>.Instance.PlayerSessionDAO.Pool.CollectedRocks.Count }
			} );

			// Get XP
			Singleton<XpRewardFactory>.Instance.Create( Singleton<ApplicationManager>.Instance.GameConfigDAO.Xp.Rewards.crackRock, GemEndPosition );
			yield return new WaitForXpReward();

			// Waits out any conversation still open, such as one opened by the XP reward, before
			// starting "Rock Cracked".
			yield return new WaitForConversation();

			Singleton<StoryManager>.Instance.StartConversation( "Rock Cracked" );

			yield return new WaitForConversation();

			Singleton<GameHud>.Instance.ShowHud();

			Camera.main.GetComponent<DungeonCrawlerCamera>().RestoreTransform();
			Camera.main.GetComponent<DungeonCrawlerCamera>().enabled = true;

			// Decremented before deactivation, so OnDestroy later sees an inactive object and
			// skips its own decrement.
			_RemainingRockCount--;

			gameObject.SetActive( false );
		}

		bool IsLastRock()
		{
			// The rock being cracked is still counted, so a remaining count of 1 means no other
			// rock is left.
			return _RemainingRockCount <= 1;
		}
	}
}
