/*
 * Scales a prompt object up when a Player-layer collider enters the trigger and back down when it
 * leaves. INTERNAL reuses a scene object that Awake hides. EXTERNAL creates a child copy of a
 * prefab on each entry and destroys it on exit. NONE does nothing. Enter, exit and the shrink
 * callback share m_interactiveElement.
 */
using UnityEngine;

namespace EvnoVia {
	public class InteractionTrigger : MonoBehaviour {

		public enum interactive_element_type {
			INTERACTIVE_ELEMENT_INTERNAL = 0,
			INTERACTIVE_ELEMENT_EXTERNAL = 1,
			INTERACTIVE_ELEMENT_NONE = 2
		}

		[SerializeField]
		protected GameObject _interactiveElement;
		[SerializeField]
		protected interactive_element_type _interactiveElementType = interactive_element_type.INTERACTIVE_ELEMENT_NONE;

		protected GameObject m_interactiveElement;
		/// <summary>
		/// Authored scale of the INTERNAL element; it grows back to this size.
		/// </summary>
		protected Vector3 m_scaleIni = Vector3.zero;

		protected void Awake() {
			if (_interactiveElementType == interactive_element_type.INTERACTIVE_ELEMENT_INTERNAL) {
				m_interactiveElement = _interactiveElement;
				m_scaleIni = _interactiveElement.transform.localScale;
				m_interactiveElement.SetActive(false);
			}
		}

		protected void OnEnable() {
			if (m_interactiveElement != null) {
				// Re-enabling starts the element at zero scale so it never appears at full size.
				m_interactiveElement.transform.localScale = Vector3.zero;
			}
		}

		protected virtual void OnTriggerEnter(Collider coll) {
			if (coll.gameObject.layer == LayerMask.NameToLayer("Player")) {
				if (_interactiveElementType == interactive_element_type.INTERACTIVE_ELEMENT_EXTERNAL) {
					m_interactiveElement = Instantiate(_interactiveElement) as GameObject;
					m_interactiveElement.transform.SetParent(transform, false);
					Vector3 scaleIni = m_interactiveElement.transform.localScale;
					m_interactiveElement.transform.localScale = Vector3.zero;
					// The copy's own scale is read before zeroing and becomes the size it grows
					// to.
					iTween.ScaleTo(m_interactiveElement, scaleIni, 1f);
				} else if (_interactiveElementType == interactive_element_type.INTERACTIVE_ELEMENT_INTERNAL) {
					m_interactiveElement.SetActive(true);
					m_interactiveElement.transform.localScale = Vector3.zero;
					iTween.ScaleTo(m_interactiveElement, m_scaleIni, 1f);
				}
			}
		}

		protected void OnTriggerExit(Collider coll) {
			if (coll.gameObject.layer == LayerMask.NameToLayer("Player")) {
				if (_interactiveElementType == interactive_element_type.INTERACTIVE_ELEMENT_EXTERNAL) {
					iTween.ScaleTo(m_interactiveElement, Vector3.zero, 1f);
					// Destroy waits 1 second to match the shrink, and the field is cleared at once
					// so the next entry creates a new copy.
					Destroy(m_interactiveElement, 1f);
					m_interactiveElement = null;
				} else if (_interactiveElementType == interactive_element_type.INTERACTIVE_ELEMENT_INTERNAL) {
					// The object is hidden only after the 0.25 second shrink, through the callback
					// below.
					iTween.ScaleTo(m_interactiveElement, iTween.Hash("time", 0.25f, "scale", Vector3.zero, "easetype", iTween.EaseType.linear,
																	 "oncomplete", "OnInteractiveElementDisappearedCb", "oncompletetarget", gameObject));
				}
			}
		}

		protected void OnInteractiveElementDisappearedCb() {
			m_interactiveElement.SetActive(false);
		}
	}
}
