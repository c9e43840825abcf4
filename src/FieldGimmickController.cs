/*
 * Trigger volume that adds a list of enchant efficacies to characters who enter it and removes
 * them when they leave. It counts overlaps so that a character with several colliders gets the
 * effects only once. Telmerio characters are counted by UniqueID in a fixed-size list built in
 * Awake. Other non-turret characters are counted per GameObject in two parallel lists.
 * SetEnchantName builds the efficacy list from comma-separated MstEnchant ids. Turrets are
 * ignored, and so are trigger colliders of General characters.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FieldGimmickController : MonoBehaviour
{
    #region declaration
    /// <summary>
    /// Becomes true when the playable character's count goes from 0 to 1, and false when the count
    /// drops back to 0 or is reset.
    /// </summary>
    private bool _IsPlayerHitWithCollider;                                      //< プレイヤーが当たっているか(主に死亡時に判定を取るために使う)
    private bool _OldIsPlayerhitWithCollider;                                  //< 昔はプレイヤーが当たっていたか(主に死亡時に判定を取るために使う)

    [SerializeField]
    public List<string> EnchantIndices = new List<string>();
    [SerializeField]
    private List<EnchantEfficacy> _EnchantEfficacies = new List<EnchantEfficacy>();
    /// <summary>
    /// Indexed by UniqueID cast to int, with one slot per possible player. Ids beyond the list are
    /// never counted.
    /// </summary>
    private List<int> _ColliderHitCount = new List<int>();                      //< 何かが当たっているかカウント 0なら何も当っていない
    /// <summary>
    /// This list and the next are parallel: index i in each refers to the same soldier, so they
    /// must be added to and removed from together.
    /// </summary>
    private List<int> _ColliderHitCountSoldier = new List<int>();
    private List<GameObject> _ColliderHitSoldierObj = new List<GameObject>();
    #endregion

    #region member function
    /// <summary>
    /// Returns the increased count for a soldier already tracked, or -1 when the soldier is not
    /// tracked yet; the caller then adds it.
    /// </summary>
    private int SoldierHitWithCollider(GameObject hitSoldier)
    {
        for (int i = 0; i < _ColliderHitSoldierObj.Count; i++)
        {
            if (_ColliderHitSoldierObj[i] == hitSoldier)
            {
                return ++_ColliderHitCountSoldier[i];
            }
        }

        return -1;
    }

    /// <summary>
    /// At zero the soldier's entry is dropped from both lists and 0 is returned. An untracked
    /// soldier gives -1.
    /// </summary>
    private int SoldierReleaseHitWithCollider(GameObject releaseSoldier)
    {
        for (int i = 0; i < _ColliderHitSoldierObj.Count; i++)
        {
            if (_ColliderHitSoldierObj[i] == releaseSoldier)
            {
                if (--_ColliderHitCountSoldier[i] == 0)
                {
                    _ColliderHitCountSoldier.RemoveAt(i);
                    _ColliderHitSoldierObj.RemoveAt(i);
                    return 0;
                }
                return _ColliderHitCountSoldier[i];
            }
        }
        return -1;
    }

    private void RemoveSoldierInCollider()
    {
        // Walks backwards so that RemoveAt does not skip the entry after a removed one. Unity's
        // null check also catches destroyed objects.
        for (int i = _ColliderHitSoldierObj.Count - 1; i >= 0; i--)
        {
            if (_ColliderHitSoldierObj[i] == null)
            {
                _ColliderHitSoldierObj.RemoveAt(i);
                _ColliderHitCountSoldier.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// 状態異常のゲッター
    /// </summary>
    /// <param name="enchantIndex"></param>
    /// <returns></returns>
    public static List<EnchantEfficacy> GetEnchantEfficacy(string enchantIndex)
    {
        // Returns null for an empty id or a missing master entry; callers skip null.
        if (string.IsNullOrEmpty(enchantIndex)) return null;

        MstEnchant enchant = ILoadJsonUserDefault<MstEnchant>.GetInstance().Get(enchantIndex);

        if (enchant == null) return null;

        return enchant.EfficacyList;
    }

    /// <summary>
    /// Zoidsのあたり判定 元データが1の時はtrueになる
    /// </summary>
    /// <returns></returns>
    public bool TelmerioHitWithCollider(int id)
    {
        if (_ColliderHitCount.Count <= id) return false;

        _ColliderHitCount[id]++;

        // Only the step from 0 to 1 returns true. Two colliders of one character entering give
        // counts 1 then 2 and results true then false, so the effects are added once.
        if (_ColliderHitCount[id] == 1)
        {
            if (id == (int)SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.UniqueID)
            {
                _IsPlayerHitWithCollider = true;
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Zoidsのあたり判定の解除 0になったらtrueになる
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool TelmerioReleaseWithCollider(int id)
    {
        // An id outside the list counts as released.
        if (_ColliderHitCount.Count <= id) return true;

        _ColliderHitCount[id]--;

        if (_ColliderHitCount[id] <= 0)
        {
            // プレイヤーの場合は死亡フラグを落とす
            if (id == (int)SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.UniqueID)
            {
                _IsPlayerHitWithCollider = false;
            }

            // Clamped at zero, so extra exits cannot push the count negative.
            _ColliderHitCount[id] = 0;

            return true;
        }

        return false;
    }

    /// <summary>
    /// ゾイドのあたり判定の解除
    /// 死亡時に全員分解除します
    /// </summary>
    /// <param name="target"></param>
    public void TelmerioReleaseWithColliderByReturn(CharacterCore target)
    {
        // Zeroes the count no matter how many colliders overlap, then removes the effects.
        if (target == null) return;
        int Id = (int)target.UniqueID;
        if (_ColliderHitCount.Count <= Id) return;

        _ColliderHitCount[Id] = 0;

        if (Id == (int)SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.UniqueID)
        {
            _IsPlayerHitWithCollider = false;
        }

        PlayerReleaseWithCollider(target);
    }

    /// <summary>
    /// プレイヤーがこの物体にぶつかったか
    /// </summary>
    public void PlayerHitWithCollider(CharacterCore target)
    {
        // Adds each efficacy in list order; repeated entries are added again.
        foreach (var efficacy in _EnchantEfficacies)
        {
            target.Status.AddEnchant(efficacy);
        }
    }
    /// <summary>
    /// プレイヤーがこの物体から離れたか
    /// </summary>
    /// <param name="target"></param>
    public void PlayerReleaseWithCollider(CharacterCore target)
    {
        foreach (var efficacy in _EnchantEfficacies)
        {
            target.Status.RemoveEnchant(efficacy);
        }
    }

    public void SetEnchantName(VALVORIASendMessageTelegram args)
    {
        // Split keeps empty entries, so "a,,b" gives "a", "", "b". The empty id returns null below
        // and is skipped.
        var IndicesList = args.Parameter.Split(',');
        foreach(var Index in IndicesList)
        {
            EnchantIndices.Add(Index);
        }
        // Walks all indices, including ones from earlier calls or serialized data, so their
        // efficacies are appended again.
        foreach (var Index in EnchantIndices)
        {
            List<EnchantEfficacy> Efficacies = FieldGimmickController.GetEnchantEfficacy(Index);
            if (Efficacies == null) continue;
            _EnchantEfficacies.AddRange(Efficacies);
        }
    }
    #endregion

    #region system function
    private void Awake()
    {
        // One zero count per possible player id.
        for (int i = 0; i < BattleDefine._maximum_player_number; i++)
        {
            _ColliderHitCount.Add(0);
        }
    }

    /// <summary>
    /// オブジェクトから外れた時
    /// </summary>
    /// <param name="other"></param>
    public void OnTriggerExit(Collider other)
    {
        CharacterCore charObj = other.gameObject.GetComponent<CharacterCore>();
        if (charObj == null)
        {
            return;
        }

        if (charObj.CharType == CharacterCore.CharacterType.Telmerio)
        {
            // A Telmerio keeps its effects until its last collider leaves.
            if (TelmerioReleaseWithCollider((int)charObj.UniqueID) == false) return;
        }
        else if (charObj.CharType == CharacterCore.CharacterType.Turret)
        {
            return;
        }
        else
        {
            if (charObj.CharType == CharacterCore.CharacterType.General && other.isTrigger == true) return;
            // A nonzero result, meaning still overlapping or untracked (-1), leaves the effects in
            // place.
            if (SoldierReleaseHitWithCollider(other.gameObject) != 0) return;
        }

        PlayerReleaseWithCollider(charObj);
    }

    /// <summary>
    /// オブジェクトに接触した時
    /// </summary>
    /// <param name="other"></param>
    public void OnTriggerEnter(Collider other)
    {
        CharacterCore charObj = other.gameObject.GetComponent<CharacterCore>();
        if (charObj == null)
        {
            return;
        }

        if (charObj.CharType == CharacterCore.CharacterType.Telmerio)
        {
            if (TelmerioHitWithCollider((int)charObj.UniqueID) == false) return;
        }
        else if (charObj.CharType == CharacterCore.CharacterType.Turret)
        {
            return;
        }
        else
        {
            if (charObj.CharType == CharacterCore.CharacterType.General && other.isTrigger == true) return;

            // A new soldier (-1) is tracked after entries for destroyed objects are purged, then
            // gets the effects. A soldier already tracked returns once its count is increased, so
            // the effects are added only once.
            switch(SoldierHitWithCollider(other.gameObject))
            {
                case -1:
                    RemoveSoldierInCollider();
                    _ColliderHitSoldierObj.Add(other.gameObject);
                    _ColliderHitCountSoldier.Add(1);
                    break;
                case 1: break;
                default:
                    return;
            }
        }

        PlayerHitWithCollider(charObj);
    }
    #endregion
    #region property
    #endregion
}
