/*
 * Runs a shop screen that lists skins in a grid, shows the selected one and routes it to purchase
 * or trade confirmation. Show starts a step machine that Update advances. It starts a list loader
 * for ShopId, waits for the loader's callback and for Attach to supply the grid, hands over the
 * list, then waits for a selection. After that it wires labels, buttons and the back action and
 * turns the loading indicator off. Buying checks lock, balance and ownership in that order, with
 * one dialog per outcome, and a confirmed purchase or trade both end in the grid's ExecBuyItem.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopTelmerioSkinLayout : MonoBehaviour
{

    /// <summary>
    /// Update advances these steps. GetItemListWait and TelmerioSkinSelect have no case; the first is
    /// left only by GetShopItemListDeleate.
    /// </summary>
    public enum ShopTelmerioSelectStep
    {
        /// <summary>
        /// Set by OnDisable. Update has no case for it, so the machine idles until Show.
        /// </summary>
        None,
        GetItemList,
        GetItemListWait,
        WaitLoading,
        InitializeTelmerioSkin,
        TelmerioSkinSelect,
    }

    [SerializeField]
    private ShopTelmerioSelectStep _Step;
    private int _ShopId;
    /// <summary>
    /// Passed as the loader's categoryId in the GetItemList step, so set it before calling Show.
    /// </summary>
    public int ShopId { get { return _ShopId; } set { _ShopId = value; } }

    /// <summary>
    /// Null until Attach runs. IsLoading and the WaitLoading step depend on that, and nothing here
    /// clears it again.
    /// </summary>
    private ShopListUIGridSkin _UIGridSkin;
    /// <summary>
    /// Filled by the loader callback and read once in WaitLoading.
    /// </summary>
    private ShopItemList _ItemList;

    /// <summary>
    /// Tells only whether the grid has arrived through Attach, not whether the shop list has
    /// loaded.
    /// </summary>
    public bool IsLoading { get { return _UIGridSkin == null; } }
    private void Attach(VALVORIASendMessageTelegram arg)
    {
        // A telegram without an object is ignored, which leaves the machine waiting in
        // WaitLoading.
        if (arg == null || arg.gameObject == null)
        {
            return;
        }

        _UIGridSkin = arg.gameObject.GetComponentSafe<ShopListUIGridSkin>();
        // The grid is given the same object it was found on as its layout prefab.
        _UIGridSkin.SetLayoutPrefab(arg.gameObject);
    }

    /// <summary>
    /// ショップアイテムリストを取得完了
    /// </summary>
    /// <param name="value"></param>
    private void GetShopItemListDeleate(ShopItemList value)
    {
        // This step change is the only way out of GetItemListWait; without the callback, Update
        // stays there.
        _ItemList = value;
        _Step = ShopTelmerioSelectStep.WaitLoading;
    }

    private UILabel _ZoidPrice;
    private UISprite _TelmerioPriceIcon;
    private UILabel _ZoidName;

    private void InitializeTelmerio()
    {
        // The price label is used without a null check, so this path must exist.
        _ZoidPrice = gameObject.FindGameObject("ShopSkinList/currency_base/Label").GetComponent<UILabel>();

        GameObject costObj = gameObject.FindGameObject("ShopSkinList/currency_base/currency");
        if (costObj != null)
        {
            _TelmerioPriceIcon = costObj.GetComponent<UISprite>();
        }

        _ZoidName = gameObject.FindComponent<UILabel>("ShopSkinList/zoid_base/label_zoid");

        // Runs after the labels are found, so price, icon, name and model show the grid's current
        // selection.
        ChangeShopItemData();

        GameObject zoidcolor = gameObject.FindGameObject("ShopSkinList/btn_zoid_color");
        // Handlers are named by string, so renaming SelectedTelmerio or ZoidSkinBuyOnButtonClick must
        // be matched here.
        LPDNGUI.SetEventTrigger(zoidcolor, this, "SelectedTelmerio", "onClick");

        GameObject buy = gameObject.FindGameObject("ShopSkinList/btn_buy");
        LPDNGUI.SetEventTrigger(buy, this, "ZoidSkinBuyOnButtonClick", "onClick");

        //戻るボタンの処理
        APEvent_Lobby_ChildBase.SetBackButtonAction(() =>
        {
            if (ParameterUserProfile.IsHeaderOnly())
            {
                ParameterUserProfile.instance.ChangeParametor("IN");
            }
            if (LobbyFooterController.IsFooterBackAndHomeOnly())
            {
                LobbyFooterController.Instance.ChangeParametor("IN");
            }
            APEvent_Lobby_ChildBase.NextRootState(typeof(LLState_Lobby_Shop));
        }, true);
    }

    private void SelectedTelmerio()
    {
        // Taps that come while the grid is repositioning are dropped before any sound plays.
        if( _UIGridSkin != null )
        {
            if ( _UIGridSkin.RepositionLock  == true )
            {
                return; // ドラッグ動作中なのでリターンし、選択をさせない。
            }
        }
        // 選択決定SE
        AudioManager2.Instance.ReqSE("SYS_ENTER");

        // Opens the Lobby_ShopTelmerio entity's shop after the enter sound.
        LocationEntityBase<Lobby_ShopTelmerio>.getInstance().ShowTelmerioShop();
    }

    private void execBuyItem()
    {
        // Called from the confirmation dialogs' close callbacks. It buys whatever the grid has
        // selected at that moment.
        _UIGridSkin.ExecBuyItem(_UIGridSkin.SelectedShopItem);
    }

    private void Update()
    {
        switch (_Step)
        {
            case ShopTelmerioSelectStep.GetItemList:
                {
                    //ショップデータ取得
                    if (ILoadJsonUserNlib<JsonData_ShopItemData, ShopItemList>.GetInstance() != null)
                    {
                        ILoadJsonUserNlib<JsonData_ShopItemData, ShopItemList>.GetInstance().RemoveSelfImmediate();
                    }

                    LoadJsons_GetShopItemList load = this.gameObject.AddComponent<LoadJsons_GetShopItemList>();
                    load.categoryId = ShopId;
                    // The loader reports back through GetShopItemListDeleate. Parking the step in
                    // GetItemListWait makes this case run once per Show.
                    load.onFinish = GetShopItemListDeleate;
                    _Step = ShopTelmerioSelectStep.GetItemListWait;
                }
                break;
            case ShopTelmerioSelectStep.WaitLoading:
                {
                    // The list was already set by the callback before this step could be reached,
                    // so only the grid is tested.
                    if (IsLoading)
                    {
                        break;
                    }
                    _UIGridSkin.ShopList = _ItemList.itemList;
                    // The next step polls SelectedShopItem, so the grid's rebuild must end with a
                    // selection or loading never finishes.
                    _UIGridSkin.ResetSkinList();
                    _Step = ShopTelmerioSelectStep.InitializeTelmerioSkin;
                }
                break;
            case ShopTelmerioSelectStep.InitializeTelmerioSkin:
                {
                    // Waits until the grid has picked an item, which InitializeTelmerio needs.
                    if (_UIGridSkin.SelectedShopItem == null)
                    {
                        break;
                    }
                    InitializeTelmerio();
                    // Pairs with the isLoading(true) call in Show under the same key.
                    LoadBase.isLoading(false, "ShopTelmerioSkinLayout");
                    _Step = ShopTelmerioSelectStep.TelmerioSkinSelect;
                }
                break;
        }
    }

    private void OnDisable()
    {
        // Leaves _UIGridSkin and _ItemList as they are; a later Show reloads the list.
        _Step = ShopTelmerioSelectStep.None;
    }

    public void Show()
    {
        _Step = ShopTelmerioSelectStep.GetItemList;
        // The indicator stays on until the InitializeTelmerioSkin step completes.
        LoadBase.isLoading(true, "ShopTelmerioSkinLayout");
    }

    // ショップ画面の表示
    public void ChangeShopItemData()
    {
        // SelectedShopItem is read without a null check, so a selection must exist. The step
        // machine ensures this for the first call.
        if (_ZoidPrice != null)
        {
            _ZoidPrice.text = _UIGridSkin.SelectedShopItem.price.ToString();
        }

        // costType 2 shows the "header_icon_currency" sprite and any other value shows
        // "header_icon_charges". The same value 2 sends the buy button to TradeItem.
        switch (_UIGridSkin.SelectedShopItem.costType)
        {
            case 2:
                _TelmerioPriceIcon.spriteName = "header_icon_currency";
                break;
            default:
                _TelmerioPriceIcon.spriteName = "header_icon_charges";
                break;
        }

        if (_ZoidName != null)
        {
            _ZoidName.text = _UIGridSkin.SelectedShopItem.name;
        }
        // Shows the lobby model for the selected item's id, passed as a string.
        LobbyCharacterManager.Instance.ShowSkinModel(_UIGridSkin.SelectedShopItem.itemId.ToString());
    }

    // いざ購入!
    public void ZoidSkinBuyOnButtonClick()
    {
        if (_UIGridSkin.SelectedShopItem == null)
        {
            // With no selection, only an error is logged and no sound plays.
            Debug.LogError("Not Selected is Telmerio");
            return;
        }
        //選択決定の時のみ鳴らす。
        AudioManager2.Instance.ReqSE("SYS_WINDOW_OPEN", "SE_Default");
        // UsePointName is a comma-separated list indexed by costType. Example: costType 2 picks
        // the third entry, trimmed, so the list needs more entries than the largest costType.
        string[] usePointNames = Messages.get(LocationEntityBase<Lobby_Shop>.getInstance().transform, "APEvent_Lobby_Shop.UsePointName").Split(',');
        string point_name = usePointNames[_UIGridSkin.SelectedShopItem.costType].Trim();

        //紋章の場合
        if (_UIGridSkin.SelectedShopItem.costType.Equals(2))
        {
            // costType 2 is paid with rarePoint through TradeItem. Every other costType is checked
            // against totalPaidPoint in BuyItem.
            TradeItem(point_name, _UIGridSkin.SelectedShopItem);
        }
        else
        {
            BuyItem(point_name, _UIGridSkin.SelectedShopItem);
        }
    }

    /// <summary>
    /// ショップでアイテム購入処理
    /// </summary>
    public void BuyItem(string point_name, ShopItemData shopItemData)
    {
        // Checks run in a fixed order, and only the first failing one shows a dialog: lock, then
        // balance, then ownership, then confirmation. A locked item with neither a mission id nor
        // a limit type shows nothing.
        if (shopItemData.isLocked)
        {
            if (shopItemData.unlockMissionDetailId != 0)
            {
                // If the mission id is not in the table, the message is formatted with an empty
                // mission text.
                var unlockMissionDetail = string.Empty;

                if (ILoadJsonUserDefault<MissionDetail>.GetInstance().GetAll().ContainsKey(shopItemData.unlockMissionDetailId.ToString()))
                {
                    var missionDetail = ILoadJsonUserDefault<MissionDetail>.GetInstance().Get(shopItemData.unlockMissionDetailId.ToString());

                    unlockMissionDetail = missionDetail.content;
                }

                var buttolText = Messages.get(LocationEntityBase<Lobby_Shop>.getInstance().transform, "LoadJsons_BuyShopItem.Eror_BuyIsLockedMission", unlockMissionDetail);
                if (!string.IsNullOrEmpty(buttolText))
                {
                    // Each message is split on commas. The whole array goes to the dialog, and
                    // entry 2 (plus entry 3 for two-button dialogs) labels the buttons, so the
                    // text needs at least three or four parts.
                    string[] dialogText_0 = buttolText.Split(',');

                    Dictionary<DialogController.selector, DialogController.Customize> dialogbuttolproperty = new Dictionary<DialogController.selector, DialogController.Customize>()
                    {
                        {DialogController.selector.CUSTOMBUTTON_2, new DialogController.Customize { text = dialogText_0[2], action = (() => {
                                    DialogController.setActive(false);
                                })
                        }}
                    };
                    DialogController.setActive(dialogText_0, dialogbuttolproperty, DialogRequestManager.Request.RequestType.message);
                }
            }
            else if (shopItemData.limitType != 0)
            {
                var buttolText = Messages.get(LocationEntityBase<Lobby_Shop>.getInstance().transform, "LoadJsons_BuyShopItem.Eror_BuyIsLockedLimit");
                if (!string.IsNullOrEmpty(buttolText))
                {
                    string[] dialogText_0 = buttolText.Split(',');

                    Dictionary<DialogController.selector, DialogController.Customize> dialogbuttolproperty = new Dictionary<DialogController.selector, DialogController.Customize>()
                    {
                        {DialogController.selector.CUSTOMBUTTON_2, new DialogController.Customize { text = dialogText_0[2], action = (() => {
                                    DialogController.setActive(false);
                                })
                        }}
                    };
                    DialogController.setActive(dialogText_0, dialogbuttolproperty, DialogRequestManager.Request.RequestType.message);
                }
            }
        }
        //ポイントが足りない場合
        else if (ParameterUserProfile.OwnerProfile.totalPaidPoint < shopItemData.price)
        {
            // When totalPaidPoint is below the price, button 0 closes the dialog and, once it has
            // closed, changes to the purchase state. Button 1 only closes it.
            var buttolText = Messages.get(LocationEntityBase<Lobby_Shop>.getInstance().transform, "APEvent_Lobby_Shop.Eror_BuyStoneOnNotEnough", point_name);
            if (!string.IsNullOrEmpty(buttolText))
            {
                string[] dialogText_0 = buttolText.Split(',');

                Dictionary<DialogController.selector, DialogController.Customize> dialogbuttolproperty = new Dictionary<DialogController.selector, DialogController.Customize>()
                {
                    {DialogController.selector.CUSTOMBUTTON_0, new DialogController.Customize { text = dialogText_0[2], action = (() => {
                                DialogController.setActive(false, () => {
                                        APEvent_Lobby_ChildBase.changeState(typeof(LLState_Purchase), true);
                                    });
                                })}},
                    {DialogController.selector.CUSTOMBUTTON_1, new DialogController.Customize { text = dialogText_0[3], action = (() => {
                                    DialogController.setActive(false);
                                })
                        }}
                };
                DialogController.setActive(dialogText_0, dialogbuttolproperty, DialogRequestManager.Request.RequestType.message);
            }
        }
        //ゾイドをもっていない
        else if (!TelmerioCheck(shopItemData))
        {
            // Reached only when the balance is enough. The player must own a monster whose
            // chara_id matches the item's charaId.
            var buttolText = Messages.get(LocationEntityBase<Lobby_Shop>.getInstance().transform, "LoadJsons_BuyShopItem.Telmerio_possession_lessness", point_name);
            if (!string.IsNullOrEmpty(buttolText))
            {
                string[] dialogText_0 = buttolText.Split(',');
                Dictionary<DialogController.selector, DialogController.Customize> dialogbuttolproperty = new Dictionary<DialogController.selector, DialogController.Customize>()
                {
                    {DialogController.selector.CUSTOMBUTTON_2, new DialogController.Customize { text = dialogText_0[2], action = (() => {
                                    DialogController.setActive(false);
                                })
                        }}
                };

                DialogController.setActive(dialogText_0, dialogbuttolproperty, DialogRequestManager.Request.RequestType.message);
            }
        }
        else
        {
            //購入確認ダイアログ
            var buttolText = Messages.get(LocationEntityBase<Lobby_Shop>.getInstance().transform, "APEvent_Lobby_Shop.Event_Select_BuyItem", shopItemData.price.ToString(), shopItemData.name, point_name);
            if (!string.IsNullOrEmpty(buttolText))
            {
                string[] dialogText_0 = buttolText.Split(',');
                Dictionary<DialogController.selector, DialogController.Customize> dialogbuttolproperty = new Dictionary<DialogController.selector, DialogController.Customize>()
                {
                    {DialogController.selector.CUSTOMBUTTON_0, new DialogController.Customize { text = dialogText_0[2], action = (() => {
                                // The buy runs in the close callback, after the dialog is gone,
                                // not at the moment the button is pressed.
                                DialogController.setActive(false, () => {
                                    execBuyItem();
                                });

                            })}},
                    {DialogController.selector.CUSTOMBUTTON_1, new DialogController.Customize { text = dialogText_0[3], action = (() => {
                                    DialogController.setActive(false);
                                })
                        }}
                };

                DialogController.setActive(dialogText_0, dialogbuttolproperty, DialogRequestManager.Request.RequestType.message);
            }
        }
    }

    /// <summary>
    ///紋章交換処理
    /// </summary>
    public void TradeItem(string point_name, ShopItemData shopItemData)
    {
        // Same order and dialog shapes as BuyItem, but the balance checked is rarePoint and the
        // messages use trade keys. A confirmed trade calls the same execBuyItem.
        if (shopItemData.isLocked)
        {
            if (shopItemData.unlockMissionDetailId != 0)
            {
                var unlockMissionDetail = string.Empty;

                if (ILoadJsonUserDefault<MissionDetail>.GetInstance().GetAll().ContainsKey(shopItemData.unlockMissionDetailId.ToString()))
                {
                    var missionDetail = ILoadJsonUserDefault<MissionDetail>.GetInstance().Get(shopItemData.unlockMissionDetailId.ToString());

                    unlockMissionDetail = missionDetail.content;
                }

                var buttolText = Messages.get(LocationEntityBase<Lobby_Shop>.getInstance().transform, "LoadJsons_BuyShopItem.Eror_BuyIsLockedMission", unlockMissionDetail);
                if (!string.IsNullOrEmpty(buttolText))
                {
                    string[] dialogText_0 = buttolText.Split(',');

                    Dictionary<DialogController.selector, DialogController.Customize> dialogbuttolproperty = new Dictionary<DialogController.selector, DialogController.Customize>()
                    {
                        {DialogController.selector.CUSTOMBUTTON_2, new DialogController.Customize { text = dialogText_0[2], action = (() => {
                                    DialogController.setActive(false);
                                })
                        }}
                    };
                    DialogController.setActive(dialogText_0, dialogbuttolproperty, DialogRequestManager.Request.RequestType.message);
                }
            }
            else if (shopItemData.limitType != 0)
            {
                var buttolText = Messages.get(LocationEntityBase<Lobby_Shop>.getInstance().transform, "LoadJsons_BuyShopItem.Eror_BuyIsLockedLimit");
                if (!string.IsNullOrEmpty(buttolText))
                {
                    string[] dialogText_0 = buttolText.Split(',');

                    Dictionary<DialogController.selector, DialogController.Customize> dialogButtolProperty = new Dictionary<DialogController.selector, DialogController.Customize>()
                    {
                        {DialogController.selector.CUSTOMBUTTON_2, new DialogController.Customize { text = dialogText_0[2], action = (() => {
                                    DialogController.setActive(false);
                                })
                        }}
                    };
                    DialogController.setActive(dialogText_0, dialogButtolProperty, DialogRequestManager.Request.RequestType.message);
                }
            }
        }
        //紋章がたりない場合
        else if (ParameterUserProfile.OwnerProfile.rarePoint < shopItemData.price)
        {
            // A short rarePoint balance gets a single close button, with no route to the purchase
            // state.
            var buttolText = Messages.get(LocationEntityBase<Lobby_Shop>.getInstance().transform, "LoadJsons_BuyShopItem.cost_short", point_name);
            if (!string.IsNullOrEmpty(buttolText))
            {
                string[] dialogText_0 = buttolText.Split(',');
                Dictionary<DialogController.selector, DialogController.Customize> dialogbuttolproperty = new Dictionary<DialogController.selector, DialogController.Customize>()
                {
                   {DialogController.selector.CUSTOMBUTTON_2, new DialogController.Customize { text = dialogText_0[2], action = (() => {
                                DialogController.setActive(false);
                            })
                        }}
                };
                DialogController.setActive(dialogText_0, dialogbuttolproperty, DialogRequestManager.Request.RequestType.message);
            }
        }
        //ゾイドがない場合
        else if (!TelmerioCheck(shopItemData))
        {
            var buttolText = Messages.get(LocationEntityBase<Lobby_Shop>.getInstance().transform, "LoadJsons_BuyShopItem.Telmerio_possession_lessness", point_name);
            if (!string.IsNullOrEmpty(buttolText))
            {
                string[] dialogText_0 = buttolText.Split(',');

                Dictionary<DialogController.selector, DialogController.Customize> dialogbuttolproperty = new Dictionary<DialogController.selector, DialogController.Customize>()
                {
                    {DialogController.selector.CUSTOMBUTTON_2, new DialogController.Customize { text = dialogText_0[2], action = (() => {
                                    DialogController.setActive(false);
                                })
                        }}
                };

                DialogController.setActive(dialogText_0, dialogbuttolproperty, DialogRequestManager.Request.RequestType.message);
            }
        }
        else
        {
            //交換確認ダイアログ
            var buttolText = Messages.get(LocationEntityBase<Lobby_Shop>.getInstance().transform, "APEvent_Lobby_Shop.TradeItem", shopItemData.price.ToString(), shopItemData.name, point_name);
            if (!string.IsNullOrEmpty(buttolText))
            {
                string[] dialogText_0 = buttolText.Split(',');
                Dictionary<DialogController.selector, DialogController.Customize> dialogbuttolproperty = new Dictionary<DialogController.selector, DialogController.Customize>()
                {
                   {DialogController.selector.CUSTOMBUTTON_0, new DialogController.Customize { text = dialogText_0[2], action = (() => {
						    // As in BuyItem, the trade runs only after the dialog has closed.
						    DialogController.setActive(false, () =>{
							execBuyItem();
						    });
                       
                            })}},
                    {DialogController.selector.CUSTOMBUTTON_1, new DialogController.Customize { text = dialogText_0[3], action = (() => {
                                    DialogController.setActive(false);
                                })
                        }}
                };
                DialogController.setActive(dialogText_0, dialogbuttolproperty, DialogRequestManager.Request.RequestType.message);
            }
        }
    }

    private bool TelmerioCheck(ShopItemData shopItemData)
    {
        if (shopItemData == null)
        {
            return false;
        }
        bool ok = false;
        // A linear scan over every owned TrnMonster. An empty table or no matching chara_id
        // returns false, which blocks the buy in both BuyItem and TradeItem.
        Dictionary<string, TrnMonster> trnMonster = ILoadJsonUserDefault<TrnMonster>.GetInstance().GetAll();
        foreach (var item in trnMonster)
        {
            TrnMonster its = item.Value;
            if (shopItemData.charaId == its.Mst.chara_id)
            {
                ok = true;
                break;
            }
        }
        return ok;
    }
}
