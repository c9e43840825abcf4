/*
 * Shows the repair-item button with its remaining count while the local player may use it, and
 * turns a press into a range preview and a release into item use. UpdateUI hides the button and
 * the range effect when the character has the empty_side flag, the return-to-base toggle is on,
 * CanUse is false or a non-tutorial battle is paused. Nothing is updated once the battle is over.
 */
using UnityEngine;

public class UIViewByRepairItem : UIViewBase
{
    private UILabel _ItemCount;
    private UIViewByReturnMaster _ReturnButton;

    public bool CanUse { get; set; }

    public override void Initilaze()
    {
        _ItemCount = gameObject.GetComponentFromTarget<UILabel>("Label_num", false, true);
        CanUse = true;
    }

    public override void UpdateUI()
    {
        //戦闘が終結状態だったら処理を実行しない
        if (!SingletonByMonoBehaviour<BattleSystemManager>.HasInstance())
        {
            return;
        }
        if (BattleSystemManager.IsBattleFinish)
        {
            return;
        }
        
        if (SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar != null)
        {
            // The return-to-base view is fetched on first need and cached; if it is not found, it
            // is looked up again on the next call.
            if (_ReturnButton == null)
            {
                _ReturnButton = SingletonByMonoBehaviour<BattleUIManager>.Instance.GetOnlyUI<UIViewByReturnMaster>();
            }

            if (SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.CheckChrFlag(ChrDefine.ChrFlag.empty_side)
                || (_ReturnButton != null && _ReturnButton.GetToggleValue)
                || !CanUse
                || (!SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsTutorialBattle &&
                   BattleSystemManager.IsPause))
            {
                SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.HideEffect_RepairItemRange();
                SetActive(false);
            }
            else
            {
                SetActive(true);

                // Remaining items are the total minus those used, so 3 and 1 show ×2.
                _ItemCount.text = "×{0}".Replacement(SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.
                    RepaierItemCnt -
                    SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.UseRepaierItemCnt);
            }
        }
    }


    /// <summary>
    /// 修復アイテムが押されたかどうかの判定
    /// </summary>
    /// <param name="_press"></param>
    public void OnPress(bool _press)
    {
        if (UIObject == null)
        {
            return;
        }

        //戦闘が終結状態だったら処理を実行しない
        if (!SingletonByMonoBehaviour<BattleSystemManager>.HasInstance())
        {
            return;
        }
        if (BattleSystemManager.IsBattleFinish)
        {
            return;
        }

        if (CanUse == false)
        {
            return;
        }
        // A press shows the repair range and the release calls UseRepairItem_From_UI; both go
        // straight to the playable character.
        if (_press)
        {
            SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.ShowEffect_RepairItemRange();
        }
        else
        {
            SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.UseRepairItem_From_UI();
        }
    }


    private void Awake()
    {
        if (!SingletonByMonoBehaviour<BattleUIManager>.HasInstance())
        {
            return;
        }

        UIObject = gameObject;
        // The button is kept regardless of distance and is not built from a prefab; it has
        // priority 10, like the playable HUD.
        AllowHiddenByDistance = false;
        AllowCreatePrefab = false;
        Priority = 10;
        SingletonByMonoBehaviour<BattleUIManager>.Instance.RegisterUI(this);
    }

}
