/*
 * Shows the battle strength of the lobby's displayed character. Attach keeps the first object
 * given as owner and its Label_point child as label. ViewLabel computes the value from the
 * character's data at its own level and prints it with thousands separators.
 */
using UnityEngine;

public class UserProfile_BattleStrength : UserProfile_Base
{
    private UILabel _BattleStrength;

    public override void Attach(GameObject g)
    {
        if (g == null)
        {
            return;
        }

        if (this.ownerObject == null)
        {
            this.ownerObject = g;
        }

        if (this.labelObject == null)
        {
            this.labelObject = this.ownerObject.FindGameObject("Label_point");
        }

        this.Value = 0.0f;
    }

    public override void ViewLabel()
    {
        if (!SingletonByMonoBehaviour<LobbyCharacterManager>.HasInstance() ||
            SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowChar == null)
        {
            return;
        }

        if (this.viewlabel != null)
        {
            var trn = SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowChar.TrnData;
            // For example, a strength of 12345 is printed as 12,345.
            this.viewlabel.text = string.Format("{0:#,0}", StatusCalculation.CalcBattleStrength(trn, trn.level));
        }
    }
}
