/*
 * Starts the conversation named by _conversationId when activated, then keeps the interaction
 * invalid until that conversation is over and ten more seconds have passed.
 */
using System.Collections;
using UnityEngine;

namespace EvnoVia
{
    public class ConversationInteraction : Interaction
    {
        const float _reactivationTime = 10f;
        [SerializeField] public string _conversationId = "";

        bool _disabled;

        public override bool Valid => base.Valid && !_disabled;

        public override void Activate()
        {
            base.Activate();

            Singleton<StoryManager>.Instance.StartConversation(_conversationId);

            StartCoroutine(CoDisableForTime());
        }

        IEnumerator CoDisableForTime()
        {
            // Set before the first yield, so Valid is already false in this frame.
            _disabled = true;
            yield return new WaitForConversation();
            yield return new WaitForSeconds(_reactivationTime);
            _disabled = false;
        }
    }
}
