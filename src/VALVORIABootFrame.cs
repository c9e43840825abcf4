/*
 * After base setup, attaches a boot-sequence component, chosen by the loaded prefab's name, to the
 * parent object.
 */
using UnityEngine;


public class VALVORIABootFrame : VALVORIADefault  {
		public VALVORIABootFrame() : base() {
		}
		// | コンポーネント初期化後に呼び出されます 
		public override void PostAction() {
				base.PostAction ();

				GameObject main = parent_transform.gameObject;
		
				switch (newpref.name) {
				case "Title":
					main.AddComponent<VALVORIABootFrameCoroutine_Title>().setTarget(newpref).setTimer(parent_transform.gameObject).setNext();
						break;
				case "Copyright":
						main.AddComponent<VALVORIABootFrameCoroutine_Copyright>().setTarget(newpref).setTimer(parent_transform.gameObject).Action();
						break;
				}
		}
}
