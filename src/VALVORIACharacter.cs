/*
 * Before base preAction, points the element's asset bundle and resource at the monster found by
 * inventory id; with no match, they stay as set.
 */
using UnityEngine;

public class VALVORIACharacter : VALVORIADefault {
		public VALVORIACharacter() : base() {
		}
		public override void preAction() {
				var mdata = MonsterManager.getMonster(element.inventoryId);
				if (mdata != null) {
						element.assetbundle = mdata.bundle;
						element.resource = mdata.model_id;
				}
				base.preAction();
		}
		public override void PostAction() {
				base.PostAction();
		}
}
