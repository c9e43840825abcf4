/*
 * Drives a large card view for one MonsterJoin. awakeControll finds the child widgets and model
 * anchors by name and resolves each anchor's render layer. Assigning monsterJoin fills the frame,
 * rarity, evolution, stat and slot sprites from the MstDefines tables, clears earlier models and
 * starts a coroutine that loads the character model from an asset bundle. The loaded model is
 * parented under the chara anchor, given the aura for its rarity and revealed by showing the
 * texture. Clicks and long presses go by SendMessage to the target stored by SetButtonMethod.
 */
using System;
using System.Collections;
using UnityEngine;

public class UICardControllBig : UIControllBase
{
	/**********************************
	 * 宣言
	 ********************************/
	private MonsterJoin _monsterJoin;
	private UISprite	card_frame		;
	private UISprite	icon_evolution	;
	private UISprite	icon_rarity		;
	private UISprite	icon_sub1		;
	private UISprite	icon_sub2		;
	private UITexture	uiTexture		;
	private UITexture	mark			;
	private UILabel		Label_attack_number;
	private UILabel		Label_hp_number;
	private Transform	tf_new			;

	private GameObject	charaModel;	//キャラ
	private GameObject	effectModel;	//エフェクト
	private Coroutine	charaModelLoadCoroutine;	//キャラロード

	/*
	 * 配置部品
	 */

	private Transform	chara		;
	private Transform	effects;

	private int	chara_layer;
	private int	effects_layer;

	private GameObject buttonTarget;	//ボタン押下/長押しをtarget.SendMessageで送る先
	private string clickMethod;			//ボタン押下をtarget.SendMessageで送る関数名
	private string longpressMethod;		//ボタン長押しをtarget.SendMessageで送る関数名

	/**********************************
	 * プロパティ
	 ********************************/
	public UITexture mark_object	{ get { return (monsterJoin == null || monsterJoin.mst.rare < 50)	? null		: mark	; } }
	public MstDefines mstDefines { get { return MstDefinesGetter.GetCommon( ); } }

	public bool New
	{
		// Reports false when the card has no new child.
		get { return tf_new ? NGUITools.GetActive(tf_new.gameObject) : false;	}
		set { if (tf_new)	NGUITools.SetActive(tf_new.gameObject, value);		}
	}

	public MonsterJoin monsterJoin	// データリンク
	{ 
		get { return _monsterJoin;		}
		// Setting any value, including null, reruns SettingParam and notifies the player guide.
		// SettingParam does nothing for a null monster or one without master data.
		set {	_monsterJoin = value;
				SettingParam( _monsterJoin );
				APEvent_PlayerGuide.onPlayerGuide_GetUnit( _monsterJoin );
			}
	}
	public GameObject CharaModel { get { return charaModel; } }

	public GameObject EffectModel { get { return effectModel; } }

	public void RemoveCharaModel()
	{
		// モデルを破棄する

		// キャラ部品の掃除
		if (chara != null)
		{
			// GetComponentsInChildren also returns the anchor itself and inactive children. The
			// anchor is therefore skipped and kept for the next model, while every descendant is
			// destroyed, including aura instances under the model.
			var obj_list = chara.GetComponentsInChildren<Transform>(true);
			foreach (var o in obj_list)
			{
				if (chara != o)
					UnityEngine.Object.Destroy(o.gameObject);
			}
		}

		// エフェクト部品の掃除
		if (effects != null)
		{
			var obj_list = effects.GetComponentsInChildren<Transform>(true);
			foreach (var o in obj_list)
			{
				if (effects != o)
					UnityEngine.Object.Destroy(o.gameObject);
			}
		}

		// キャラの掃除
		if (charaModel != null) {
			UnityEngine.Object.Destroy (charaModel);
			charaModel = null;
		}

		// エフェクトの掃除
		if (effectModel != null) {
			UnityEngine.Object.Destroy (effectModel);
			effectModel = null;
		}
	}

	public void SetButtonMethod(GameObject target, string clickmethod, string longpressmethod)
	{
		buttonTarget = target;
		clickMethod = clickmethod;
		longpressMethod = longpressmethod;
	}

	public void SetModelAndEffect(GameObject model, GameObject effect)
	{
		SetCharactorModel( model );
		SetEffect( effect );
	}
	/**********************************
	 * モデルのロード
	 ********************************/
	private void SettingParam(MonsterJoin mj)
	{
		if(mj != null && mj.mst != null)
		{
			if(card_frame != null)
			{
				if(mstDefines.card_frame_big_sprite.ContainsKey(mj.mst.rare))
					card_frame.spriteName = mstDefines.card_frame_big_sprite[mj.mst.rare];
			}
			if(icon_rarity != null)
			{
				if(mstDefines.icon_rarity_sprite.ContainsKey(mj.mst.rare))
					icon_rarity.spriteName = mstDefines.icon_rarity_sprite[mj.mst.rare];
			}
			// The mark material loads asynchronously on the Lobby instance's coroutine runner, and
			// the callback reads the loader's result when it is done.
			if(mj.mst.rare >= 50)
			{
				var loader = new FactoryAssetFromAssetBundle<Material>();
				Action<FactoryAssetFromAssetBundle<Material>> cb = (s) =>
				{
					mark.material = loader.LoadAsyncResult;
				};
				LocationEntityBase<Lobby>.getInstance().StartCoroutine(loader.loadAsyncIfExists(UICardControll.GetBundleName(mj.mst.icon_name), mj.mst.series_mark_name, false, false, cb));
			}
			else
			{
				mark.material = null;
			}

			// Player data, when present, supplies evolution and stats. Otherwise the master values
			// are used with evolution sprite 0. In either case a stat of 0 is shown as - - -.
			if(mj.trn != null)
			{
				if (icon_evolution != null)
				{
					if(mstDefines.icon_evolution_sprite.ContainsKey(mj.trn.limitbreakCount))
						icon_evolution.spriteName = mstDefines.icon_evolution_sprite[mj.trn.limitbreakCount];
				}
				if(Label_attack_number != null)
				{
					int atk = mj.trn.Attack;
					Label_attack_number.text = string.Format("{0}", (atk != 0) ? atk.ToString() : "- - -");
				}
				if(Label_hp_number != null)
				{
					int hit_point = mj.trn.HitPoint;
					Label_hp_number.text = string.Format("{0}", (hit_point != 0) ? hit_point.ToString() : "- - -");
				}
			}
			else
			{
				if (icon_evolution != null)
				{
					if (mstDefines.icon_evolution_sprite.ContainsKey(0))
						icon_evolution.spriteName = mstDefines.icon_evolution_sprite[0];
				}
				if (Label_attack_number != null)
				{
					Label_attack_number.text = string.Format("{0}", (mj.mst.attack != 0) ? mj.mst.attack.ToString() : "- - -");
				}
				if(Label_hp_number != null)
				{
					Label_hp_number.text = string.Format("{0}", (mj.mst.hit_point != 0) ? mj.mst.hit_point.ToString() : "- - -");
				}
			}

			//協力者設定数
			int cooperationNum = 0;
			// Only normal-type monsters get cooperation slots. Others keep 0, so both slot icons
			// show close.
			if (_monsterJoin.mst.IsTypeNormal)
			{
				cooperationNum = UtilityGame.GetCooperationSlotNum(_monsterJoin.mst.rare);
			}
			//封印追加スロット
			if(icon_sub1 != null)
			{
				var sub_disp = "empty";
				// With cooperationNum 1, slot 1 shows set when cooperationId1 is non-zero and
				// empty otherwise. Slot 2 needs 2 slots, so it shows close.
				if (cooperationNum < 1)
				{
					sub_disp = "close";
				}
				else if (mj.trn != null && mj.trn.cooperationId1 != 0)
				{
					sub_disp = "set";
				}
				icon_sub1.spriteName = (mstDefines.icon_sub_sprite[sub_disp]);
				SetButtonSetting(icon_sub1);
			}
			//特性追加スロット
			if(icon_sub2 != null)
			{
				var sub_disp = "empty";
				if (cooperationNum < 2)
				{
					sub_disp = "close";
				}
				else if (mj.trn != null && mj.trn.cooperationId2 != 0)
				{
					sub_disp = "set";
				}
				icon_sub2.spriteName = (mstDefines.icon_sub_sprite[sub_disp]);
				SetButtonSetting(icon_sub2);
			}

			// Old models are removed and the texture hidden before the new load starts, so the
			// previous monster is not shown while the new one loads.
			RemoveCharaModel();

			EffctLoad(_monsterJoin);
			if(uiTexture != null)
				NGUITools.SetActive(uiTexture.gameObject,false);
			// Stopping the earlier load keeps an older, slower request from finishing later and
			// placing the previous monster's model on this card.
			if (charaModelLoadCoroutine != null)
				StopCoroutine(charaModelLoadCoroutine);
			charaModelLoadCoroutine = StartCoroutine(CharaModelLoad(_monsterJoin));
		}
	}
	private IEnumerator CharaModelLoad(MonsterJoin mj)
	{
		if(mj != null && mj.mst != null)
		{
			var loader = new FactoryAssetFromAssetBundle<GameObject>();
			IEnumerator coroutine = loader.loadAsync(mj.mst.bundle, mj.mst.image, true, true);
			// Steps the loader's enumerator by hand, waiting a frame per step, so LoadAsyncResult
			// is ready once MoveNext returns false.
			while (coroutine.MoveNext()) { yield return true; }

			SetCharactorModel( loader.LoadAsyncResult, true);
		}
	}

	private void SetCharactorModel(GameObject gobj, bool put_aura=false)
	{
		// Replaces the reference without destroying the old model, which SettingParam clears first
		// through RemoveCharaModel. A null model leaves charaModel null and the texture as it was.
		charaModel = gobj;
		if (charaModel)
		{
			SetParent(charaModel, chara);

			// Resetting the local transform puts the model at the anchor origin at unit scale.
			// SetLayer then applies the resolved layer to the whole model hierarchy.
			charaModel.transform.localPosition = Vector3.zero;
			charaModel.transform.localRotation = Quaternion.identity;
			charaModel.transform.localScale = Vector3.one;

			NGUITools.SetLayer(charaModel, chara_layer);
			if(put_aura)
				EffctAuraLoad(charaModel, _monsterJoin);

			if(uiTexture != null)
				NGUITools.SetActive(uiTexture.gameObject,true);
		}
	}
	private void EffctLoad(MonsterJoin mj)
	{
	}
	private void SetEffect(GameObject gobj)
	{
		// An existing effect is destroyed only when a different object is passed, so passing the
		// current effect again keeps it.
		if (effectModel != null && effectModel != gobj)
		{
			UnityEngine.Object.Destroy(effectModel);
			effectModel = null;
		}
		effectModel = gobj;
		if (effectModel)
		{
			SetParent(effectModel, effects);
			effectModel.transform.localPosition = Vector3.zero;
			effectModel.transform.localRotation = Quaternion.identity;
			effectModel.transform.localScale = Vector3.one;
			NGUITools.SetLayer(effectModel, effects_layer);
		}
	}
	private void EffctAuraLoad(GameObject chr_mdl, MonsterJoin mj)
	{
		Transform tf = null;
		if (chr_mdl)
		{
			Transform[] trs_list = chr_mdl.GetComponentsInChildren<Transform>();
			// The aura attaches to the first active descendant named Y_null. A model without one
			// gets no aura.
			tf = Array.Find<Transform>(trs_list, obj => obj.name == "Y_null");
		}
		if(mj != null && mj.mst != null)
		{
			if(tf != null)
			{
				UnityEngine.Object aura_obj = SystemBase<EffectResManager>.Instance.GetCardBigAuraEffect(mj.mst.rare);
				if (aura_obj)
				{
					GameObject eff_obj = UnityEngine.Object.Instantiate(aura_obj) as GameObject;
					if (eff_obj)
					{
						SetParent(eff_obj, tf);
						eff_obj.transform.localPosition = Vector3.zero;
						eff_obj.transform.localRotation = Quaternion.identity;
						eff_obj.transform.localScale = Vector3.one;
						NGUITools.SetLayer(eff_obj, effects_layer);
					}
				}
			}
		}
	}

	private void OnCardClick()
	{
		// Nothing is sent until SetButtonMethod has stored a target and a method name. The card
		// itself is passed as the message argument.
		if (buttonTarget && !string.IsNullOrEmpty(clickMethod))
		{
			buttonTarget.SendMessage(clickMethod, this);
		}
	}
	private void OnCardLongPress()
	{
		if (buttonTarget && !string.IsNullOrEmpty(longpressMethod))
		{
			buttonTarget.SendMessage(longpressMethod, this);
		}
	}

	protected override void awakeControll()
	{
		card_frame			= getWidget<UISprite>  ("card_frame"		);
		icon_evolution		= getWidget<UISprite>  ("icon_evolution"	);
		icon_rarity			= getWidget<UISprite>  ("icon_rarity"		);
		tf_new				= findTransform		   ("new"				);
		icon_sub1			= getWidget<UISprite>  ("icon_sub1"			);
		icon_sub2			= getWidget<UISprite>  ("icon_sub2"			);
		uiTexture			= getWidget<UITexture> ("Texture"			);
		mark				= getWidget<UITexture> ("mark"				);
		if(tf_new != null)
			NGUITools.SetActive(tf_new.gameObject, false);

		Label_attack_number	= getWidget<UILabel>   ("Label_attack_number");
		Label_hp_number		= getWidget<UILabel>   ("Label_hp_number"	);

		chara = findTransform("chara");
		effects = findTransform("effects");

		if (chara)
		{
			// An BRINENEX_Layer on the anchor overrides the anchor's own layer for the models put under
			// it.
			BRINENEX_Layer layer = chara.GetComponent<BRINENEX_Layer>();
			if (layer != null)
			{
				chara_layer = layer.SettingLayer;
			}
			else
			{
				chara_layer = chara.gameObject.layer;
			}
		}
		if (effects)
		{
			BRINENEX_Layer layer2 = effects.GetComponent<BRINENEX_Layer>();
			if (layer2 != null)
			{
				effects_layer = layer2.SettingLayer;
			}
			else
			{
				effects_layer = effects.gameObject.layer;
			}
		}

		// Both triggers sit on the card's root object, so the whole card receives click and long
		// press.
		AddEventTrigger(gameObject, this, "OnCardClick", "onClick");
		AddEventTrigger(gameObject, this, "OnCardLongPress", "onLongPress");
	}
}
