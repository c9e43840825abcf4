/// <summary>
/// Shows the number of missions in clear state on a badge bound as its label, and hides the badge
/// while that number is zero.
/// </summary>
public class UserProfile_NoticeMission_text : UserProfile_Base
{
    public override void Attach(UnityEngine.GameObject g)
    {
        labelObject = g;
        this.Value = 0.0f;
    }

    public override void ViewLabel()
    {
        if (this.viewlabel != null)
        {
            this.viewlabel.text = string.Format("{0}", this.profile.clearStateMissionNum); // 右下ミッションの通知バッジ
            bool isNotifyMissionEnabled = this.profile.clearStateMissionNum > 0;
            this.labelObject.gameObject.SetActive(isNotifyMissionEnabled);
        }
    }
}
