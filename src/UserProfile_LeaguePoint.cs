/*
 * Shows the owner's league point on the lp_num label and sets the emblem sprite for the league
 * rank. Attach adds a LoadJsons_LeagueRankInfo component to the owner when no LeagueRankInfo
 * loader exists. ViewLabel starts a coroutine on the header that waits for that loader before
 * looking up the rank's icon.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UserProfile_LeaguePoint : UserProfile_Base
{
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

        if (ILoadJsonUserDefault<LeagueRankInfo>.GetInstance() == null)
        {
            this.ownerObject.AddComponent<LoadJsons_LeagueRankInfo>();
        }

        this.labelObject = g.FindGameObject("lp_num");
        this.Value = 0.0f;

        if (this._Sprite == null)
        {
            this._Sprite = GameObjectExtension.GetComponentFromTarget<UISprite>(g, "emblem", false, false);
        }
    }

    UISprite _Sprite;

    /// <summary>
    /// Waits one frame at a time; the rank is looked up by its string form, and an unknown rank
    /// leaves the sprite unchanged.
    /// </summary>
    IEnumerator SetLeagueEmblem()
    {
        while (!ILoadJsonUserDefault<LeagueRankInfo>.GetInstance().isLoaded())
        {
            yield return 0;
        }

        if (this._Sprite == null)
        {
            yield break;
        }

        LeagueRankInfo leagueInfo = ILoadJsonUserDefault<LeagueRankInfo>.GetInstance().Get(this.profile.leagueRank.ToString());
        
        if (leagueInfo == null)
        {
            yield break;
        }
        
        _Sprite.spriteName = leagueInfo.iconImage;
    }

    public override void ViewLabel()
    {
        if (this.viewlabel != null)
        {
            this.viewlabel.text = this.profile.leaguePoint.ToString();
        }

        if (this._Sprite == null)
        {
            return;
        }

        ParameterUserProfile.instance.StartCoroutine(SetLeagueEmblem());
    }
}
