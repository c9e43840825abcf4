//==============================================================
/// <summary>
/// クラス名 : LabTelmerioAttachment
///
/// 概  要 :ラボ進化素材クラス
/// 
///
/// </summary>
//==============================================================
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Popup for one evolution. It shows the monster before and after, lists the materials it needs
/// with owned/required counts, and shows the price. The confirm button is enabled only when every
/// material count and the price in rarePoint are covered. Awake must run before Setup, because
/// Setup uses the widgets that Awake looks up.
/// </summary>
public class LabTelmerioAttachment : MonoBehaviour
{
	[SerializeField]
	LabTelmerioAttachmentDetail _BeforeDetail = null; 
	[SerializeField]
	LabTelmerioAttachmentDetail _AfterDetail = null; 
	[SerializeField]
	UILabel _NeedResource = null;
	[SerializeField]
	GameObject _ResourceIconBase = null;
	[SerializeField]
	GameObject _ResourceIconRoot = null;
	[SerializeField]
	List<GameObject> _ItemList = new List<GameObject>();
	[SerializeField]
	UIButton _Button = null;
	/// <summary>
	/// Not serialized, so it starts null. Setup looks it up the first time a shortfall occurs and
	/// reuses it afterwards.
	/// </summary>
	GameObject _LabelWarning = null; //price/material 足りないけど進化ボタン押されたとき

	//進化確認ダイアログ
	void OnClickEvoluton()
	{
		// The localized text is one comma-separated string. Parts 0 and 1 form the dialog body,
		// part 2 labels the right (confirm) button and part 3 the left (cancel) button. It
		// therefore needs at least four parts, and any comma inside a part would shift the others.
		string[] _dialogStr  = Messages.get(LocationEntityBase<Lobby_Lab>.getInstance().transform, "Lobby_LabTelmerioAttachment.TelmerioAttachmentConfirm").Split(new char[]{','});
	    var customize = new Dictionary<DialogController.selector, DialogController.Customize>();
	    customize.Add(
	        DialogController.selector.right,
	        new DialogController.Customize
	        {
	            text = _dialogStr[ 2 ],
	            action = () =>
	            {
	                // The dialog is hidden first, then the evolution itself is handed to the
	                // LabTelmerioAttachmentList singleton. This popup does not perform it.
	                DialogController.setActive(false);
	                SingletonByMonoBehaviour<LabTelmerioAttachmentList>.Instance.ExecuteAttachment();
	            }
	        });
	    customize.Add(
	        DialogController.selector.left,
	        new DialogController.Customize
	        {
	            text = _dialogStr[ 3 ],
	            action = () =>
	            {
	                DialogController.setActive(false);
	            }
	        });

	    DialogController.setActive(new string[] { _dialogStr[ 0 ], _dialogStr[ 1 ] }, customize, DialogRequestManager.Request.RequestType.message);
	}

    /// <summary>
    /// Awake resolves every widget by hierarchy path and overwrites whatever the inspector held.
    /// The confirm handler is registered here, once per Awake.
    /// </summary>
    void Awake()
    {
		GameObject _content = base.gameObject.FindDeep("popup_window");
		_BeforeDetail = _content.FindDeep("before").GetComponentSafe<LabTelmerioAttachmentDetail>();
		_AfterDetail = _content.FindDeep("after").GetComponentSafe<LabTelmerioAttachmentDetail>();
        _NeedResource = _content.FindComponent<UILabel>("point_base/num");
        _Button = _content.GetComponentFromTarget<UIButton>("btn_ok");
        EventDelegate.Add(_Button.onClick, OnClickEvoluton);
        _ResourceIconRoot = _content.FindDeepest("select_base",5);  
        // The first slot under the grid root becomes the template. It is renamed, moved two levels
        // up so the grid's Reposition no longer lays it out, and hidden. FactoryPrefab clones it
        // under the grid for each entry.
        _ResourceIconBase = _ResourceIconRoot.FindDeep("select_base_00");
        _ResourceIconBase.gameObject.name = "ItemBase";
        _ResourceIconBase.SetParent(_ResourceIconBase.GetParent().GetParent(), false);
        _ResourceIconBase.SetActive(false);
    }
    
	/// <summary>
	/// Rebuilds the material grid from scratch and returns true when any material is missing or
	/// short. The first slot always shows the pre-evolution monster. It is followed by one slot per
	/// entry of materail.EvolutionMaterials, in that order.
	/// </summary>
	bool UpdateMaterial(MstInventoryEvolutionMaterial materail)
	{
		bool isNotEnough  = false;
    	// Slots from an earlier Setup are removed and the list emptied, so repeated calls do not
    	// pile up icons.
    	foreach (GameObject obj in _ItemList) {
    		obj.RemoveSelfImmediate();
    	}
        _ItemList.Clear();
        GameObject go = FactoryPrefab.Create(_ResourceIconBase, _ResourceIconRoot);
        GameObject card = go.FindGameObject("UI_parts_evo_icon/UI_parts_evo_icon");
        go.name = "00";
        UILabel name = card.FindComponent<UILabel>("parts_base/parts_name");
        UILabel num  = card.FindComponent<UILabel>("num");
        UISprite icon  = card.FindComponent<UISprite>("icon");
        name.text = _BeforeDetail.JoinData.mst.name;
		// The base monster is always shown as 1/1 and never affects isNotEnough.
		num.text= "{0}/{1}".Replacement(1,1);
		UtilityUI.SetMstMonsterIcon(icon, _BeforeDetail.JoinData.mst);
		UtilityUI.RemoveButton(card);
        _ItemList.Add(go);
    	foreach (MstInventoryEvolutionMaterial.EvolutionMaterial mat in materail.EvolutionMaterials) {
		    EvolutionMaterialUserData localMat2 = null;
        	//素材一致したら所持数取り出し
			int num_local2 = 0;
			//所持してない場合
			if(!((LoadJsons_GetEvolutionMaterialUserData)ILoadJsonUserDefault<EvolutionMaterialUserData>.GetInstance()).ContainsMaterial(mat.index)) 
			{
				isNotEnough = true;
				localMat2 = null;
				num_local2 = 0;
			}
			//所持してる場合
			else
			{
		    	// FirstOrDefault keeps only the first matching entry, so if several entries share
		    	// an mstId, one count is used.
		    	var local = ILoadJsonUserDefault<EvolutionMaterialUserData>.GetInstance().GetAll().Where(m => m.Value.mstId.ToString() == mat.index).Select(m => m.Value).FirstOrDefault();
		        localMat2 =local;
				if(localMat2 == null ) 
				{
					isNotEnough = true;
					localMat2 = null;
					num_local2 = 0;
				}
				else
				//所持有
				{
					num_local2 = localMat2.num;
				}
			}
			// Example: owned 3 and required 5 shows "3/5" and sets isNotEnough. Owned 5 and
			// required 5 passes.
			if (num_local2 < mat.RequiredNumber) 
			{
				isNotEnough = true;
			}
			var matMst = ILoadJsonUserDefault<MstEvolutionMaterial>.GetInstance().Get(mat.index);
	        GameObject go2 = FactoryPrefab.Create(_ResourceIconBase, _ResourceIconRoot);
	        GameObject card2 = go2.FindGameObject("UI_parts_evo_icon/UI_parts_evo_icon");
	        // Each material slot is named after its material index, while the base monster slot is
	        // named "00".
	        go2.name = mat.index;
	        UILabel name2 = card2.FindComponent<UILabel>("parts_base/parts_name");
	        UILabel num2  = card2.FindComponent<UILabel>("num");
	        UISprite icon2  = card2.FindComponent<UISprite>("icon");
	        name2.text = matMst.name;
			num2.text= "{0}/{1}".Replacement(num_local2,mat.RequiredNumber);
			// Material slots take their icon from the material atlas through SetSprite. The first
			// slot uses the monster icon helper instead.
			SetSprite(icon2,matMst.img);
			UtilityUI.RemoveButton(card2);
	        _ItemList.Add(go2);    	
    		}
    	// Runs once, after every slot exists, so the grid lays out the full new set.
    	_ResourceIconRoot.GetComponent<UIGrid>().Reposition();
    	return isNotEnough;
    }

	/// <summary>
	/// Puts spriteName from the material item atlas on target. It then sets normalSprite on the
	/// first UIButton of target's parent whose tweenTarget is named "icon". This keeps the button
	/// from restoring an older sprite when its state changes.
	/// </summary>
	public static void SetSprite(UISprite target, string spriteName)
	{
		string	atlasName = UtilityGame.GetItemIconAtlas(EnumItemType.material);
		UIAtlas atlas = SystemBase<IconResManager>.Instance.GetIconAtlas(atlasName);
		target.atlas = atlas;
		target.spriteName = spriteName;
		
	    // アイコン変更
        UIButton[] buttons = target.GetParent().GetComponents<UIButton>();
        foreach (UIButton button in buttons)
        {
            if( button.tweenTarget.name == "icon" )
            {
                button.normalSprite = spriteName;
                break;
            }
        }
	}

	//UI表示設定
	public void Setup(MstInventoryEvolutionMaterial material)
	{
		{
			// The before side pairs the org_inventory_id master with the trn data of the character
			// currently shown. Its JoinData setter therefore takes the level from that trn.
			MstMonster mst  = ILoadJsonUserDefault<MstMonster>.GetInstance().Get(material.org_inventory_id);
			MonsterJoin data = new MonsterJoin();
			data.mst = mst;
			data.trn = SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowChar.TrnData;
			_BeforeDetail.JoinData = data;
		}
		{
			// The after side gets no trn. Its level is set separately below from the shown
			// character's level, and the Level setter re-renders the stats with it.
			MstMonster mst  = ILoadJsonUserDefault<MstMonster>.GetInstance().Get(material.evolved_inventory_id);
			MonsterJoin data = new MonsterJoin();
			data.mst = mst;
			_AfterDetail.JoinData = data;
		}
		_AfterDetail.Level = SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowChar.TrnData.level;
		_NeedResource.text = material.price.ToString();
		// Material の所持確認
		bool isNotEnough = UpdateMaterial(material);
		//アイテム足りない＆ポイント足りないならボタン無効化
		if(isNotEnough || material.price > ParameterUserProfile.OwnerProfile.rarePoint)
		{
			// Choosing the warning: with materials short and price 500 against 300 rarePoint,
			// Both_Short is shown. With materials short only, Material_Short is shown. Otherwise
			// only the points are short, so Point_Short is shown.
			_Button.isEnabled = false;
			base.gameObject.FindGameObject("popup_window/base/Label_up").SetActive(false);
			if(_LabelWarning == null)
			{
				_LabelWarning = base.gameObject.FindGameObject("popup_window/base/Label_warning");
			}
			_LabelWarning.SetActive(true);
			string _warningMessage = string.Empty;
			if(isNotEnough && material.price > ParameterUserProfile.OwnerProfile.rarePoint)
			{
				_warningMessage = Messages.get(transform, "Lobby_LabTelmerioAttachment.Both_Short");	
			}
			else if(isNotEnough)
			{
				_warningMessage = Messages.get(transform, "Lobby_LabTelmerioAttachment.Material_Short");
			}
			else
			{
				_warningMessage = Messages.get(transform, "Lobby_LabTelmerioAttachment.Point_Short");
			}
			_LabelWarning.GetComponent<UILabel>().text = _warningMessage;
		}
		else
		{
			// Success path: Label_up is shown and the warning hidden. The lookup here goes by path
			// rather than through the cached field.
			_Button.isEnabled = true;
			base.gameObject.FindGameObject("popup_window/base/Label_up").SetActive(true);
			base.gameObject.FindGameObject("popup_window/base/Label_warning").SetActive(false);
		}
		// Set again on every Setup call, so the back button always returns to the attachment list.
		APEvent_Lobby_ChildBase.SetBackButtonAction(
			() => { SingletonByMonoBehaviour<LabTelmerioAttachmentList>.Instance.ShowAttachmentList (); }
		);
	}
}
