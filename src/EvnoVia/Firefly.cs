/*
 * Base firefly. It lists each live instance in a static list, keeps a movement state that Update
 * turns into motion every frame, and runs the catch sequence. Caught status is not stored here:
 * StoryManager reports it by whether the conversation "Firefly_" plus the type has been displayed.
 * CoCatch takes over the DungeonCrawlerCamera, plays the net, runs story conversations, gives XP
 * and sends the firefly off, then restores the camera and HUD and deactivates it. Subclasses add
 * halo effects and must call base Awake to join AllFireflies.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;

namespace EvnoVia {
    public class Firefly : MonoBehaviour {
        /// <summary>
        /// Filled in Awake and emptied in OnDestroy; all subclasses share it, and CaughtFireflies
        /// filters it again on every enumeration.
        /// </summary>
        public static readonly List<Firefly> AllFireflies = new List<Firefly>();

        [SerializeField]
        protected GameObject[] _arrHalo;
        [SerializeField]
        public FireflyType _fireflyType;

        [SerializeField]
        public float _movementSpeed = 1;

        [SerializeField]
        public float _cameraDistance = 5;
        [SerializeField]
        public float _cameraHeight = 2;

        [SerializeField]
        public float _hoverDistance = 1;
        [SerializeField]
        public float _hoverHeight = 4;

        public static IEnumerable<FireflyType> AllFireflyTypes {
            // Every declared FireflyType, whether or not an instance exists in the scene.
            get { return (FireflyType[])System.Enum.GetValues(typeof(FireflyType)); }
        }

        public static IEnumerable<Firefly> CaughtFireflies {
            get {
                return Enumerable.Where(AllFireflies, F => F.IsCaught);
            }
        }

        public FireflyType Type {
            get { return _fireflyType; }
        }

        public FireflyState State {
            get; private set;
        }

        /// <summary>
        /// Tracked per type, not per instance: two fireflies of the same type report the same
        /// value.
        /// </summary>
        public bool IsCaught {
            get { return IsFireflyCaught(_fireflyType); }
        }

        public void ForceCatch() {
            if (!IsCaught) {
                // Marks the type as caught by adding its conversation name, lower-cased, to the
                // displayed conversations without playing it.
                string name = "Firefly_" + Type;
                StoryManager.DAO.DisplayedConversations.Add(name.ToLowerInvariant());
            }
        }

        public void Catch() {
            StartCoroutine(CoCatch());
        }

        public void Recall() {
            State = FireflyState.Hovering;

            gameObject.SetActive(true);
            // Appears 20 units above the player; the Hovering case in Update then moves it toward
            // its hover spot.
            transform.position = Singleton<CharacterLookup>.Instance.Player.transform.position + new Vector3(0, 20, 0);

            InteractionTrigger interactionTrigger = GetComponentInChildren<InteractionTrigger>();
            // Switches off the child InteractionTrigger's object if one exists.
            if (interactionTrigger) {
                interactionTrigger.gameObject.SetActive(false);
            }
        }

        public void FlyAway() {
            State = FireflyState.FlyingAway;
        }

        public void Deactivate() {
            // Stops any iTween animation on this object before hiding it.
            iTween.Stop(gameObject);
            State = FireflyState.Inactive;
            gameObject.SetActive(false);
        }

        protected void Awake() {
            AllFireflies.Add(this);
        }

        protected void Start() {
            // Hides at scene start any firefly whose type StoryManager already reports as caught.
            if (Singleton<StoryManager>.Instance.IsConversationDisplayed("Firefly_" + Type)) {
                Deactivate();
            }
        }

        protected void OnDestroy() {
            AllFireflies.Remove(this);
        }

        /// <summary>
        /// Inactive has no case, so nothing moves then. Hovering aims _hoverDistance in front of
        /// the player and _hoverHeight above, 1 ahead and 4 up by default.
        /// </summary>
        protected void Update() {
            switch (State) {
                case FireflyState.Caught:
                    MoveTowards(Singleton<CharacterLookup>.Instance.Player.NetTarget.position);
                    break;
                case FireflyState.Hovering:
                    MoveTowards(Singleton<CharacterLookup>.Instance.Player.transform.position + 
                                Singleton<CharacterLookup>.Instance.Player.transform.forward * _hoverDistance + new Vector3(0, _hoverHeight, 0));
                    break;
                case FireflyState.FlyingAway:
                    // The goal 999 units up is recomputed every frame, so the firefly keeps
                    // climbing at _movementSpeed until Deactivate hides it.
                    MoveTowards(transform.position + new Vector3(0, 999, 0));
                    break;
            }
        }

        private void MoveTowards(Vector3 targetPosition) {
            // Moves at most _movementSpeed times the frame time and never overshoots the target.
            transform.position = Vector3.MoveTowards(transform.position, targetPosition, _movementSpeed * Time.deltaTime);
        }

        private IEnumerator CoCatch() {
            // Camera.main must carry a DungeonCrawlerCamera. Its transform is saved and the
            // component disabled so it cannot override the scripted shot; both are undone near the
            // end.
            DungeonCrawlerCamera DungeonCrawlerCamera = Camera.main.GetComponent<DungeonCrawlerCamera>();
            DungeonCrawlerCamera.SaveTransform();
            DungeonCrawlerCamera.enabled = false;

            Singleton<GameHud>.Instance.HideHud();

            Transform player = Singleton<CharacterLookup>.Instance.Player.transform;

            // Places the camera _cameraHeight above the player and _cameraDistance in front,
            // looking back at the follow target.
            Camera.main.transform.position = player.position + new Vector3(0, _cameraHeight, 0);
            Camera.main.transform.position += player.forward.normalized * _cameraDistance;
            Camera.main.transform.LookAt(DungeonCrawlerCamera.FollowTransform.position);

            // Stops this firefly's own tweens, such as a halo animation, before the net sequence.
            iTween.Stop(gameObject);

            Singleton<CharacterLookup>.Instance.Player.UseTool(ItemType.Net, transform.position);

            yield return new WaitForSeconds(1f); // Wait until Net is raised at least a bit...
            AudioController.Play("sfx_net"); // Start Net SFX.

            // From here Update pulls the firefly toward the player's net target.
            State = FireflyState.Caught;

            yield return new WaitForSeconds(2f);

            // The first catch plays "First Firefly", and a catch of the only type still free plays
            // "Last Firefly". The loop below waits until no conversation is active.
            if (!Singleton<StoryManager>.Instance.IsConversationDisplayed("First Firefly")) {
                Singleton<StoryManager>.Instance.StartConversation("First Firefly");
            } else if (IsLastFirefly()) {
                Singleton<StoryManager>.Instance.StartConversation("Last Firefly");
            }
            while (Singleton<StoryManager>.Instance.IsConversationActive) {
                yield return null;
            }

            Singleton<CharacterLookup>.Instance.Player.StopUsingTool();
            State = FireflyState.Hovering;

            yield return new WaitForSeconds(1f);

            // Reports the caught type to Unity Analytics.
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary.Add("Firefly Type", Type);

            Analytics.CustomEvent("Firefly", dictionary);

            // Displaying this conversation is what makes IsFireflyCaught true for this type.
            Singleton<StoryManager>.Instance.StartConversation("Firefly_" + Type);
            yield return new WaitForConversation();

            // Player controls stay off while the XP reward shows and the firefly flies away.
            Singleton<CharacterLookup>.Instance.Player.SetControlsEnabled(false);
            Singleton<XpRewardFactory>.Instance.Create(Singleton<ApplicationManager>.Instance.GameConfigDAO.Xp.Rewards.grabFirefly, transform.position);
            FlyAway();

            // Wait until after reward...
            yield return new WaitForSeconds(2f);

            // Once this type counts as caught, every type may be caught, which starts the check-in
            // conversation.
            if (Enumerable.All(AllFireflyTypes, F => IsFireflyCaught(F))) {
                Singleton<StoryManager>.Instance.StartConversation("Emotional Check-in");
            }

            Singleton<CharacterLookup>.Instance.Player.SetControlsEnabled(true);

            Singleton<GameHud>.Instance.ShowHud();
            DungeonCrawlerCamera.RestoreTransform();
            DungeonCrawlerCamera.enabled = true;

            Deactivate();
        }

        /// <summary>
        /// True when every other type is already caught. It is checked before this type's own
        /// conversation is shown.
        /// </summary>
        private bool IsLastFirefly() {
            foreach (FireflyType T in AllFireflyTypes) {
                if (T != _fireflyType && !IsFireflyCaught(T)) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Static so it can check types that have no instance in the scene.
        /// </summary>
        private static bool IsFireflyCaught(FireflyType type) {
            return Singleton<StoryManager>.Instance.IsConversationDisplayed("Firefly_" + type);
        }
    }
}
