/*
 * Shows the owner's stamina as "current/max" (for example "30/50") in the profile label. Value is
 * set only to a placeholder 0.
 */
using UnityEngine;

/// <summary>
/// UIのプロフィール情報にラベルとしてのスタミナ用
/// フォーマット固定。変更には新しいスクリプトが必要。
/// </summary>
public class UserProfile_lp_num_text : UserProfile_Base {
    public override void Attach(GameObject g)
    {
        labelObject = g;
        Value = 0;          // ダミー
    }

    public override void ViewLabel()
    {
        if (viewlabel != null)
            viewlabel.text = string.Format("{0}/{1}", profile.stamina, profile.maxStamina);
    }
}
