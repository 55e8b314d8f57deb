/*
 * Base behaviour for objects the player triggers by walking into them. While Valid, a child
 * particle effect emits and a child billboard shows. A Player-layer collider entering the trigger
 * locks player controls and calls Activate, and it cannot trigger again until it has left the
 * trigger.
 */
using UnityEngine;

namespace EvnoVia
{
    public abstract class Interaction : MonoBehaviour
    {
        ParticleSystem _Vfx;
        GameObject _Billboard;

        public virtual bool Valid => (PlayerMovementController.movementMode != PlayerMovementController.MovementMode.Locked);

        //=================================================================
        protected void Awake()
        {
            _Vfx = GetComponentInChildren<ParticleSystem>();
            // transform.Find searches direct children only and returns null when no child is named
            // SelectionBillboard, so .gameObject throws here; that child is required, while the
            // particle system is optional.
            _Billboard = transform.Find("SelectionBillboard").gameObject;
        }
        //================================================================
        protected void OnTriggerEnter(Collider coll)
        {
            if (m_isAllowCollisionTrigger && coll.gameObject.layer == LayerMask.NameToLayer("Player") && Valid)
            {
                // Controls are turned off before Activate, and nothing in this class turns them
                // back on.
                CharacterLookup.Instance.Player.SetControlsEnabled(false);
                m_isAllowCollisionTrigger = false;
                Activate();
            }
        } bool m_isAllowCollisionTrigger = true;
        //=================================================================
        protected void OnTriggerExit(Collider coll)
        {
            if (!m_isAllowCollisionTrigger && coll.gameObject.layer == LayerMask.NameToLayer("Player"))
            {
                m_isAllowCollisionTrigger = true;
            }
        }
        //=================================================================
        protected void Update()
        {
            // Runs every frame, so emission and the billboard follow Valid as soon as it changes,
            // for example when movement becomes Locked.
            if (_Vfx)
            {
                ParticleSystem.EmissionModule emit = _Vfx.emission;
                emit.enabled = Valid;
            }

            _Billboard.SetActive(Valid);
        }
        //=================================================================
        public virtual void Activate()
        {
            PlayBumpAnim();

            if (MissionManager.Instance)
            {
                MissionManager.Instance.CompleteObjectives(this);
            }

            Messenger.Invoke("OnUiButtonClicked");
        }
        //=================================================================
        public void SetInteractionEnabled(bool enabled)
        {
            // Needs a parent transform; when the parent has an InteractionTrigger, the parent
            // object is toggled, which takes this object with it.
            InteractionTrigger trigger = transform.parent.GetComponent<InteractionTrigger>();
            if (trigger)
            {
                trigger.gameObject.SetActive(enabled);
            }
            else
            {
                gameObject.SetActive(enabled);
            }
        }
        //=================================================================
        protected void PlayBumpAnim()
        {
            // Punches the billboard's scale by 0.5 on each axis over 0.5 seconds.
            iTween.PunchScale(_Billboard, new Vector3(0.5f, 0.5f, 0.5f), 0.5f);
        }
    }
}
