/*
 * Shows and hides a panel by playing its single Animation clip forward or in reverse. Show and
 * Hide set the direction and a target state. Update polls the animation and moves Showing to Shown
 * and Hiding to Hidden once it stops, deactivating the object if Hide asked for that. OnGUI passes
 * Escape presses to HandleBackButton only while the panel is showing or shown.
 */
using UnityEngine;

namespace EvnoVia
{
	/// <summary>
	/// Base class for panels that can be shown/hidden by animation.
	/// </summary>
	public class AnimatedPanel : MonoBehaviour
	{
        public AnimatedPanelState AnimationState { get; private set; }
        public bool DeactivateWhenHidden { get; private set; }

		public virtual void Show()
		{
			AnimationState = AnimatedPanelState.Showing;

			Animation anim = GetComponent<Animation>();

			// If the clip is already running, only its speed flips, so an interrupted hide turns
			// around from its current frame.
			anim[anim.clip.name].speed = 1.0f;

			if (!anim.isPlaying)
			{
				anim.Play();
			}
		}

        public virtual void Hide(bool disableWhenComplete = true)
        {
            DeactivateWhenHidden = disableWhenComplete;

            AnimationState = AnimatedPanelState.Hiding;

            Animation anim = GetComponent<Animation>();

            anim[anim.clip.name].speed = -1.0f;

            if (!anim.isPlaying)
            {
                // Reverse play from a stopped clip must start at its end, the fully shown pose.
                anim[anim.clip.name].time = anim.clip.length;
                anim.Play();
            }
        }

		/// <summary>
		/// The base panel does not consume Escape, so it reaches whatever handles it next.
		/// </summary>
		protected virtual bool HandleBackButton()
		{
			return false;
		}

		protected void Awake()
		{
			AnimationState = AnimatedPanelState.Hidden;

            Animation anim = GetComponent<Animation>();

			// Playing at speed zero holds the clip at its first frame until Show gives it a speed.
			anim.Play();
			anim[anim.clip.name].speed = 0.0f;
		}

		protected void Update()
		{
            if (AnimationState == AnimatedPanelState.Showing && !GetComponent<Animation>().isPlaying)
            {
                AnimationState = AnimatedPanelState.Shown;
            }

            else if (AnimationState == AnimatedPanelState.Hiding && !GetComponent<Animation>().isPlaying)
            {
                AnimationState = AnimatedPanelState.Hidden;

                if (DeactivateWhenHidden)
                {
                    gameObject.SetActive(false);
                }
            }
		}

        // Use OnGUI to track/use Escape key to avoid double-triggering this logic each frame. Unity doesn't intercept Escape on standalone platforms.
        private void OnGUI()
        {
            if (EscapeKeyHandler.HandleEscapeKeyDown())
            {
                if (AnimationState == AnimatedPanelState.Showing || AnimationState == AnimatedPanelState.Shown)
                {
                    // Returning true consumes the event and marks Escape as handled, so
                    // HandleEscapeKeyUp ignores the matching release.
                    if (HandleBackButton())
                    {
                        EscapeKeyHandler.HandleEscapeKeyDownConsumed();
                    }
                }
            }
        }
    }
}
