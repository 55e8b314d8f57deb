/*
 * Shows one shared yes/no dialog and reports the answer to a single stored callback. Show sets the
 * texts, replaces any earlier callback and activates the canvas. Yes, No and Escape each hide the
 * canvas before calling the callback with true or false.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace EvnoVia {
    public class YesNoPopup : Singleton<YesNoPopup> {
        [SerializeField]
        public GameObject _Canvas;

        [SerializeField]
        public Text _Title;

        [SerializeField]
        public Text _Description;

        /// <summary>
        /// Only the most recent caller's callback is kept. An earlier pending request is replaced
        /// without being answered.
        /// </summary>
        private Action<bool> _Callback;

        public void Show(string title, string description, Action<bool> callback) {
            _Title.text = title;
            _Description.text = description;

            _Callback = callback;

            _Canvas.SetActive(true);
            Messenger.Invoke("OnUiPanelDisplayed");
        }

        public void Yes() {
            // The canvas is hidden before the callback runs, so a callback that calls Show again
            // leaves the new dialog visible.
            _Canvas.SetActive(false);
            Messenger.Invoke("OnUiButtonClicked");

            _Callback?.Invoke(true);
        }

        public void No() {
            _Canvas.SetActive(false);
            Messenger.Invoke("OnUiButtonClicked");

            _Callback?.Invoke(false);
        }

        /// <summary>
        /// Escape counts as No, but only while the dialog is visible.
        /// </summary>
        private void OnGUI() {
            if (_Canvas.activeInHierarchy) {
                if (EscapeKeyHandler.HandleEscapeKeyDown()) {
                    No();
                    EscapeKeyHandler.HandleEscapeKeyDownConsumed();
                }
            }
        }
    }
}
