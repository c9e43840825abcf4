/*
 * Builds and updates the base-count icons for both teams on the UI. CreateBaseUIObject clones one
 * template sprite per side, so each side shows as many icons as the Republic has non-general build
 * points. It files the sprites into a per-team list, and the left side is always the local
 * player's team. DimBaseIcon then swaps in a dimmed sprite on the last entry of a team's list and
 * drops that entry. GetBaseSpriteListCount reports how many undimmed sprites remain.
 * CreateBaseUIObject must run first, or the lists are empty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BreakBaseCountController : SingletonByMonoBehaviour<BreakBaseCountController>
{
    /// <summary>
    /// 味方UI基地アイコンリスト
    /// </summary>
    List<UISprite> BaseSpriteList_R = new List<UISprite>();

    /// <summary>
    /// 敵UI基地アイコンリスト
    /// </summary>
    List<UISprite> BaseSpriteList_E = new List<UISprite>();

    /// <summary>
    /// UIの作成完了フラグ
    /// </summary>
    bool IsCreate
    {
        get;
        set;
    }

    /// <summary>
    /// Republic reads the R list, and any other value, None included, reads the E list. The count
    /// falls by one with each DimBaseIcon call for that team.
    /// </summary>
    public int GetBaseSpriteListCount( ChrDefine.UnitTeam _team )
    {
        if ( _team == ChrDefine.UnitTeam.Republic ) {
            return BaseSpriteList_R.Count;
        }
        return BaseSpriteList_E.Count;
    }

    public void CreateBaseUIObject()
    {
        // Keeps a second call from adding the template and its clones to the lists again.
        if ( IsCreate ) {
           return;
        }

        // Both sides use the Republic count, because GetBuildPointCountWithOutGeneral maps None to
        // Republic. For example, 4 Base-type points give 4 icons per side.
        int basecount = SystemBase<BuildPointController>.Instance.GetBuildPointCountWithOutGeneral( ChrDefine.UnitTeam.None );
        Transform tmpTrans;

        //敵味方色設定
        if ( SingletonByMonoBehaviour<ObjectPlayer>.Instance.IsTeam( ChrDefine.UnitTeam.Empire ) ) {
            // Only an Empire player gets the logos recolored, left red and right blue; otherwise
            // the prefab's own sprite names stay.
            tmpTrans = this.transform.Find( "L_logo" );
            if ( tmpTrans != null ) {
                UISprite tmpSprite = tmpTrans.GetComponent<UISprite>();
                if( tmpSprite != null ) {
                    tmpSprite.spriteName = "game_occu_red_logo";
                }
            }

            tmpTrans = this.transform.Find( "R_logo" );
            if( tmpTrans != null ) {
                UISprite tmpSprite = tmpTrans.GetComponent<UISprite>();
                if ( tmpSprite != null ) {
                    tmpSprite.spriteName = "game_occu_blue_logo";
                }
            }
        }

        //アイコン作成
        Transform Base = this.transform.FindChild( "L_icon" );
        if ( Base != null ) {
            //L
            Transform icon = Base.FindChild( "icon" );
            if ( icon != null ) {
                // The left column is the local player's team, so an Empire player's left icons go
                // into the E list and a Republic player's into the R list; R_icon below does the
                // reverse.
                if ( SingletonByMonoBehaviour<ObjectPlayer>.Instance.IsTeam( ChrDefine.UnitTeam.Empire ) == true ) {
                    this.BaseSpriteList_E.Add( icon.GetComponent<UISprite>() );
                }
                else {
                    this.BaseSpriteList_R.Add( icon.GetComponent<UISprite>() );
                }


                // The template itself is the first icon, so basecount - 1 clones make basecount
                // icons; with basecount 0 or 1 no clone is made and one icon still shows.
                for ( int i = 0 ; i < basecount - 1 ; i++ ) {
                    var obj = GameObject.Instantiate( icon.gameObject ) as GameObject;
                    obj.SetParent( Base, false );

                    if ( SingletonByMonoBehaviour<ObjectPlayer>.Instance.IsTeam( ChrDefine.UnitTeam.Empire ) == true ) {
                        this.BaseSpriteList_E.Add( obj.GetComponent<UISprite>() );
                    }
                    else {
                        this.BaseSpriteList_R.Add( obj.GetComponent<UISprite>() );
                    }
                }
                // Lays out the clones in the grid once they are parented.
                Base.GetComponent<UIGrid>().Reposition();
            }

        }
        else {
            // Returning here skips the right side and leaves IsCreate false.
            Debug.LogError( "not found L_icon" );
            return;
        }



        //R
        Base = this.transform.FindChild( "R_icon" );
        if ( Base != null ) {
            //R
            Transform icon = Base.FindChild( "icon" );
            if (icon != null) {
                if (SingletonByMonoBehaviour<ObjectPlayer>.Instance.IsTeam(ChrDefine.UnitTeam.Empire) == true) {
                    this.BaseSpriteList_R.Add(icon.GetComponent<UISprite>());
                }
                else {
                    this.BaseSpriteList_E.Add(icon.GetComponent<UISprite>());
                }


                for (int i = 0; i < basecount - 1; i++) {
                    var obj = GameObject.Instantiate(icon.gameObject) as GameObject;
                    obj.SetParent(Base, false);

                    if (SingletonByMonoBehaviour<ObjectPlayer>.Instance.IsTeam(ChrDefine.UnitTeam.Empire) == true) {
                        this.BaseSpriteList_R.Add(obj.GetComponent<UISprite>());
                    }
                    else {
                        this.BaseSpriteList_E.Add(obj.GetComponent<UISprite>());
                    }
                }

                Base.GetComponent<UIGrid>().Reposition();
            }
        }
        else {
            Debug.LogError("not found R_icon");
            return;
        }
        // Reached only when both L_icon and R_icon were found.
        IsCreate = true;
    }

    /// <summary>
    /// UIチームタグの一番上から消えていく
    /// </summary>
    /// <param name="_teamtag"></param>
    public void DimBaseIcon( ChrDefine.UnitTeam _teamtag )
    {
        List<UISprite > spirteList;
        if ( _teamtag == ChrDefine.UnitTeam.Republic ) {
            spirteList = BaseSpriteList_R;
        }
        else {
            spirteList = BaseSpriteList_E;
        }

        // An empty list means every icon is already dimmed or none was created, so the call does
        // nothing.
        if ( !spirteList.Any() ) {
            return;
        }

        // The last sprite in the list is dimmed and then removed, so repeated calls walk back
        // toward the template at index 0; with 3 sprites the calls dim index 2, then 1, then 0.
        UISprite dimSprite = spirteList[ spirteList.Count - 1 ];
        dimSprite.spriteName = "game_occu_icon";
        if ( _teamtag == ChrDefine.UnitTeam.Republic ) {
            BaseSpriteList_R.Remove( dimSprite );
        }
        else {
            BaseSpriteList_E.Remove( dimSprite );
        }
    }

}
