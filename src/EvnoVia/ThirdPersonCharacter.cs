/*
 * Moves a rigidbody character from a world-space move vector, driving an animator whose root
 * motion supplies the speed. ThirdPersonUserControl calls Move from FixedUpdate. Move turns the
 * vector into a turn angle and a forward amount, rotates the body, adds extra gravity while
 * airborne, and feeds the animator. OnAnimatorMove then turns each frame's root-motion step into a
 * horizontal velocity while grounded. Contacts with colliders tagged "Ground" are kept in a list
 * that decides whether the character is grounded; footstep code reads the first entry of that
 * list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EvnoVia
{
	[RequireComponent( typeof( Rigidbody ) )]
	[RequireComponent( typeof( CapsuleCollider ) )]
	[RequireComponent( typeof( Animator ) )]
	public class ThirdPersonCharacter : MonoBehaviour
	{
		[Header("Parameters")]
		[SerializeField] float m_MovingTurnSpeed = 360;
		[SerializeField] float m_StationaryTurnSpeed = 180;
		[SerializeField] float m_MoveSpeedMultiplier = 1f;
		[SerializeField] float m_AnimSpeedMultiplier = 1f;
		[SerializeField] float m_GravityMultiplier = 2f;

		[Header("Friction Materials")]
		[SerializeField] PhysicMaterial m_zeroFrictionMat;
		[SerializeField] PhysicMaterial m_maxFrictionMat;

		/// <summary>
		/// Returns the live list rather than a copy; the footstep audio reads entry 0 to pick a
		/// sound.
		/// </summary>
		public List<Collider> ActiveGroundColliders { get { return m_activeGroundColliders; } }

		Rigidbody m_Rigidbody;
		Animator m_Animator;
		bool m_IsGrounded;
		float m_TurnAmount;
		float m_ForwardAmount;
		CapsuleCollider m_Capsule;

		List<Collider> m_activeGroundColliders = new List<Collider>();

		public  void SetZeroFriction() { m_Capsule.material = m_zeroFrictionMat; }
		public  void SetMaxFriction() { m_Capsule.material = m_maxFrictionMat; }
		public  void Move(Vector3 move)
		{
			// Only vectors longer than 1 are normalized, so partial input such as magnitude 0.5
			// keeps its size.
			if (move.magnitude > 1f) move.Normalize();
			move = transform.InverseTransformDirection(move);
			if (move.x != 0f || move.z != 0f)
			{
				// Gives the input's angle from the facing direction in radians: straight right
				// gives about 1.57, straight behind gives π.
				m_TurnAmount = Mathf.Atan2(move.x, move.z);
			}
			else
			{
				m_TurnAmount = 0f;
			}

			// Negative when the input points behind the character.
			m_ForwardAmount = move.z;

			ApplyExtraTurnRotation();

			if (!m_IsGrounded)
			{
				HandleAirborneMovement();
			}

			UpdateAnimator( move );
		}

		void Awake()
		{
			m_Animator = GetComponent<Animator>();
			m_Rigidbody = GetComponent<Rigidbody>();
			m_Capsule = GetComponent<CapsuleCollider>();
		}

		void Start () 
		{
			// All rotation axes are frozen, so physics never tips or spins the body; turning
			// happens only through transform.Rotate.
			m_Rigidbody.constraints = RigidbodyConstraints.FreezeRotationX
									| RigidbodyConstraints.FreezeRotationY
									| RigidbodyConstraints.FreezeRotationZ;
		}

		void OnDisable()
		{
			// Forgets ground contacts gathered before disabling, so stale colliders are not read
			// later.
			m_activeGroundColliders.Clear();
		}

		void UpdateAnimator( Vector3 move )
		{
			 if( m_ForwardAmount == 0 )
			 {
                if( m_Animator.GetFloat( "ForwardVelocity" ) != 0 )
                {
                    // Damped toward 0 over 0.1 s, then snapped once within 0.05 of it so the blend
                    // does not creep forever.
                    m_Animator.SetFloat( "ForwardVelocity", 0f, 0.1f, Time.deltaTime );

					if( Mathf.Abs( m_Animator.GetFloat( "ForwardVelocity" ) ) <= 0.05f )
					{
						m_Animator.SetFloat( "ForwardVelocity", 0f );
					}
                }

				if( m_Animator.GetBool( "isMoving" ) )
				{
					m_Animator.SetBool( "isMoving", false );
				}
			}
			else
			{
				// Damped over 0.2 s, so the blend value eases toward the new forward amount.
				m_Animator.SetFloat( "ForwardVelocity", m_ForwardAmount, 0.2f, Time.deltaTime );

				if( !m_Animator.GetBool( "isMoving" ) )
				{
					m_Animator.SetBool( "isMoving", true );
				}
			}

			// The speed multiplier applies only while grounded with nonzero input; otherwise the
			// animator plays at normal speed.
			if(m_IsGrounded && move.magnitude > 0)
			{
				m_Animator.speed = m_AnimSpeedMultiplier;
			}
			else
			{
				// don't use that while airborne
				m_Animator.speed = 1;
			}
		}

		void HandleAirborneMovement()
		{
			// apply extra gravity from multiplier:
			Vector3 extraGravityForce = (Physics.gravity * m_GravityMultiplier) - Physics.gravity;
			// With the default multiplier of 2 and gravity of (0, -9.81, 0), this adds (0, -9.81,
			// 0), so the total is doubled; it is applied once per Move call.
			m_Rigidbody.AddForce(extraGravityForce);
		}

		void ApplyExtraTurnRotation()
		{
			// help the character turn faster (this is in addition to root rotation in the animation)
			float turnSpeed = Mathf.Lerp(m_StationaryTurnSpeed, m_MovingTurnSpeed, m_ForwardAmount);
			// Lerp clamps to the range 0–1, so backward input uses the stationary speed.
			// Stationary, turning right: 1.57 × 180 ≈ 283 degrees per second, times deltaTime.
			transform.Rotate(0, m_TurnAmount * turnSpeed * Time.deltaTime, 0);

		}

		public void OnAnimatorMove()
		{
			// we implement this function to override the default root motion.
			// this allows us to modify the positional speed before it's applied.
			if (m_IsGrounded && Time.deltaTime > 0)
			{
				// Slow forward input still moves at least half speed: 0.2 is clamped to 0.5, and 0
				// moves at half the root-motion speed.
				float clampedForwardAmount = Mathf.Clamp(m_ForwardAmount, 0.5f, 1f);
				float speedMultiplier = m_MoveSpeedMultiplier * clampedForwardAmount;

				// Dividing the per-frame root-motion step by deltaTime gives a velocity; the
				// deltaTime > 0 check above keeps this from dividing by zero.
				Vector3 v = (m_Animator.deltaPosition * speedMultiplier ) / Time.deltaTime;

				// the vertical part of the velocity is discarded.
				v.y = 0;
				m_Rigidbody.velocity = v;

				Debug.DrawLine( transform.position + transform.up * 0.5f, transform.position + v + transform.up * 0.5f, Color.red );
			}
		}

		void OnCollisionEnter( Collision coll )
		{
			if( coll.collider.tag == "Ground" )
			{
				// Repeated contacts with the same collider are ignored, so each ground collider is
				// listed once.
				if( !m_activeGroundColliders.Contains( coll.collider ) )
				{
					m_activeGroundColliders.Add( coll.collider );

					m_IsGrounded = true;
					m_Animator.applyRootMotion = true; // From airborne to grounded
				}
			}
		}

		void OnCollisionExit( Collision coll )
		{
			if( coll.collider.tag == "Ground" )
			{
				m_activeGroundColliders.Remove( coll.collider );
			}

			// Checked on every collision exit, ground or not; leaving one of two ground pieces
			// keeps the character grounded.
			if( m_activeGroundColliders.Count == 0 )
			{
				m_IsGrounded = false;
				m_Animator.applyRootMotion = false; // From grounded to airborne
			}
		}
	}
}
