/*
 * Shows the character count of the sibling "field_twitter" input in this object's label. Start
 * finds both parts and starts a coroutine that never ends.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;

public class TwitterCounter : MonoBehaviour {

		private UIInput m_input;
		private UILabel m_output;

		// Use this for initialization
		void Start () {

				m_input = transform.parent.transform.Find ("field_twitter").GetComponentInChildren<UIInput> ();

				m_output = gameObject.GetComponentInChildren<UILabel> ();

				this.StartCoroutine ("CheckCounter");
				
		}

		IEnumerator CheckCounter () {
				while (true) {
						m_output.text = m_input.value.Length + "文字";
						// A non-null yield resumes the next frame, so the label is refreshed every
						// frame. Length counts UTF-16 code units.
						yield return 1;
				}
		}

}
