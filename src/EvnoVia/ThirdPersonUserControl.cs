/*
 * Turns touch input into movement for the character each physics step. In Hold mode, the first
 * frame of a touch on an "InteractiveElement" object activates that interaction. Other touches not
 * begun over UI are measured from the player's on-screen position, clamped per axis, and scaled to
 * the range -1 to 1. The result becomes a camera-relative move vector and is passed to
 * ThirdPersonCharacter.Move. In Locked mode a zero move is sent instead.
 */
using UnityEngine;

namespace EvnoVia
{
	[RequireComponent( typeof( ThirdPersonCharacter ) )]
	[RequireComponent( typeof( Player ) )]
	public class ThirdPersonUserControl : MonoBehaviour
	{
		[SerializeField] public float _inputMaxDistance = 250f;

		ThirdPersonCharacter m_character;
		public  Vector3 MoveVec { get; private set; }
		Transform m_cam;
		Vector3 m_camForward;
		bool m_touchStartedOnUI = false;

		void Start()
		{
			if( Camera.main != null )
			{
				m_cam = Camera.main.transform;
			}

			m_character = GetComponent<ThirdPersonCharacter>();

			// Scales the drag range down on short screens: a 600 px screen gives 250 × 600 / 768 ≈
			// 195 px.
			if( Screen.height < 768f )
			{
				 _inputMaxDistance *= Screen.height / 768f;
			}
		}

		void FixedUpdate()
		{
			if( PlayerMovementController.movementMode == PlayerMovementController.MovementMode.Hold )
			{
				UpdateInput();
			}
			else
			{
				if( PlayerMovementController.movementMode == PlayerMovementController.MovementMode.Locked )
				{
					// Sending zero lets the animator blend settle and stops turning; modes other
					// than Hold and Locked call nothing.
					m_character.Move(Vector3.zero);
				}
			}
		}

		void UpdateInput()
		{
			float h = 0f;
			float v = 0f;

			TouchStatus touchStatus = TouchInput.GetStatus();
			if( touchStatus.State == TouchState.Began || touchStatus.State == TouchState.Held )
			{
				if( touchStatus.State == TouchState.Began )
				{
					// Recorded only when the touch begins, so a drag that started on UI never
					// moves the player, even after it leaves the UI.
					m_touchStartedOnUI = touchStatus.IsOverUI;
				}

				RaycastHit hit;
				Physics.Raycast( Camera.main.ScreenPointToRay( touchStatus.Position ), out hit, Mathf.Infinity, LayerMask.GetMask( "InteractiveElement" ) );
				// Only a touch's first frame activates; holding over an element falls through to
				// movement.
				if( hit.collider != null && touchStatus.State == TouchState.Began ) 
				{
					Interaction interaction = hit.collider.gameObject.GetComponent<Interaction>();
					if( interaction.Valid )
					{
						interaction.Activate();
					}
				}
				else
				{
					if( !m_touchStartedOnUI )
					{
						Vector2 playerScreenPos = (Vector2)Camera.main.WorldToScreenPoint( transform.position );

						Vector2 controlDir = touchStatus.Position - playerScreenPos;

						controlDir.x = Mathf.Clamp( controlDir.x, -_inputMaxDistance, _inputMaxDistance );
						controlDir.y = Mathf.Clamp( controlDir.y, -_inputMaxDistance, _inputMaxDistance );

						// Example with max 250: a touch 400 px right and 100 px up gives h = 1 and
						// v = 0.4. Move normalizes any diagonal longer than 1.
						h = controlDir.x / _inputMaxDistance;
						v = controlDir.y / _inputMaxDistance;
					}
				}
			}
			else
			{
				m_touchStartedOnUI = false;
			}

			if( v == 0 && h == 0 )
			{
				// High friction while idle and zero friction while moving.
				m_character.SetMaxFriction();
			}
			else
			{
				m_character.SetZeroFriction();
			}

			// calculate move direction to pass to character
			if( m_cam != null )
			{
				// calculate camera relative direction to move:
				m_camForward = Vector3.Scale(m_cam.forward, new Vector3(1, 0, 1) ).normalized;
				// MoveVec is set only here, so it stays zero if no main camera existed at Start.
				MoveVec = v * m_camForward + h * m_cam.right;
			}
			m_character.Move(MoveVec);
		}
	}
}
