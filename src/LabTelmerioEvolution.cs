/*
 * Shows an evolution confirmation popup for the character currently on display. Awake finds the
 * popup's child widgets, hides the icon template and wires the confirm button. Setup fills the
 * before and after panels, the point cost and one icon per required material. It enables the
 * button only when materials and points both suffice, and otherwise shows a warning naming what is
 * short. Setup uses the fields Awake fills, so Awake must run first. Confirming opens a two-choice
 * dialog whose left choice runs the evolution.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;


// ******************************************************
// 進化確認ダイアログ
// ******************************************************
public class LabTelmerioEvolution : MonoBehaviour {
	[SerializeField]
	private LabTelmerioEvolutionDetail _BeforeDetail;

	[SerializeField]
	private LabTelmerioEvolutionDetail _AfterDetail;

	// 進化に必要なレア度
	[SerializeField]
	private UILabel _NeedResource;

	[SerializeField]
	private List<GameObject> _ItemList = new List<GameObject>();

	// アイコン生成につかうベースになるGameObject
	[SerializeField]
	private GameObject _ResourceIconBase;

	//　アイコンResourceの親
	[SerializeField]
	private GameObject _ResourceIconRoot;

	// [『進化する』] ボタンGameObject
	[SerializeField]
	private UIButton _Button;

    private GameObject _LabelWarning;

	void OnClickEvoluton()
	{
		//進化ボタンを押したときの確認ダイアログ
		string[] bodyMessage = Messages.get (LocationEntityBase<Lobby_Lab>.getInstance().transform, "Lobby_LabTelmerioUpgrade.TelmerioUpgradeConfirm").Split (',');

		string [] titleMessage = new string[]{
			bodyMessage[0],
			bodyMessage[1],
		};
		var customize = new Dictionary<DialogController.selector, DialogController.Customize>() {
			{ DialogController.selector.LHS, new DialogController.Customize() {
				    text = bodyMessage[2],
				    action = () => {
					 	DialogController.setActive(false);
						LabTelmerioEvolutionList.Instance.ExecuteEvolution();
				 	}}},
			{ DialogController.selector.RHS, new DialogController.Customize() {
					text = bodyMessage[3],
					action = () => {
						DialogController.setActive(false);
					}}},
		};
		DialogController.setActive(titleMessage, customize);
	}

	/// <summary>
	/// 強化に必要な素材を設定する
	/// </summary>
	/// <returns>true:素材で不足</returns>
	bool UpdateMaterial(MstInventoryEvolutionMaterial materail)
	{
		bool isShortage = false;

		GameObject root;
		UISprite iconCmp;
		UILabel nameCmp;
		UILabel numCmp;
		MstEvolutionMaterial mstEvoMat;
		EvolutionMaterialUserData evoMatData;
		int num = 0;

		// Icons built by an earlier call are destroyed first, so calling Setup again does not
		// stack duplicate entries in the grid.
		foreach( var item in _ItemList )
		{
			item.RemoveSelfImmediate();
		}
		_ItemList.Clear();

		foreach(MstInventoryEvolutionMaterial.EvolutionMaterial mat in materail.EvolutionMaterials)
		{
			// 持っているかのチェック
			if( !LoadJsons_GetEvolutionMaterialUserData.Instance.ContainsMaterial(mat.index))
			{
				isShortage = true;
				evoMatData = null;
				num = 0;
			}
			else
			{
				// Passing ContainsMaterial alone is not trusted. The owned entry is matched by
				// comparing mstId as a string to the index, and if no entry matches, it counts as
				// a shortage with zero owned.
				evoMatData = LoadJsons_GetEvolutionMaterialUserData.Instance.GetAll().Where(m => m.Value.mstId.ToString() == mat.index).Select(m=>m.Value).FirstOrDefault();
				if( evoMatData != null )
				{
					num = evoMatData.num;
				}
				else
				{
					isShortage = true;
					evoMatData = null;
					num = 0;
				}
			}

			// 数チェック
			if( num < mat.RequiredNumber )
			{
				isShortage = true;
			}

			mstEvoMat = LoadJsons_GetMstEvolutionMaterial.Instance.Get(mat.index);

			// The template clone is found by path and renamed to the material index. Its
			// grandparent, the cloned root, is what goes into _ItemList and is removed on the next
			// call.
			root = FactoryPrefab.Create(_ResourceIconBase, _ResourceIconRoot).FindGameObject("UI_parts_evo_icon/UI_parts_evo_icon");
			root.name = mat.index;
			nameCmp = root.FindComponent<UILabel>("parts_base/parts_name");
			numCmp  = root.FindComponent<UILabel>("num");
			iconCmp = root.FindComponent<UISprite>("icon");
			nameCmp.text = mstEvoMat.name;
			numCmp.text = StringExtension.Replacement("{0}/{1}", num, mat.RequiredNumber);
            SetSprite(iconCmp, mstEvoMat.img);

			_ItemList.Add(root.GetParent().GetParent());
		}

		// The grid is re-laid out after its children were replaced.
		_ResourceIconRoot.GetComponent<UIGrid>().Reposition();

		return isShortage;
	}

    /// <summary>
    /// The sprite is always taken from the item icon atlas for index 0. The first UIButton on the
    /// parent whose tweenTarget is named "icon" also gets it as normalSprite, so the button's state
    /// changes keep this sprite.
    /// </summary>
    public static void SetSprite(UISprite target, string spriteName)
    {
        var atlasName = UtilityGame.GetItemIconAtlas(0);
        var atlas = SystemBase<IconResManager>.Instance.GetIconAtlas(atlasName);

        target.atlas = atlas;
        target.spriteName = spriteName;

        //親要素に"icon"を対象とするUIButtonを指定していた場合、遷移時にspriteNameのスプライトに張り替えを行う
        UIButton[] buttonList = target.GetParent().GetComponents<UIButton>();
        foreach (var button in buttonList)
        {
            if (button.tweenTarget.name == "icon")
            {
                button.normalSprite = spriteName;
                break;
            }
        }
    }

    void Awake ()
	{
		var popWindow = gameObject.FindDeep ("popup_window");

		_BeforeDetail = popWindow.FindDeep ("before").GetComponentSafe<LabTelmerioEvolutionDetail>();
		_AfterDetail = popWindow.FindDeep ("after").GetComponentSafe<LabTelmerioEvolutionDetail>();

		_NeedResource = popWindow.FindComponent<UILabel>( "point_base/num" );

		_Button = popWindow.GetComponentFromTarget<UIButton>("btn_ok");
		EventDelegate.Add (_Button.onClick, OnClickEvoluton);

		_ResourceIconRoot = popWindow.FindDeepest("select_base", sibling_X: 5);
		_ResourceIconBase = _ResourceIconRoot.FindDeep("select_base_00");
		_ResourceIconBase.gameObject.name = "ItemBase";
		// The template is moved two levels up, out of the grid root, and hidden, so it takes no
		// grid cell and serves only as the source for clones.
		_ResourceIconBase.SetParent(_ResourceIconBase.GetParent().GetParent());
		_ResourceIconBase.SetActive( false );
	}

	/// <summary>
	/// 表示情報を設定する
	/// </summary>
	public void Setup( MstInventoryEvolutionMaterial material)
	{
		//変化前
		MstMonster mstPartsBase = ILoadJsonUserDefault<MstMonster>.GetInstance().Get(material.org_inventory_id);
		// The before panel pairs master data with the shown character's own data. The after panel
		// gets only master data plus that character's current level.
		MonsterJoin monsterJoin = new MonsterJoin();
		monsterJoin.mst = mstPartsBase;
		monsterJoin.trn = LobbyCharacterManager.Instance.ShowChar.TrnData;

		_BeforeDetail.JoinData = monsterJoin;

		//変化後
		mstPartsBase = ILoadJsonUserDefault<MstMonster>.GetInstance().Get( material.evolved_inventory_id );
		monsterJoin = new MonsterJoin();
		monsterJoin.mst = mstPartsBase;

		_AfterDetail.JoinData = monsterJoin;
		_AfterDetail.Level = LobbyCharacterManager.Instance.ShowChar.TrnData.level;

		_NeedResource.text = material.price.ToString();

		bool isShortage = UpdateMaterial(material);

		// [『進化する』]ボタン不活性化
		if (isShortage || material.price > ParameterUserProfile.OwnerProfile.rarePoint) {
			_Button.isEnabled = false;

			gameObject.FindGameObject("popup_window/base/Label_up").SetActive(false);
			// The warning label is looked up once and cached here, while the enabled branch looks
			// it up by path again.
			if(_LabelWarning == null){
				_LabelWarning = gameObject.FindGameObject("popup_window/base/Label_warning");
			}
			_LabelWarning.SetActive(true);

			var warningMessage = string.Empty;
			if (isShortage && material.price > ParameterUserProfile.OwnerProfile.rarePoint) {
				//進化素材もレア度も不足
				warningMessage = Messages.get (transform, "Lobby_LabTelmerioUpgrade.Both_Short");
			} else if (isShortage) {
				//進化素材が足りない
				warningMessage = Messages.get (transform, "Lobby_LabTelmerioUpgrade.Material_Short");
			} else {
				//レア度不足
				warningMessage = Messages.get (transform, "Lobby_LabTelmerioUpgrade.Point_Short");
			}
			_LabelWarning.GetComponent<UILabel>().text = warningMessage;
		} else {
			_Button.isEnabled = true;
			gameObject.FindGameObject("popup_window/base/Label_up").SetActive(true);
			gameObject.FindGameObject("popup_window/base/Label_warning").SetActive(false);
		}

		// Back returns to the evolution list.
		APEvent_Lobby_ChildBase.SetBackButtonAction(() => LabTelmerioEvolutionList.Instance.ShowEvolutionList(false), false);
	}
}
