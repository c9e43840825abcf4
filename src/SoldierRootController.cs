/*
 * Gathers the soldier route roots under the scene object named BattleDefine.SOLDIER_ROOT into an
 * indexed list.
 */
using UnityEngine;
using System.Collections.Generic;

//兵士の経路ノードを管理するクラス
public class SoldierRootController : SystemBase<SoldierRootController>
{
    public GameObject SoldierRoot;
    private List<MyNodeRoot> mListNodeRoot = new List<MyNodeRoot>();

    public MyNodeRoot GetNodeRoot( int _num ) { return mListNodeRoot[_num]; }
    public int GetNodeRootCnt() { return mListNodeRoot.Count; }

    public void Initialize()
    {
        // Clearing first lets Initialize run again; each root collects its child nodes before it
        // is stored, and a missing root object leaves the list empty.
        mListNodeRoot.Clear();
        SoldierRoot = GameObject.Find( BattleDefine.SOLDIER_ROOT );
        if( SoldierRoot != null )
        {
            MyNodeRoot[] rootList = SoldierRoot.GetComponentsInChildren<MyNodeRoot>();
            foreach( MyNodeRoot _root in rootList )
            {
                _root.GetChildNode();
                mListNodeRoot.Add( _root );
            }
        }
    }
}
