using EvnoVia;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// This class manages input and overall player movement mode.
/// It displays a player prompt when switching between tap and hold.
/// </summary>
public class PlayerMovementController : MonoBehaviour
{
    public enum MovementMode
    {
        Locked,
        Tap,
        Hold
    }

    [SerializeField]
    public float tapThresholdTime = 0.25f;

    private float touchTimer;
    private bool touchStarted;

    /// <summary>
    /// Static, so the mode is shared by every controller and by TapMovement, and persists across
    /// scene loads.
    /// </summary>
    public static MovementMode movementMode = MovementMode.Hold;

	void Update ()
    {
        TouchStatus status = TouchInput.GetStatus();

        // If the user is not touching on this frame or there's no move control stop checking.
        if (status.State == TouchState.None || movementMode == MovementMode.Locked)
        {
            // Any frame with no touch forgets the pending touch, so a later Ended can't switch
            // mode without a fresh Began.
            touchStarted = false;
            return;
        }

        // If touch began and is not over UI we start the watch.
        if (status.State == TouchState.Began && !status.IsOverUI)
        {
            touchStarted = true;
            touchTimer = 0f;
            return;
        }

        if (touchStarted)
        {
            // If touch ended and hasn't passed threshold then the player wants TAP movement.
            if (status.State == TouchState.Ended)
            {
                // A release before the threshold picks tap movement; a longer touch already
                // switched to hold while it lasted.
                if (touchTimer < tapThresholdTime)
                {
                    movementMode = MovementMode.Tap;
                }
            }
            // Else we keep track of the timer.
            else
            {
                touchTimer += Time.deltaTime;
                // If it has passed the threshold then the player wants to HOLD down.
                if (touchTimer >= tapThresholdTime)
                {
                    movementMode = MovementMode.Hold;
                }
            }
        }


	}
}
