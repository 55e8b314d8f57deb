/*
 * Moves the character toward tapped ground points, using the NavMeshAgent only for pathing while
 * Animator root motion moves the transform. In Tap mode, the agent's simulated position feeds the
 * animator parameters and is kept close to the character; outside Tap mode, the agent is snapped
 * to the character and stopped. Arriving within the agent radius of the destination switches the
 * shared movement mode back to Hold.
 */
using EvnoVia;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Animates the character to move around with NavMeshAgent.
/// </summary>
[RequireComponent(typeof(NavMeshAgent))]
[RequireComponent(typeof(Animator))]
public class TapMovement : MonoBehaviour
{
    private Vector2 smoothDeltaPosition = Vector2.zero;
    private Vector2 velocity = Vector2.zero;

    private Animator animator;
    private NavMeshAgent agent;

    [SerializeField]
    public GameObject reticulePrefab;

    private GameObject currentMarker;

    void Start()
    {
        animator = GetComponent<Animator>();
        agent = GetComponent<NavMeshAgent>();
        // The agent no longer moves the transform; OnAnimatorMove applies root motion instead.
        agent.updatePosition = false;
    }

    void Update()
    {
        // Set a new destination if the movement mode allows moving the agent.
        if (PlayerMovementController.movementMode != PlayerMovementController.MovementMode.Locked)
        {
            TouchStatus status = TouchInput.GetStatus();

            if (status.State == TouchState.Began && !status.IsOverUI)
            {
                agent.destination = TouchInput.GetTouchWorldPosition(status.Position, "Ground");

                if (currentMarker != null)
                {
                    Destroy(currentMarker);
                }

                // Only one marker exists at a time, and each one removes itself after 2 seconds.
                currentMarker = Instantiate(reticulePrefab, agent.destination, Quaternion.identity);
                Destroy(currentMarker, 2);
            }
        }

        if (PlayerMovementController.movementMode == PlayerMovementController.MovementMode.Tap)
        {
            agent.isStopped = false;

            // Map 'worldDeltaPosition' to local space
            Vector3 worldDeltaPosition = agent.nextPosition - transform.position;
            float dx = Vector3.Dot(transform.right, worldDeltaPosition);
            float dy = Vector3.Dot(transform.forward, worldDeltaPosition);
            Vector2 deltaPosition = new Vector2(dx, dy);

            // Low-pass filter the deltaMove
            float smooth = Mathf.Min(1.0f, Time.deltaTime / 0.15f);
            // At 60 fps the blend factor is about 0.11 (0.0167/0.15), so the delta settles over
            // roughly 0.15 s; a frame of 0.15 s or longer takes the new delta in full.
            smoothDeltaPosition = Vector2.Lerp(smoothDeltaPosition, deltaPosition, smooth);

            // Update velocity if delta time is safe
            if (Time.deltaTime > 1e-5f)
                velocity = smoothDeltaPosition / Time.deltaTime;

            // The character counts as moving only above a speed of 0.5 and while it is still
            // farther than the agent radius from the destination.
            bool isMoving = velocity.magnitude > 0.5f && agent.remainingDistance > agent.radius;

            // Update animation parameters
            animator.SetBool("isMoving", isMoving);
            animator.SetFloat("ForwardVelocity", velocity.y);

            // Pull agent towards character
            if (worldDeltaPosition.magnitude > agent.radius)
                agent.nextPosition = transform.position + 0.9f * worldDeltaPosition;

            if (agent.remainingDistance <= agent.radius)
            {
                PlayerMovementController.movementMode = PlayerMovementController.MovementMode.Hold;
            }
        }
        else
        {
            // The destination is saved around Warp and assigned again so the target survives
            // snapping the agent to the character.
            Vector3 dest = agent.destination;
            agent.Warp(transform.position);
            agent.destination = dest;

            agent.isStopped = true;
        }
    }


    void OnAnimatorMove()
    {
        if (PlayerMovementController.movementMode == PlayerMovementController.MovementMode.Tap)
        {
            transform.position = animator.rootPosition;
        }
    }

    void OnDrawGizmos()
    {
        if (agent)
        {
            for (int i = 0; i < agent.path.corners.Length - 1; i++)
            {
                Debug.DrawLine(agent.path.corners[i], agent.path.corners[i + 1], Color.red);
            }
        }
    }
}
