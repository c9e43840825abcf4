/*
 * Holds one stamp log slot of the battle chat view. The slot has two display branches, one for the
 * local player's stamps and one for teammates' stamps, and _Type picks which one is shown.
 * SetRootObj must run first to find the branches, sprites, labels and animators under a root
 * object. ChangeSprite then fills the chosen branch, plays IN if the slot was empty and restarts
 * the lifetime. UpdateChat counts that lifetime down with battle time, and Clear hides both
 * branches and sets the slot back to None.
 */
using UnityEngine;

[System.Serializable]
public class ChatItem
{
    /// <summary>
    /// Seconds a stamp stays up; ChangeSprite restores _LifeTime to this whenever it is called with
    /// changed false.
    /// </summary>
    private static readonly float ChatStampLifeTime = 10f;

    /// <summary>
    /// ステータス
    /// </summary>
    [SerializeField]
    private ChatType _Type = ChatType.None;
    /// <summary>
    /// 送信したスタンプのIDを持つスプライト
    /// </summary>
    [SerializeField]
    private UISprite _PlayerSprite;
    /// <summary>
    /// 送信したスタンプのIDを持つスプライト
    /// </summary>
    [SerializeField]
    private UISprite _OtherSprite;
    /// <summary>
    /// マークのスタンプ
    /// </summary>
    [SerializeField]
    private UISprite _MarkSprite;
    /// <summary>
    /// プレイヤーログのオブジェクト
    /// </summary>
    [SerializeField]
    private GameObject _PlayerObj;
    /// <summary>
    /// 他プレイヤーログのオブジェクト
    /// </summary>
    [SerializeField]
    private GameObject _OtherObj;
    /// <summary>
    /// プレイヤーログのスタンプの送信者の名前
    /// </summary>
    [SerializeField]
    private UILabel _PlayerName;
    /// <summary>
    /// 他プレイヤーログのスタンプの送信者の名前
    /// </summary>
    [SerializeField]
    private UILabel _OtherName;
    /// <summary>
    /// プレイヤーログのアニメーター
    /// </summary>
    private Animator _PlayerAnimator;
    /// <summary>
    /// 他プレイヤーログのアニメーター
    /// </summary>
    private Animator _OtherAnimator;
    /// <summary>
    /// プレイヤーのユニークID
    /// </summary>
    private uint _PlayerId;
    /// <summary>
    /// スタンプの表示時間
    /// </summary>
    [SerializeField]
    private float _LifeTime = ChatStampLifeTime;

    /// <summary>
    /// マークのスプライトネームのフォーマット
    /// </summary>
    private static readonly string _MarkSpriteNameFormat = "player_icon_{0}";

    public ChatType Type
    {
        get
        {
            return _Type;
        }
    }

    /// <summary>
    /// Returns the branch object for the current type, or null for None, so callers can tell an
    /// empty slot apart and reach its Animator.
    /// </summary>
    public GameObject ViewObject
    {
        get
        {
            switch (_Type)
            {
                case ChatType.Player:
                    return _PlayerObj;

                case ChatType.Other:
                    return _OtherObj;

                case ChatType.None:
                default:
                    return null;
            }
        }
    }

    public string MarkSprite
    {
        get
        {
            return _MarkSprite.spriteName;
        }
        set
        {
            UtilityUI.SetSimpleIcon(_MarkSprite, value);
        }
    }

    /// <summary>
    /// Returns the spriteName of the shown stamp sprite rather than the sender label; an empty slot
    /// gives an empty string.
    /// </summary>
    public string Name
    {
        get
        {
            switch(_Type)
            {
                case ChatType.Player:
                    return _PlayerSprite.spriteName;

                case ChatType.Other:
                    return _OtherSprite.spriteName;

                case ChatType.None:
                default:
                    return string.Empty;
            }
        }
    }

    public uint PlayerId
    {
        get
        {
            return _PlayerId;
        }
    }

    public enum ChatType
    {
        None = 0,
        Player = 1,
        Other = 2,
    }

    /// <summary>
    /// Puts the sender's character name into the "player_icon_{0}" pattern through
    /// StringExtension.Replacement to get the mark icon's sprite name.
    /// </summary>
    public string GetMarkSpriteNameFromCharName(string name)
    {
        return StringExtension.Replacement(_MarkSpriteNameFormat, name);
    }

    /// <summary>
    /// Must run before ChangeSprite: it looks up the "player" and "other" branches under obj and
    /// caches their "stamp" sprites, "Label_name" labels and Animators. Both branches are left
    /// active here and stay visible until Clear or a None change hides them.
    /// </summary>
    public void SetRootObj(GameObject obj)
    {
        _PlayerObj = obj.FindDeep("player", true);
        _OtherObj = obj.FindDeep("other", true);

        _PlayerObj.SetActive(true);
        _OtherObj.SetActive(true);

        _PlayerSprite = _PlayerObj.GetComponentFromTarget<UISprite>("stamp", true, false);
        _OtherSprite = _OtherObj.GetComponentFromTarget<UISprite>("stamp", true, false);

        _PlayerName = _PlayerObj.GetComponentFromTarget<UILabel>("Label_name", true, false);
        _OtherName = _OtherObj.GetComponentFromTarget<UILabel>("Label_name", true, false);

        _PlayerAnimator = _PlayerObj.GetComponent<Animator>();
        _OtherAnimator = _OtherObj.GetComponent<Animator>();
    }

    /// <summary>
    /// Shows stamp mstId in the branch for type. IN only plays when the slot was empty, because the
    /// Type checks below read the old value before _Type is overwritten, so a Player stamp over a
    /// Player stamp only swaps the sprite. The sender name comes from the member database entry for
    /// uniqueId.
    /// </summary>
    public void ChangeSprite(ChatType type, string mstId, string charName, uint uniqueId, bool changed)
    {
        _PlayerId = uniqueId;

        // 送信したキャラクター名を取得
        BattleMemberData data = SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.GetMemberData((int) uniqueId);

        switch (type)
        {
            case ChatType.Player:
                UtilityUI.SetStamp(_PlayerSprite, mstId);
                _PlayerName.text = data.nickname;

                if (Type == ChatType.None)
                {
                    _PlayerObj.SetActive(true);
                    _PlayerAnimator.SetTrigger("IN");
                }
                // The mark sprite is fetched again from whichever branch is shown, so MarkSprite
                // and the icon set at the end target that branch.
                _MarkSprite = _PlayerObj.GetComponentFromTarget<UISprite>("mark", false, false);
                break;

            case ChatType.Other:
                UtilityUI.SetStamp(_OtherSprite, mstId);
                _OtherName.text = data.nickname;

                if (Type == ChatType.None)
                {
                    _OtherObj.SetActive(true);
                    _OtherAnimator.SetTrigger("IN");
                }

                _MarkSprite = _OtherObj.GetComponentFromTarget<UISprite>("mark", false, false);
                break;

            // None hides whichever branch is shown; it has to read _Type before the assignment
            // below replaces it.
            case ChatType.None:
                {
                    if (_Type == ChatType.Player)
                    {
                        _PlayerObj.SetActive(false);
                    }
                    if (_Type == ChatType.Other)
                    {
                        _OtherObj.SetActive(false);
                    }
                }
                break;

            default:
                break;
        }

        _Type = type;

        if (!changed)
        {
            _LifeTime = ChatStampLifeTime;
        }

        // The mark icon only changes when a "mark" child was found and a character name was
        // passed; a None change keeps the previous _MarkSprite.
        if (_MarkSprite != null && !charName.IsNullOrEmpty())
        { 
            UtilityUI.SetSimpleIcon(_MarkSprite, GetMarkSpriteNameFromCharName(charName));
        }
        
    }

    /// <summary>
    /// Resets the slot to empty without touching _LifeTime, so UpdateChat keeps counting down past
    /// zero until the next ChangeSprite.
    /// </summary>
    public void Clear()
    {
        _PlayerId = 0;

        _Type = ChatType.None;

        if (_PlayerObj != null)
        {
            _PlayerObj.SetActive(false);
        }
        if (_OtherObj != null)
        {
            _OtherObj.SetActive(false);
        }
    }

    /// <summary>
    /// Subtracts this frame's battle delta time and returns true while time is left. Example: with
    /// 0.01 s left and a 0.016 s step, _LifeTime becomes -0.006 and the method returns false.
    /// </summary>
    public bool UpdateChat()
    {
        _LifeTime -= SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();

        if (_LifeTime <= 0)
        {
            return false;
        }

        return true;
    }
}
