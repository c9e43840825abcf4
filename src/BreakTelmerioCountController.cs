/*
 * Keeps the victory-point scoreboard for both teams: one big icon and one number label per team,
 * plus ten numbered icon slots per team. CreateBaseUIObject looks up these objects under the
 * player and enemy panels and stores them by team. Slot 0 holds the Republic and slot 1 the other
 * team, and the player panel always holds the local player's team. UpdateScoreUI then reads a
 * team's victory points and shows or hides that team's icon and label. CreateBaseUIObject has to
 * run first, since UpdateScoreUI reads the arrays it fills.
 */
using UnityEngine;

public class BreakTelmerioCountController : SingletonByMonoBehaviour<BreakTelmerioCountController>
{
    /// <summary>
    /// 大アイコンアレイ
    /// </summary>
    Transform[] BigIconArray = new Transform[2];

    /// <summary>
    /// 文字列オブジェクトアレイ
    /// </summary>
    UILabel[] LabelArray = new UILabel[2];

    /// <summary>
    /// アイコン配列
    /// </summary>
    Transform[] IconArray_R = new Transform[10];
    /// <summary>
    /// Ten slots each, filled by CreateBaseUIObject from children named 01 to 10.
    /// </summary>
    Transform[] IconArray_E = new Transform[10];

    /// <summary>
    /// スコア更新
    /// </summary>
    /// <param name="_team"></param>
    public void UpdateScoreUI( ChrDefine.UnitTeam _team)
    {
        // None has no scoreboard slot and is ignored.
        if (_team == ChrDefine.UnitTeam.None) {
            return;
        }

        //撃破数取得
        int count = SingletonByMonoBehaviour<BattleScoreManager>.Instance.GetVictoryPoint( _team );

        //スコアボードを取得して更新する
        int index = (int)_team - 1;
        // The slot is the team's enum value minus one, which has to line up with the 0 and 1 slots
        // CreateBaseUIObject fills. A zero score hides the icon and label, but the text is still
        // set to 0 so the label is current when it shows again.
        if( count == 0 ) {
            BigIconArray[ index ].gameObject.SetActive( false );
            LabelArray[ index ].gameObject.SetActive( false );
            LabelArray[ index ].text = count.ToString();
        }
        else {
            BigIconArray[ index ].gameObject.SetActive( true );
            LabelArray[ index ].gameObject.SetActive( true );
            LabelArray[ index ].text = count.ToString();
        }
    }

    public void CreateBaseUIObject()
    {
        // Only the local player's team decides the layout: for a Republic player the player panel
        // fills slot 0 and the enemy panel slot 1, and any other team swaps them.
        ChrDefine.UnitTeam team = SingletonByMonoBehaviour< ObjectPlayer >.Instance.PlayableChar.OwnTeam;


        //1p側UI
        Transform Base = this.transform.FindChild( "player" );
        if ( Base != null ) {
            //アイコンを取得
            if ( team == ChrDefine.UnitTeam.Republic ) {
                BigIconArray[ 0 ] = Base.FindChild( "deco_big_icon" );
            }
            else {
                BigIconArray[ 1 ] = Base.FindChild( "deco_big_icon" );
            }

            //文字列オブジェクトを取得
            Transform tmpTrans = Base.FindChild( "Label_num" );
            // A missing label leaves that LabelArray slot unset, while a missing deco_big_icon is
            // stored as null.
            if ( tmpTrans != null ) {
                if ( team == ChrDefine.UnitTeam.Republic ) {
                    LabelArray[ 0 ] = tmpTrans.GetComponent< UILabel >();
                }
                else {
                    LabelArray[ 1 ] = tmpTrans.GetComponent< UILabel >();
                }
            }

            //ゾイド撃破アイコン作成
            Transform IconBase = Base.FindChild( "deco_icon" );
            Transform Icon = null;
            if ( IconBase != null ) {
                //基地アイコンを作成する
                for ( int i = 0 ; i < IconArray_R.Length ; i++ ) {
                    // Child names are the slot number padded to two digits: i = 0 looks for 01 and
                    // i = 9 for 10. A missing child is stored as null.
                    Icon = IconBase.FindChild( string.Format( "{0:00}", ( i + 1 ) ) );
                    if ( team == ChrDefine.UnitTeam.Republic ) {
                        IconArray_R[ i ] = Icon;
                    }
                    else {
                        IconArray_E[ i ] = Icon;
                    }
                }
            }
        }

        //2p側UI
        Transform base2P = this.transform.FindChild( "enemy" );
        // The enemy panel mirrors the player panel, with the team slots swapped.
        if ( base2P != null ) {
            //アイコンを取得
            if ( team == ChrDefine.UnitTeam.Republic ) {
                BigIconArray[ 1 ] = base2P.FindChild( "deco_big_icon" );
            }
            else {
                BigIconArray[ 0 ] = base2P.FindChild( "deco_big_icon" );
            }

            //文字列オブジェクトを取得
            Transform tmpTrans = base2P.FindChild( "Label_num" );
            if ( tmpTrans != null ) {
                if ( team == ChrDefine.UnitTeam.Republic ) {
                    LabelArray[ 1 ] = tmpTrans.GetComponent< UILabel >();
                }
                else {
                    LabelArray[ 0 ] = tmpTrans.GetComponent< UILabel >();
                }
            }

            //ゾイド撃破アイコンを取得
            Transform IconBase = base2P.FindChild( "deco_icon" );
            Transform Icon = null;
            if ( IconBase != null ) {
                //基地アイコンを作成する
                for ( int i = 0 ; i < IconArray_E.Length ; i++ ) {
                    Icon = IconBase.FindChild( string.Format( "{0:00}", ( i + 1 ) ) );
                    if ( team == ChrDefine.UnitTeam.Republic ) {
                        IconArray_E[ i ] = Icon;
                    }
                    else {
                        IconArray_R[ i ] = Icon;
                    }
                }
            }
        }
    }
}
