/*
 * Shows stamp chat in battle through ChatItem slots and shares stamps over Photon. Awake registers
 * the view and its receive callback. The first UpdateUI call builds ChatItems from the object's
 * direct children. Later calls tick the slot's lifetime and, once it runs out, play OUT, drop the
 * minimap emphasis and clear the slot. A local stamp goes into the slot as Player and is broadcast
 * as a pipe-separated message; a received stamp from the own team goes in as Other.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class UIViewByChat : UIViewBase
{
    [SerializeField]
    private List<ChatItem> _StampLogList = new List<ChatItem>();

    private static UIViewByChat _Instance = null;
    public static UIViewByChat Instance { get { return _Instance; } }


    /// <summary>
    /// Only one slot is used: every stamp goes to index _LogMaxCount - 1 and replaces whatever is
    /// shown.
    /// </summary>
    private int _LogMaxCount = 1;

    private UIViewByMiniMapIcon _MiniMapIcon;
    public UIViewByMiniMapIcon MinimapIcon
    {
        get
        {
            if(_MiniMapIcon != null)
            {
                return _MiniMapIcon;
            }

            _MiniMapIcon = SingletonByMonoBehaviour<BattleUIManager>.Instance.GetOnlyUI<UIViewByMiniMapIcon>();
            return _MiniMapIcon;
        }
    }
    /// <summary>
    /// 同期データを作成して送信する
    /// </summary>
    /// <param name="team"></param>
    /// <param name="stampId"></param>
    /// <param name="charName"></param>
    /// <param name="uniqueId"></param>
    private void InternalCall_SendData(ChrDefine.UnitTeam team, string stampId, string charName, uint uniqueId)
    {
        // The message layout is team|stampId|charName|uniqueId, with the team written as its enum
        // number.
        StringBuilder strB = new StringBuilder();

        strB.Append((int)team + "|");
        strB.Append(stampId       + "|");
        strB.Append(charName      + "|");
        strB.Append(uniqueId       );

        PhotonController.Instance.SendSyncData(
                PhotonSyncDataType.ChatStampSync,
                strB.ToString()
                );
    }

    /// <summary>
    /// 送信された同期データから各パラメーターを取得する
    /// </summary>
    /// <param name="parameters"></param>
    private void InternalCall_ReceiveSyncData(string[] parameters)
    {
        try
        {
            // The four sent fields are read from indices 1 to 4, and stamps whose team differs
            // from the local player's are dropped here.
            ChrDefine.UnitTeam team = MyRefretion.parseEnum<ChrDefine.UnitTeam>(parameters[1]);

            if (SingletonByMonoBehaviour<ObjectPlayer>.Instance.IsTeam(team) == false)
            {
                return;
            }

            Instance.SetOtherStamp(
                parameters[2],
                parameters[3],
                uint.Parse(parameters[4])
                );
        }
        catch (System.Exception e)
        {
            // A short array or a team or id that fails to parse is logged instead of thrown, and
            // the stamp is not shown.
            PhotonController.PhotonLog(PhotonController.PhotonLogLevel.Exception, e);
        }
    }

    public override void UpdateUI()
    {
        // The first call only builds the slots, needs at least _LogMaxCount direct children, and
        // returns before any lifetime is ticked.
        if (_StampLogList.Count == 0)
        {
            GameObject[] objs = base.gameObject.GetChildrenWithoutGrandchildren(true);
            if (objs == null) { return; }
            if (objs.Length < _LogMaxCount) { return; }

            for (int i = 0; i < _LogMaxCount; i++)
            {
                if (objs[i] == null)
                {
                    continue;
                }

                ChatItem item = new ChatItem();
                item.SetRootObj(objs[i]);
                _StampLogList.Add(item);
            }

            return;
        }

        for (int i = 0; i < _StampLogList.Count; i++)
        {
            if(_StampLogList[i] == null)
            {
                continue;
            }

            // While the slot's time lasts, nothing else happens this frame.
            if (_StampLogList[i].UpdateChat() == true)
            {
                i++;
                return;
            }

            // Once time is up, the last slot plays OUT, drops the sender's minimap emphasis and
            // clears. A slot already cleared has no ViewObject and is skipped, but its time keeps
            // falling on each call.
            if (i >= _LogMaxCount - 1)
            {
                if(_StampLogList[i].ViewObject == null)
                {
                    continue;
                }

                Animator anim = _StampLogList[i].ViewObject.GetComponent<Animator>();
                anim.SetTrigger("OUT");

                MinimapIcon.HideEmphasizePlayerIcon(_StampLogList[i].PlayerId);

                _StampLogList[i].Clear();
            }
        }
    }

    public void SetPlayerStamp(string stampId)
    {
        // The character name is cut to its first four characters, which ChatItem puts into the
        // mark icon name.
        string charName = SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.Name.Substring(0, 4);
        // スタンプを表示
        if (_StampLogList.Count >= _LogMaxCount)
        {
            // 効果音
            SystemBase<AudioManager2>.Instance.ReqSE("STAMP-v2", null);

            // Clearing first sets the slot to None, so ChangeSprite always plays IN again, even
            // when a stamp is already shown.
            _StampLogList[_LogMaxCount - 1].Clear();
            
            _StampLogList[_LogMaxCount - 1].ChangeSprite(
                ChatItem.ChatType.Player,
                stampId,
                charName,
                SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.UniqueID,
                false
                );


            // Only locally sent stamps are broadcast; SetOtherStamp sends nothing, so a received
            // stamp is not echoed back.
            InternalCall_SendData(
                SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.OwnTeam,
                stampId,
                    charName,
                    SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.UniqueID
                    );

            // 味方強調表示
            MinimapIcon.EmphasizePlayrIcon(SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.UniqueID);
        }
        else
        {
            // Until UpdateUI has built the slots, the stamp is dropped and nothing is sent.
            return;
        }
    }

    /// <summary>
    /// Same as SetPlayerStamp but for a teammate's stamp shown in the Other branch; the receive
    /// callback calls it.
    /// </summary>
    public void SetOtherStamp(string stampId, string charName, uint uniqueId)
    {
        // スタンプを表示
        if (_StampLogList.Count >= _LogMaxCount)
        {
            // 効果音
            SystemBase<AudioManager2>.Instance.ReqSE("STAMP-v2", null);

            _StampLogList[_LogMaxCount - 1].Clear();

            _StampLogList[_LogMaxCount - 1].ChangeSprite(
                ChatItem.ChatType.Other,
                stampId,
                charName,
                uniqueId,
                false
                );

            // 味方強調表示
            MinimapIcon.EmphasizePlayrIcon(uniqueId);
        }
        else
        {
            return;
        }
    }

    void Awake()
    {
        if (SingletonByMonoBehaviour<BattleUIManager>.HasInstance() == false)
        {
            return;
        }

        base.AllowHiddenByDistance = false;
        base.AllowCreatePrefab = false;

        // The static Instance that StampListItem uses is only set when a BattleUIManager exists.
        _Instance = this;

        SingletonByMonoBehaviour<BattleUIManager>.Instance.RegisterUI(this);

        if (PhotonController.Instance)
        {
            PhotonController.Instance.SetReceiveDataCallback(PhotonSyncDataType.ChatStampSync, InternalCall_ReceiveSyncData);
        }
    }
}
