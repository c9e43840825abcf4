/*
 * Walks the player through the bonuses earned by levelling up in battle, one level at a time, as a
 * series of pop-ups on a single dialog. Update runs a step machine over eStep. For each level it
 * shows a repair-item dialog, a level-cap dialog and one dialog per reward, skipping any with
 * nothing to show. CheckLevelUpBonus then loads the next level's data from the battle result and
 * the master tables. Coroutines wait for the close animation to finish, swap in the matching part
 * object, fill its labels and icons and replay the open animation, while the OK button closes the
 * dialog and advances the step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

/// <summary>
/// Needs Awake to register with the battle UI manager, Initilaze to hook the button and record the
/// starting level, and all four Attach calls before Update leaves Init.
/// </summary>
public class UIViewByResultDialog : UIViewBase
{
	public UIViewByResultDialog()
	{
	}

	// Animator
	private Animator m_Anim = null;

	// パーツデータ
	GameObject m_PartsLevelUp = null;
	/// <summary>
	/// The four part objects here and on the neighbouring lines are set by the Attach methods. Each
	/// stays inactive except while ShowParts selects it, and Update will not leave Init while any
	/// of them is null.
	/// </summary>
	GameObject m_PartsMaxRelease = null;
	GameObject m_PartsDegree = null;
	GameObject m_PartsItem = null;

	// ラベル：リペアアイテム所持数
	private UILabel m_RepairItemNumLabel = null;

	// ラベル：レベルキャップ開放数
	private UILabel m_LevelCapNumLabel = null;

	// アイコン：称号
	private UISprite m_DegreeIcon = null;

	// アイコン：報酬アイテム
	private UISprite m_ItemIcon = null;

	// アイコン：報酬アイテム数
	private UILabel m_ItemNumLabel = null;

	// 報酬付きレベルアップボーナス情報
	public class LevelUpBonusInfo
	{
		/// <summary>
		/// These before and after pairs are filled from master level data in CheckLevelUpBonus. A
		/// dialog is shown only when the after value is strictly greater, so equal values, or both
		/// left at 0, skip it.
		/// </summary>
		public int m_OldLevelCap;                       // レベルキャップ開放数（レベルアップ前）
		public int m_NowLevelCap;                       // レベルキャップ開放数（レベルアップ後）
		public int m_OldRepairItemNum;                  // リペアアイテム所持数（レベルアップ前）
		public int m_NowRepairItemNum;                  // リペアアイテム所持数（レベルアップ後）
		/// <summary>
		/// Holds every bonus entry from the battle result whose level matches the level being
		/// checked. It may hold several, and each is shown in its own dialog.
		/// </summary>
		public List<LevelUpBonusData> m_GetRewardList;  // 報酬

		// 初期化
		public LevelUpBonusInfo()
		{
			m_GetRewardList = new List<LevelUpBonusData>();
		}

		// クリア
		public void Clear()
		{
			// Called at the start of each level check so values from the previous level never
			// carry into the next. After Clear both comparisons are false and the list is empty.
			m_OldLevelCap = 0;
			m_NowLevelCap = 0;
			m_OldRepairItemNum = 0;
			m_NowRepairItemNum = 0;
			m_GetRewardList.Clear();
		}

		// レベルキャップ開放数が増えているか
		public bool IsUpperLevelCap()
		{
			return (m_NowLevelCap > m_OldLevelCap);
		}

		// リペアアイテム所持数が増えているか
		public bool IsUpperRepairItemNum()
		{
			return (m_NowRepairItemNum > m_OldRepairItemNum);
		}
	}
	/// <summary>
	/// Reused for every level rather than recreated, so it holds only the level currently being
	/// shown.
	/// </summary>
	private LevelUpBonusInfo m_LevelUpBonus = new LevelUpBonusInfo();

	// 取得した報酬アイテムの数
	private int m_GetItemCount = 0;

	// チェック中のレベル
	private int m_CheckLevel = 0;

	//
	// ダイアログの手順
	//

    // 最初に表示するダイアログ
    public enum eStep
    {
        /// <summary>
        /// OnYesButton reaches the step after each Wait value by adding one, so reordering or
        /// inserting values changes the flow. RepairItemWait leads to LevelCap, LevelCapWait to
        /// Degree and GetItemWait to Check.
        /// </summary>
        Init,           // 初期化
        /// <summary>
        /// Idle step in which Update does nothing. It is left through SetStep, or through an OK
        /// press, which adds one and lands on RepairItem.
        /// </summary>
        None,           // 開始
        RepairItem,     // リペアアイテム
        RepairItemWait,	// リペアアイテム（リペアアイテムダイアログを閉じるのを待ってから次へ）
        LevelCap,       // レベルキャップ
        LevelCapWait,	// レベルキャップ（レベルキャップダイアログを閉じるのを待ってから次へ）
        /// <summary>
        /// Update sends both Degree and DegreeWait straight on to GetItem. Titles are shown as
        /// rewards inside ShowGetItemDialog instead.
        /// </summary>
        Degree,         // 称号
        DegreeWait,     // 称号（称号ダイアログを閉じるのを待ってから次へ）
        GetItem,        // アイテム
		GetItemWait,	// アイテム（アイテムダイアログを閉じるのを待ってから次へ）
        /// <summary>
        /// Runs CheckLevelUpBonus, which returns RepairItem to replay the chain for the next level,
        /// or End when finished.
        /// </summary>
        Check,          // チェック
        End,            // 終了
    };
	private eStep m_Step = eStep.Init;      // ダイアログ手順

	// ダイアログの手順を設定
	public void SetStep(eStep step)
	{
		// Lets outside code move the step machine, for example from None to RepairItem to begin.
		// Nothing checks the value passed, so a Wait step can be set directly.
		m_Step = step;
	}

	void Awake()
	{
		// Without a battle UI manager the view is neither registered nor hidden, and UIObject
		// stays unset.
		if( !SingletonByMonoBehaviour<BattleUIManager>.HasInstance() ) {
			return;
		}

		this.UIObject = this.gameObject;
		SingletonByMonoBehaviour<BattleUIManager>.Instance.RegisterUI(this);

		// 内容をすべて非表示にする
		GetComponent<UIPanel>().alpha = 0;

		// Kinematic, so physics does not move the dialog object.
		Rigidbody r = GetComponent<Rigidbody>();
		if( null != r ) {
			r.isKinematic = true;
		}

		// Cutoffから回転した時に解除されてしまうため
		transform.localScale = Vector3.zero;
	}

	public override void Initilaze()
	{
		// m_Anim may be null. ShowDialog and CloseDialog then do nothing, and IsDialogOut always
		// reports false.
		m_Anim = GetComponent<Animator>();

		//OK
		{
			Transform TargetTransform = this.transform.Find("popup_window/popup_btn_01");
			if (null != TargetTransform)
			{
				TargetTransform.gameObject.SetActive(true);

				// Adds a trigger component so that clicking the OK button calls OnYesButton, which
				// is the only button handler in this class.
				UIEventTrigger EvTrg = TargetTransform.gameObject.AddComponent<UIEventTrigger>();
				EventDelegate.Add(EvTrg.onClick, OnYesButton);
			}
		}

		// プレイヤーレベル
		{
			Transform t = this.transform.Find("popup_window/Label_title");
			if (null != t)
			{
				UILabel l = t.GetComponent<UILabel>();
				if (null != l)
				{
					l.text = "プレイヤーレベルアップ";
				}
			}
		}

		//
		// 結果処理に登録
		//
		{
			// Registers this dialog with the result controller singleton. This line assumes an
			// instance exists.
			ResultController resultcontroller = SingletonByMonoBehaviour<ResultController>.Instance;
			resultcontroller.SetResultDialog(this);
		}

		// 初期値
		m_CheckLevel = ParameterUserProfile.OwnerProfile.level;
	}

	/// <summary>
	/// ３Dオブジェクトとしてアタッチ（レベル）
	/// </summary>
	public void AttachLevelUp(VALVORIASendMessageTelegram args)
	{
		// Each Attach method takes the part from the telegram's gameObject, caches the widget it
		// fills later by finding a child by name, and hides the part. A missing child leaves that
		// widget null, and its text or icon is then never set.
		m_PartsLevelUp = (GameObject)args.gameObject;
		if (null != m_PartsLevelUp)
		{
			Transform t = m_PartsLevelUp.transform.Find("Label_number");
			if (null != t)
			{
				m_RepairItemNumLabel = t.GetComponent<UILabel>();
			}
			m_PartsLevelUp.SetActive(false);
		}
	}

	/// <summary>
	/// ３Dオブジェクトとしてアタッチ（キャップ開放）
	/// </summary>
	public void AttachMaxRelease(VALVORIASendMessageTelegram args)
	{
		m_PartsMaxRelease = (GameObject)args.gameObject;
		if (null != m_PartsMaxRelease)
		{
			Transform t = m_PartsMaxRelease.transform.Find("Label_number");
			if (null != t)
			{
				m_LevelCapNumLabel = t.GetComponent<UILabel>();
			}
			m_PartsMaxRelease.SetActive(false);
		}
	}

	/// <summary>
	/// ３Dオブジェクトとしてアタッチ（称号）
	/// </summary>
	public void AttachDegree(VALVORIASendMessageTelegram args)
	{
		m_PartsDegree = (GameObject)args.gameObject;
		if (null != m_PartsDegree)
		{
			Transform t = m_PartsDegree.transform.Find("icon_degree");
			if (null != t)
			{
				m_DegreeIcon = t.GetComponent<UISprite>();
			}
			m_PartsDegree.SetActive(false);
		}
	}

	/// <summary>
	/// ３Dオブジェクトとしてアタッチ（アイテム）
	/// </summary>
	public void AttachItem(VALVORIASendMessageTelegram args)
	{
		m_PartsItem = (GameObject)args.gameObject;
		if (null != m_PartsItem)
		{
			// The item part's icon is looked up under the same child name used for the title
			// part's icon.
			Transform t = m_PartsItem.transform.Find("icon_degree");
			if (null != t)
			{
				m_ItemIcon = t.GetComponent<UISprite>();
			}

			t = m_PartsItem.transform.Find("Label_number");
			if (null != t)
			{
				m_ItemNumLabel = t.GetComponent<UILabel>();
			}

			m_PartsItem.SetActive(false);
		}
	}

    /// <summary>
    /// ダイアログを表示
    /// </summary>
    private void ShowDialog()
    {
        if(null == m_Anim) {
            return;
        }

        m_Anim.ResetTrigger("IN");
		// The scale change below restores the scale that Awake set to zero, so the first
		// ShowDialog call is what makes the window visible at its normal size.
		m_Anim.SetTrigger("IN");

		// Cutoffから回転した時に解除されてしまうため
		transform.localScale = Vector3.one;
	}

    /// <summary>
    /// ダイアログを閉じる
    /// </summary>
    private void CloseDialog()
    {
        if(null == m_Anim) {
            return;
        }

		// Starts the close animation. The coroutines detect its end through IsDialogOut before
		// preparing the next dialog.
		m_Anim.ResetTrigger("OUT");
		m_Anim.SetTrigger("OUT");
    }

    /// <summary>
    /// ダイアログが閉じたかどうか
    /// </summary>
    /// <returns></returns>
    private bool IsDialogOut()
    {
        if(null == m_Anim) {
            return false;
        }

        // Checks only animator layer 0. The dialog counts as closed once that layer's current
        // state is Window@disable.
        if(m_Anim.GetCurrentAnimatorStateInfo(0).IsName("Window@disable") == true) {
            return true;
        }

        return false;
    }

	/// <summary>
	/// 指定されたパーツを表示
	/// </summary>
	private void ShowParts(eStep step)
	{
		// Does nothing until all four parts are attached. After that, only the part matching step
		// is active, and a step with no part, such as Check, hides all four.
		if(null != m_PartsLevelUp && null != m_PartsMaxRelease && null != m_PartsDegree && null != m_PartsItem) {
			m_PartsLevelUp.SetActive(step == eStep.RepairItem);
			m_PartsMaxRelease.SetActive(step == eStep.LevelCap);
			m_PartsDegree.SetActive(step == eStep.Degree);
			m_PartsItem.SetActive(step == eStep.GetItem);
		}

	}

	/// <summary>
	/// ダイアログを閉じて、次へボタンが押された時（ボタンは１つになったので、指定以外は全部ここにくる）
	/// </summary>
	public void OnYesButton()
	{
		// The dialog closes first in every case, and the next dialog's coroutine waits for that
		// close to finish.
		CloseDialog();

        // view of 次へ
        if (m_Step == eStep.GetItemWait && m_GetItemCount < m_LevelUpBonus.m_GetRewardList.Count) {
			// 報酬アイテムは複数ある場合がある
			// 報酬アイテムダイアログを続けて表示
			StartCoroutine(ShowGetItemDialog());
		} else {
			// Example with three rewards: ShowGetItemDialog leaves the count at 1. The first two
			// presses see 1 and 2, both below 3, and show rewards two and three. The third press
			// sees 3 and moves to Check.
			m_Step = m_Step + 1;
		}
	}

    /// <summary>
    /// リペアアイテムダイアログを表示
    /// </summary>
    private IEnumerator ShowRepairItemDialog()
    {
        // Polls once per frame until the previous close animation has finished. With no Animator
        // this loop never ends and the dialog is never shown.
        while (true)
        {
            if (this.IsDialogOut() == true)
            {
                break;
            }

            yield return null;
        }

        this.ShowParts(eStep.RepairItem);

        // リペアアイテムの所持数
        if (null != m_RepairItemNumLabel)
        {
            // The label reads the old value, then the new value, both copied from the level master
            // rows by CheckLevelUpBonus.
            m_RepairItemNumLabel.text = "{0} → {1}".Replacement(m_LevelUpBonus.m_OldRepairItemNum.ToString(), m_LevelUpBonus.m_NowRepairItemNum.ToString());
        }

        // わずかに時間を置かないとダイアログがキレイに表示されない
        yield return new WaitForSeconds(0.2f);
        this.ShowDialog();
    }

    /// <summary>
    /// レベルキャップダイアログを表示
    /// </summary>
    private IEnumerator ShowLevelCapDialog()
    {
        while (true)
        {
            if (this.IsDialogOut() == true)
            {
                break;
            }

            yield return null;
        }

        // Same sequence as the repair-item dialog: wait for the close, switch to the cap part,
        // fill the label, pause briefly, then open.
        this.ShowParts(eStep.LevelCap);

        // レベル開放数
        if (null != m_LevelCapNumLabel)
        {
            m_LevelCapNumLabel.text = "{0} → {1}".Replacement(m_LevelUpBonus.m_OldLevelCap.ToString(), m_LevelUpBonus.m_NowLevelCap.ToString());
        }

        // わずかに時間を置かないとダイアログがキレイに表示されない
        yield return new WaitForSeconds(0.2f);
        this.ShowDialog();
    }

    /// <summary>
    /// 獲得アイテムダイアログを表示
    /// </summary>
    private IEnumerator ShowGetItemDialog()
    {
        while (true)
        {
            if (this.IsDialogOut() == true)
            {
                break;
            }

            yield return null;
        }

        // 報酬の種類へ

        if (m_GetItemCount < m_LevelUpBonus.m_GetRewardList.Count)
        {
            // m_GetItemCount is the index of the reward to show next. It is advanced below even
            // when the entry is null, so OnYesButton's count comparison still moves on.
            LevelUpBonusData data = m_LevelUpBonus.m_GetRewardList[m_GetItemCount];
            if (data != null)
            {
                // The numeric category from the bonus data is cast to the prize enum and selects
                // both the part and the icon source.
                PrizeData.prize_type category = (PrizeData.prize_type)data.category;

                // 称号は専用の表示物がある
                if (category == PrizeData.prize_type.CATEGORY_TITLE)
                {
                    // Titles use the degree part and get no count label. Every other category uses
                    // the item part with a count label.
                    this.ShowParts(eStep.Degree);
                }
                else
                {
                    this.ShowParts(eStep.GetItem);

                    if (null != this.m_ItemNumLabel)
                    {
                        this.m_ItemNumLabel.text = "× {0}".Replacement(data.count.ToString());
                    }
                }

                // パーツ毎にアイコン指定
                if (null != this.m_ItemIcon)
                {
                    // All icon work, including the title case that writes m_DegreeIcon, runs only
                    // when the item part's icon was found.
                    switch (category)
                    {
                        case PrizeData.prize_type.CATEGORY_INVENTORY:
                        case PrizeData.prize_type.CATEGORY_HUGE_ZOID:
                            {
                                // Monster rewards look up master data by index, and getMstItem
                                // returns an empty MstMonster when nothing matches.
                                MstMonster mst = getMstItem<MstMonster>(category, data.itemId.ToString());
                                this.m_ItemIcon.atlas = SystemBase<IconResManager>.Instance.GetIconAtlas(UtilityGame.GetChrIconAtlas(int.Parse(mst.index)));
                                this.m_ItemIcon.spriteName = mst.icon_name;
                            }
                            break;

                        case PrizeData.prize_type.CATEGORY_SUBPILOT:
                            {
                                MstSubPilot mst = getMstItem<MstSubPilot>(category, data.itemId.ToString());
                                UtilityUI.SetMstPilotIcon(m_ItemIcon, mst);
                            }
                            break;

                        case PrizeData.prize_type.CATEGORY_EQUIPMENT:
                            {
                                WeaponStatus mst = getMstItem<WeaponStatus>(category, data.itemId.ToString());
                                UtilityUI.SetPartsIcon(this.m_ItemIcon, mst);
                            }
                            break;

                        case PrizeData.prize_type.CATEGORY_TITLE:
                            {
                                MstTitle mst = getMstItem<MstTitle>(category, data.itemId.ToString());
                                this.m_DegreeIcon.atlas = SystemBase<IconResManager>.Instance.GetIconAtlas(mst.atlas, LoaderSetting.instance.setting_AssetBundleFilename.icon_asset);
                                this.m_DegreeIcon.spriteName = mst.img;
                            }
                            break;

						case PrizeData.prize_type.CATEGORY_SKIN:
							{
								MstSkin mst = getMstItem<MstSkin>( category, data.itemId.ToString() );
                                this.m_ItemIcon.atlas = SystemBase<IconResManager>.Instance.GetIconAtlas(UtilityGame.GetChrIconAtlas());
                                this.m_ItemIcon.spriteName = mst.model_id;
							}
						break;

						case PrizeData.prize_type.CATEGORY_STAMP:
						{
							MstStamp mst = getMstItem<MstStamp>( category, data.itemId.ToString() );
                            this.m_ItemIcon.atlas = SystemBase<IconResManager>.Instance.GetIconAtlas(UtilityGame.GetItemIconAtlas());
                            this.m_ItemIcon.spriteName = mst.img;
						}
						break;

						case PrizeData.prize_type.CATEGORY_PAIDPOINT:
						case PrizeData.prize_type.CATEGORY_FREEPOINT:
						{
							// Point and money rewards ignore itemId and use a fixed MstItem master
							// ID for each category.
							MstItem mst = getMstItem<MstItem>( category, "900");
                            this.m_ItemIcon.atlas = SystemBase<IconResManager>.Instance.GetIconAtlas(UtilityGame.GetItemIconAtlas());
                            this.m_ItemIcon.spriteName = mst.img;
						}
						break;

						case PrizeData.prize_type.CATEGORY_MONEY:
						{
							MstItem mst = getMstItem<MstItem>( category, "901");
                            this.m_ItemIcon.atlas = SystemBase<IconResManager>.Instance.GetIconAtlas(UtilityGame.GetItemIconAtlas());
                            this.m_ItemIcon.spriteName = mst.img;
						}
						break;

						case PrizeData.prize_type.CATEGORY_FRIENDPOINT:
						{
							MstItem mst = getMstItem<MstItem>( category, "902");
                            this.m_ItemIcon.atlas = SystemBase<IconResManager>.Instance.GetIconAtlas(UtilityGame.GetItemIconAtlas());
                            this.m_ItemIcon.spriteName = mst.img;
						}
						break;

						case PrizeData.prize_type.CATEGORY_SPIRIT:
						{
							MstItem mst = getMstItem<MstItem>( category, "903");
                            this.m_ItemIcon.atlas = SystemBase<IconResManager>.Instance.GetIconAtlas(UtilityGame.GetItemIconAtlas());
                            this.m_ItemIcon.spriteName = mst.img;
						}
						break;
                        case PrizeData.prize_type.CATEGORY_EVOLUTION_MATERIAL:
                        {
                            MstEvolutionMaterial mst = getMstItem<MstEvolutionMaterial>(category, data.itemId.ToString());
                            this.m_ItemIcon.atlas = SystemBase<IconResManager>.Instance.GetIconAtlas(UtilityGame.GetItemIconAtlas());
                            this.m_ItemIcon.spriteName = mst.img;
                        }
                        break;
                            
						default:
						{
							// Categories not listed here, including plain items, read the MstItem
							// table by itemId.
							MstItem mst = getMstItem<MstItem>(category, data.itemId.ToString());
                            this.m_ItemIcon.atlas = SystemBase<IconResManager>.Instance.GetIconAtlas(UtilityGame.GetItemIconAtlas());
                            this.m_ItemIcon.spriteName = mst.img;
						}
						break;
					}
				}
			}
		}

        // Marks this reward as shown, so the next OK press either shows the following reward or
        // ends the item steps.
        this.m_GetItemCount++;

        // わずかに時間を置かないとダイアログがキレイに表示されない
        yield return new WaitForSeconds(0.2f);
		this.ShowDialog();
    }

	//
	// ダイアログを段階的に表示する
	//
	private void Update()
	{
		switch (m_Step)
		{
			// Nothing is shown until every part has arrived through the Attach methods. Then the
			// animator controller is sent to OUT, and the machine moves to None.
			case eStep.Init:
			{
				// リペアアイテムダイアログを表示するまで、何かを表示させてはいけない
				if(null != m_PartsLevelUp && null != m_PartsMaxRelease && null != m_PartsDegree && null != m_PartsItem) {
					BRINENEX_Animator_Controll Anim = GetComponent<BRINENEX_Animator_Controll>();
					if (null != Anim)
					{
						Anim.setBool(BRINENEX_Animator_Controll.types.OUT);
					}
					// Undoes the alpha of 0 set in Awake. The scale stays at zero until
					// ShowDialog.
					this.GetComponent<UIPanel>().alpha = 1;
					m_Step = eStep.None;
				}
			}
			break;

			case eStep.None:
				// 放置
				break;

			case eStep.RepairItem:
            {
                // When nothing increased, the step moves on without a dialog. A level with no
                // bonuses runs RepairItem, LevelCap, GetItem and Check on successive frames
                // without showing anything.
                if (m_LevelUpBonus.IsUpperRepairItemNum() == true)
                {
					this.StartCoroutine(ShowRepairItemDialog());
					// Update does nothing in a Wait step, so only OnYesButton or SetStep leaves
					// it.
					m_Step = eStep.RepairItemWait;
				}
				else
				{
					m_Step = eStep.LevelCap;
				}
			}
			break;

			case eStep.LevelCap:
            {
                if (m_LevelUpBonus.IsUpperLevelCap() == true)
                {
					this.StartCoroutine(ShowLevelCapDialog());
					m_Step = eStep.LevelCapWait;
				}
				else
				{
					m_Step = eStep.GetItem;
				}
			}
			break;

			case eStep.Degree:
            case eStep.DegreeWait:
            {
                this.m_Step = eStep.GetItem;
            }
            break;

			case eStep.GetItem:
            {
                // 報酬がある場合のみ、報酬アイテムダイアログを表示
                if (m_LevelUpBonus.m_GetRewardList.Count > 0)
                {
                    // Only the first reward starts here. The rest are chained from OnYesButton
                    // while rewards remain.
                    this.StartCoroutine(ShowGetItemDialog());
                    m_Step = eStep.GetItemWait;
                }
                else
                {
                    m_Step = eStep.Check;
                }
            }
            break;

			case eStep.Check:
			{
				m_Step = CheckLevelUpBonus();
			}
			break;

			case eStep.End:
            {
                ResultController resultcontroller = SingletonByMonoBehaviour<ResultController>.Instance;
                // Because the step stays End, this call repeats on every frame in which Update
                // runs.
                resultcontroller.NextStep();
            }
            break;

			default:
				break;
		}
	}

	/// <summary>
	/// ID指定でマスタデータの情報を取得
	/// </summary>
	private T getMstItem<T>( PrizeData.prize_type _type, string _id ) where T : class
	{
		// Chooses the master table by category. T must match that table's type, or the as cast
		// yields null. Any category not named below falls back to MstItem.
		switch (_type)
		{
			case PrizeData.prize_type.CATEGORY_INVENTORY:
			case PrizeData.prize_type.CATEGORY_HUGE_ZOID:
				// Searches for monsters whose index equals the given ID and takes the first match,
				// or an empty MstMonster when none match.
				IEnumerable<MstMonster> temp = MonsterManager.FindMaster(f => f.index == _id, null);
				return (temp == null || temp.Count() <= 0 ? new MstMonster() : temp.First()) as T;
            case PrizeData.prize_type.CATEGORY_EVOLUTION_MATERIAL:
                return ILoadJsonUserDefault<MstEvolutionMaterial>.GetInstance().Get(_id) as T;
            case PrizeData.prize_type.CATEGORY_EQUIPMENT:
                return ILoadJsonUserDefault<WeaponStatus>.GetInstance().Get(_id) as T;
            case PrizeData.prize_type.CATEGORY_SUBPILOT:
				return ILoadJsonUserDefault<MstSubPilot>.GetInstance().Get(_id) as T;
			case PrizeData.prize_type.CATEGORY_TITLE:
				return ILoadJsonUserDefault<MstTitle>.GetInstance().Get(_id) as T;
			case PrizeData.prize_type.CATEGORY_SKIN:
				return ILoadJsonUserDefault<MstSkin>.GetInstance().Get(_id) as T;
			case PrizeData.prize_type.CATEGORY_STAMP:
				return ILoadJsonUserDefault<MstStamp>.GetInstance().Get(_id) as T;
			case PrizeData.prize_type.CATEGORY_ITEM:
			case PrizeData.prize_type.CATEGORY_PAIDPOINT:
			case PrizeData.prize_type.CATEGORY_FREEPOINT:
			case PrizeData.prize_type.CATEGORY_MONEY:
			case PrizeData.prize_type.CATEGORY_FRIENDPOINT:
			case PrizeData.prize_type.CATEGORY_SPIRIT:
			default:
                return ILoadJsonUserDefault<MstItem>.GetInstance().Get(_id) as T;
		}
	}

	/// <summary>
	/// レベルアップボーナスデータを選択して、新しく必要なデータを生成する
	/// </summary>
	private eStep CheckLevelUpBonus()
	{
		// Called once per Check step. Each call consumes one level by incrementing m_CheckLevel
		// before reading its data.
		BattleResultData result = SingletonByMonoBehaviour<ResultController>.Instance.BattleResult;
		if (result == null)
		{
			return eStep.End;
		}

		// A result without a level-up ends the sequence at once, even on the first check.
		if (!result.isLevelUp)
		{
			// レベルアップしていない
			return eStep.End;
		}

		// Example: starting at 5 with result.level 7, the first two calls check levels 6 and 7,
		// and the third call reaches 8 and returns End.
		m_CheckLevel++;
		if (m_CheckLevel > result.level)
		{
			// 今回レベルアップしたレベルをチェック完了
			return eStep.End;
		}

		// 報酬付きレベルアップボーナス情報を初期化
		m_LevelUpBonus.Clear();

		// 獲得したアイテムをチェック済み
		m_GetItemCount = 0;

		// Lv2以上は報酬があるかもしれないので取得（マスタデータ）
		if (m_CheckLevel > 1)
		{
			// Old values come from the previous level's master row, so both rows must exist or the
			// whole sequence ends.
			MstPlayerLevel oldLevelData = MstPlayerLevelGetter.GetPlayerLevel(m_CheckLevel - 1);
			if (oldLevelData == null)
			{
				return eStep.End;
			}

			MstPlayerLevel nowLevelData = MstPlayerLevelGetter.GetPlayerLevel(m_CheckLevel);
			if (nowLevelData == null)
			{
				return eStep.End;
			}



			// リペアアイテム所持数
			for (int i = 0; i < result.repairItem.Count; ++i)
			{
				// Only the first flagged entry for this level counts, and the loop stops there.
				UpperRepairItemNumData repairItem = result.repairItem[i];
				if (repairItem.isRepairItemNum == true && m_CheckLevel == repairItem.getLevel)
				{
					m_LevelUpBonus.m_OldRepairItemNum = oldLevelData.maxRepairItem;
					m_LevelUpBonus.m_NowRepairItemNum = nowLevelData.maxRepairItem;
					break;
				}
			}

			// レベルキャップ開放数
			for (int i = 0; i < result.levelCap.Count; ++i)
			{
				UpperLevelCapData levelCap = result.levelCap[i];
				if (levelCap.isLevelCap == true && m_CheckLevel == levelCap.getLevel)
				{
					m_LevelUpBonus.m_OldLevelCap = oldLevelData.maxLevelCap;
					m_LevelUpBonus.m_NowLevelCap = nowLevelData.maxLevelCap;
					break;
				}
			}

			// 報酬はレベルボーナスに登録されているデータを参照
			for (int i = 0; i < result.levelUpBonus.Count; ++i)
			{
				// Unlike the two loops above, this one keeps every matching entry, and each gets
				// its own dialog.
				LevelUpBonusData levelUpBonus = result.levelUpBonus[i];
				if (m_CheckLevel == levelUpBonus.getLevel)
				{
					m_LevelUpBonus.m_GetRewardList.Add(levelUpBonus);
				}
			}
		}

		// Also returned for level 1, or when no entry matches. The bonus info is then empty, and
		// every dialog step is skipped before the next Check.
		return eStep.RepairItem;
	}
};
