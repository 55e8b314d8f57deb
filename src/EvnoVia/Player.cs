/*
 * Ties tool use, conversations and movement locking to the character's animator. UseTool fires an
 * animator trigger named after the tool, counts one active use and locks movement. Animator states
 * carrying ShowToolState and HideToolState then call ShowTool and HideTool. HideTool drops the
 * count, and movement unlocks once it reaches zero, so each UseTool must be matched by exactly one
 * HideTool. Conversations lock movement and set the "isTalking" animator flag; when a conversation
 * ends, movement is restored only if no tool is still in use. Movement state lives in the shared
 * static PlayerMovementController.movementMode.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace EvnoVia
{
	[RequireComponent(typeof(ThirdPersonUserControl))]
	[RequireComponent(typeof(Animator))]
	public class Player : MonoBehaviour
	{
		[Header( "Parameters" )]
		[SerializeField] public float _lookAtAnimDuration = 0.5f;

		[Header( "Internal References" )]
		[SerializeField] public GameObject _candle = null;
		[SerializeField] public GameObject _hammer = null;
		[SerializeField] public GameObject _map = null;
		[SerializeField] public GameObject _net = null;
		[SerializeField] public GameObject _fishingRod = null;
		[SerializeField] public GameObject _notebook = null;
		[SerializeField] public GameObject _questLog = null;
		[SerializeField] public Transform _netTarget = null;

		[Header( "External References" )]
        [SerializeField] public DungeonCrawlerCamera _dungeonCrawlerCamera;

		public Transform NetTarget { get { return _netTarget; } }

		Animator m_animator;
		ThirdPersonUserControl m_thirdPersonUserControl;

		/// <summary>
		/// Counts uses begun by UseTool and not yet ended by HideTool; IsUsingTool and the
		/// re-enabling of controls both read it.
		/// </summary>
		int m_activeToolCounter = 0;
		public  bool IsUsingTool { get { return m_activeToolCounter > 0; } }

		public  bool IsMoving() { return m_thirdPersonUserControl.MoveVec != Vector3.zero; }

		public void TeleportTo( Transform target )
		{
			transform.position = target.position;
			transform.rotation = target.rotation;

			// Sets Hold unconditionally, so a teleport frees movement even while a tool use has it
			// Locked.
			PlayerMovementController.movementMode = PlayerMovementController.MovementMode.Hold;
		}

		public void UseTool( ItemType tool )
		{
			// The trigger name is the enum member's name, e.g. ItemType.Hammer fires "Hammer", so
			// the animator needs a trigger spelled the same way.
			m_animator.SetTrigger( tool.ToString() );
			++m_activeToolCounter;

			SetControlsEnabled( false );
		}

		public void UseTool( ItemType tool, Vector3 targetPosition )
		{
			UseTool( tool );
			LookAt( targetPosition );
		}

		public void StopUsingTool()
		{
			// Only fires the trigger; the count drops later, when the animator exits a state
			// carrying HideToolState.
			m_animator.SetTrigger( "ToolEnd" );
		}

		public void ShowTool( ItemType tool )
		{
			GameObject toolObject = GetToolObject( tool );
			if( toolObject )
			{
				toolObject.SetActive( true );
			}
		}

		public void HideTool( ItemType tool )
		{
			GameObject toolObject = GetToolObject( tool );
			if( toolObject )
			{
				toolObject.SetActive( false );
			}

			// Decrements even when the tool has no object, so the count stays balanced for items
			// GetToolObject maps to null.
			--m_activeToolCounter;
			if( m_activeToolCounter == 0 )
			{
				SetControlsEnabled( true );
			}
		}

		public void LookAt( Vector3 position )
		{
			iTween.LookTo( this.gameObject, iTween.Hash(
				"looktarget", position,
				"time", _lookAtAnimDuration,
				"easetype", iTween.EaseType.linear,
				"axis", "y" ) );
		}

		public void SetControlsEnabled( bool isEnabled )
		{
			if( isEnabled )
			{
				// Only Locked is turned back into Hold, so enabling never overrides any other mode
				// set elsewhere.
				if( PlayerMovementController.movementMode == PlayerMovementController.MovementMode.Locked )
				{
					PlayerMovementController.movementMode = PlayerMovementController.MovementMode.Hold;
				}
			}
			else
			{
				PlayerMovementController.movementMode = PlayerMovementController.MovementMode.Locked;
			}
		}

		void Awake()
		{
			m_animator = GetComponent<Animator>();
			m_thirdPersonUserControl = GetComponent<ThirdPersonUserControl>();
		}

		void Start()
		{
			Singleton<StoryManager>.Instance.OnConversationStart += OnConversationStart;
			Singleton<StoryManager>.Instance.OnConversationEnd += OnConversationEnd;
		}

		void OnConversationStart( IEnumerable<ConversationLine> conversation )
		{
			SetControlsEnabled( false );
			m_animator.SetBool( "isTalking", true );
		}

		void OnConversationEnd()
		{
			// If a tool is still in use, controls stay locked here, and HideTool unlocks them once
			// the count reaches zero.
			SetControlsEnabled( m_activeToolCounter == 0 );
			m_animator.SetBool( "isTalking", false );
		}

		GameObject GetToolObject( ItemType tool )
		{
			switch( tool )
			{
				case ItemType.Candle:		return _candle;
				case ItemType.Hammer:		return _hammer;
				case ItemType.Map:			return _map;
				case ItemType.Net:			return _net;
				case ItemType.FishingRod:	return _fishingRod;
				case ItemType.Notebook:		return _notebook;
				case ItemType.QuestLog:		return _questLog;
			}
			return null;
		}
	}
}
