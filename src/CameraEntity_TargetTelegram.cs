/*
 * Collects target objects for one named camera order and hands itself to CameraController to be
 * queued. Targets are stored by slot in List. Set fills player slots from p1 upward, puts the
 * field object in world, records the order and flags, and queues at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraEntity_TargetTelegram
{
    public enum tgt
    {
        none = 0,
        world,
        transition,
        p1,
        p2,
        p3,
        p4,
        p5,
        p6,
        p7,
        p8,
        p9,
        p10,
        pBaseMaster,
        eBaseMaster,
        Player1,
        Player2,
        Player3,
        Player4,
        Enemry1,
        Enemry2,
        Enemry3,
        Enemry4,
    }

    /// <summary>
    /// Equals the value of tgt.p1, the first numbered slot after none, world and transition.
    /// </summary>
    public const int pnumber_index = 3;

    public Dictionary<tgt, GameObject> List = new Dictionary<tgt, GameObject>();
    public System.Action callback = () => { };
    public string order;
    public bool addFirst = false;
    public bool flipHorizontal = false;
    public bool clear = true;

    public CameraEntity_TargetTelegram SetCallback(System.Action act)
    {
        callback = act;
        return this;
    }

    public CameraEntity_TargetTelegram setTargetIndexObject(tgt target, GameObject item)
    {
        // The first object stored for a slot is kept, and later calls for the same slot, including
        // a repeated Set, do not replace it.
        if (!List.ContainsKey(target))
        {
            List.Add(target, item);
        }

        return this;
    }
    // 指定データ取得用、複数用
    public void Set(string name, GameObject target = null, bool _clear = true, bool _addFirst = false)
    {
        Set(name, new GameObject[] { target }, _clear, _addFirst);
    }
    public void Set(string name, GameObject[] targets = null, bool _clear = true, bool _addFirst = false)
    {
        for (int i = 0; i < targets.Length; i++)
        {
            // Slots count on from p1, so an eleventh object lands in pBaseMaster.
            setTargetIndexObject(tgt.p1 + i, targets[i]);
        }

        // 基本カメラ位置とか
        setTargetIndexObject(tgt.world, (FieldInterface.getInstance() == null) ? null : FieldInterface.getInstance().gameObject);

        order = name;

        clear = _clear;
        addFirst = _addFirst;

        Execute(this);
    }

    private void Execute(CameraEntity_TargetTelegram teleg)
    {
        CameraController.AddSomeQueStack(teleg);
    }
}
