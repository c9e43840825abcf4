/*
 * Static helpers that point NGUI sprites and buttons at icons drawn from master data records. Each
 * public setter checks its target, fetches the record from the loaded ILoadJsonUserDefault<T>
 * instance when given an id, and derives a sprite name, an atlas name and an asset bundle name. It
 * then passes them to InternalCall_SetSprite, which gets the atlas through IconResManager. Most
 * setters log and return on bad input, leaving the sprite unchanged, while a few throw. A second
 * group enables, disables or strips button components so an icon can be shown without being
 * pressable.
 */
using UnityEngine;

public static class UtilityUI
{
	/// <summary>
	/// Selects an asset bundle through InternalCall_GetUIAssetBundle and, in GetAtlas, a fixed
	/// atlas name. Several kinds share a bundle, so adding a kind means updating both switches.
	/// </summary>
	public enum UIAssetKind {
		Icon,
		BattleIcon,
		SimpleIcon,
		BattlePartsIcon,
		LotteryBanner,
		SubPilot,
		SubPilotSkillIcon,
		Stamp,
		Item,
	}

	/// <summary>
	/// Format for weapon attribute background sprites; attribute value 2 gives
	/// "game_weapon_color_02".
	/// </summary>
	private const string	WEAPON_BUTTON_COLOR				    = "game_weapon_color_{0:00}";
	/// <summary>
	/// Used by SetPartsIconBase when it has no weapon record.
	/// </summary>
	private const string	WEAPON_BUTTON_COLOR_DEFAULT		    = "game_weapon_color";

	/// <summary>
	/// Every setter ends here. An empty or null atlas name keeps the sprite's current atlas and
	/// changes only spriteName, so callers that pass no atlas rely on the sprite already using the
	/// right one. The atlas is set before the name so the name is looked up in the new atlas.
	/// </summary>
	private static void InternalCall_SetSprite( UISprite sprite, string spriteName, string atlasName, string assetBundleName )
	{
		if (sprite == null) {
			throw new System.ArgumentNullException("sprite");
		}

		if( !atlasName.IsNullOrEmpty())
        {
			sprite.atlas = SystemBase<IconResManager>.Instance.GetIconAtlas( atlasName, assetBundleName );
		}

		sprite.spriteName = spriteName;
	}

	private static string InternalCall_GetMstMonsterAtlas()
	{
		// The one atlas used for all monster icons and skin icons.
		return "TELMERIO_CharIcon_00";	//格納しているアトラスが少ないのでひとつに固定
	}

	private static string InternalCall_GetBattleIconAtlas()
	{
		// The one atlas used for monster battle icons.
		return "TELMERIO_BattleIcon";	//格納しているアトラスが少ないのでひとつに固定
	}

	/// <summary>
	/// The suffix follows Rare: 1 and 2 plain, 3 "_SR", 4 "_UR". Any other value falls back to
	/// plain. For example, AtlasNumber 3 at Rare 3 gives "TELMERIO_PartsIcon_03_SR".
	/// </summary>
	private static string InternalCall_GetPartsIconAtlas(WeaponStatus mstData)
	{
		switch (mstData.Rare)
		{
			case 1:
			case 2:
				return StringExtension.Replacement("TELMERIO_PartsIcon_{0:00}", mstData.AtlasNumber);
			case 3:
				return StringExtension.Replacement("TELMERIO_PartsIcon_{0:00}_SR", mstData.AtlasNumber);
			case 4:
				return StringExtension.Replacement("TELMERIO_PartsIcon_{0:00}_UR", mstData.AtlasNumber);
		}

		return StringExtension.Replacement("TELMERIO_PartsIcon_{0:00}", mstData.AtlasNumber);
	}

	/// <summary>
	/// With a record and a nonzero iconNumber, keeps img up to its last underscore and appends
	/// "_01"; "pilot_a_05" gives "pilot_a_01" whatever iconNumber is. img must contain an
	/// underscore, because LastIndexOf returns -1 and Substring(0, -1) throws. A null record or
	/// iconNumber 0 gives the fixed skill-icon atlas.
	/// </summary>
	private static string GetSubPilotAtlas(MstSubPilot mstData, int iconNumber)
	{
		if( mstData != null && iconNumber != 0)
		{
			return mstData.img.Substring( 0, mstData.img.LastIndexOf("_")) + StringExtension.Replacement("_{0:00}", 1);
		}

		// スキルアイコン用
		return "Skill_CharIcon_00";
	}

	/// <summary>
	/// Battle part icons choose their atlas by number only, so rarity has no effect here.
	/// AtlasNumber 7 gives "Battle_WeaponIcon_07".
	/// </summary>
	private static string InternalCall_GetPartsBattleIconAtlas(int atlasNumber)
	{
		return StringExtension.Replacement("Battle_WeaponIcon_{0:00}", atlasNumber);
	}


	private static string InternalCall_GetLotteryAtlas()
	{
		return "UI_Atlas_lottery";
	}

    private static string InternalCall_GetStampAtlas()
    {
        return "LineStamp00";
    }

    private static string InternalCall_GetItemAtlas()
	{
		return "TELMERIO_ItemIcon";
	}

	private static string InternalCall_GetSimpleIconAtlas()
	{
		return "UI_Atlas_HUD_icon";
	}
	/// <summary>
	/// ボタンに付いているスプライトを動的に変更します。
	/// </summary>
	private static void InternalCall_SetButtonSprite( GameObject target, string targetIcon, string iconName, string atlasName, string assetBundleName)
	{
		if( target == null)                         { throw new System.ArgumentNullException( "target"); }

		var	sprite	= target.GetComponentFromTarget<UISprite>( targetIcon);
		if( sprite != null)                         { InternalCall_SetSprite( sprite, iconName, atlasName, assetBundleName); }

        foreach (var button in target.GetComponents<UIButton>())
        {
            if (button.tweenTarget.name == targetIcon)
            {
                button.normalSprite = iconName;
            }
        }
	}

	/// <summary>
	/// Kind to bundle: Icon, BattleIcon, SubPilotSkillIcon and Item go to "MenuIcon"; SimpleIcon
	/// and BattlePartsIcon to "BattleIcon"; LotteryBanner to "Lottery_Default"; SubPilot and Stamp
	/// to "CommonIcon". Any other value also falls back to "MenuIcon".
	/// </summary>
	private static string InternalCall_GetUIAssetBundle(UIAssetKind kind)
	{
		switch (kind) {
			case UIAssetKind.Icon:
            case UIAssetKind.BattleIcon:
            case UIAssetKind.SubPilotSkillIcon:
            case UIAssetKind.Item:
				return "MenuIcon";
			case UIAssetKind.SimpleIcon:
			case UIAssetKind.BattlePartsIcon:
				return "BattleIcon";
            case UIAssetKind.LotteryBanner:
                return "Lottery_Default";
			case UIAssetKind.SubPilot:
            case UIAssetKind.Stamp:
				return "CommonIcon";
			default:
                return "MenuIcon";
		}
	}

    /// <summary>
    /// 機体アイコンを適用します
    /// </summary>
    /// <param name="sprite">対象とするsprite</param>
    /// <param name="mstId">マスタデータの一意ID</param>
    public static void SetMstMonsterIcon(UISprite sprite, string mstId)
    {
        if (sprite == null)
        {
            Debug.LogError("sprite is null");
            return;
        }

        // The master must exist and have finished loading before Get is called, so a lookup during
        // loading logs and leaves the sprite unchanged.
        if (ILoadJsonUserDefault<MstMonster>.GetInstance() == null || !ILoadJsonUserDefault<MstMonster>.GetInstance().isLoaded())
        {
            Debug.LogError("It can not acquire MstMonster because it is being read or since an instance has not been created.");
            return;
        }

        var mstData = ILoadJsonUserDefault<MstMonster>.GetInstance().Get(mstId);
        if (mstData == null)
        {
            Debug.LogError("Not Find MstMonster. FindIndex:{0}", mstId);
            return;
        }

        // The record's icon_name is the sprite name, drawn from the fixed monster atlas in the
        // Icon bundle.
        InternalCall_SetSprite(sprite, mstData.icon_name, InternalCall_GetMstMonsterAtlas(), InternalCall_GetUIAssetBundle(UIAssetKind.Icon));
    }

    /// <summary>
    /// 機体アイコンを適用します
    /// </summary>
    /// <param name="sprite">対象とするsprite</param>
    /// <param name="mstData">マスタデータ</param>
    public static void SetMstMonsterIcon(UISprite sprite, MstMonster mstData)
    {
        if (sprite == null)
        {
            Debug.LogError("sprite is null");
            return;
        }

        if (mstData == null)
        {
            Debug.LogError("mstData is null");
            return;
        }

        InternalCall_SetSprite(sprite, mstData.icon_name, InternalCall_GetMstMonsterAtlas(), InternalCall_GetUIAssetBundle(UIAssetKind.Icon));
    }

    /// <summary>
    /// 機体アイコンを適用します
    /// </summary>
    /// <param name="sprite">対象とするsprite</param>
    public static void SetMstMonsterSkinIcon(UISprite sprite, MstSkin skinData)
    {
        if (sprite == null)
        {
            Debug.LogError("sprite is null");
            return;
        }

        if (skinData == null)
        {
            Debug.LogError("skinData is null");
            return;
        }

        // A skin shares the monster atlas, and its model_id is used directly as the sprite name.
        InternalCall_SetSprite(sprite, skinData.model_id, InternalCall_GetMstMonsterAtlas(), InternalCall_GetUIAssetBundle(UIAssetKind.Icon));
    }

    /// <summary>
    /// 機体アイコンを適用します(戦闘用)
    /// </summary>
    /// <param name="sprite">対象とするsprite</param>
    /// <param name="mstId">マスタデータの一意ID</param>
    public static void SetMstMonsterBattleIcon(UISprite sprite, string mstId)
    {
        if (sprite == null)
        {
            Debug.LogError("sprite is null");
            return;
        }

		if (ILoadJsonUserDefault<MstMonster>.GetInstance() == null || !ILoadJsonUserDefault<MstMonster>.GetInstance().isLoaded())
		{
			Debug.LogError("It can not acquire MstMonster because it is being read or since an instance has not been created.");
			return;
		}

		var mstData = ILoadJsonUserDefault<MstMonster>.GetInstance().Get(mstId);
		if (mstData == null)
		{
			Debug.LogError("Not Find MstMonster. FindIndex:{0}", mstId);
			return;
		}

		// The battle sprite name is the first six characters of icon_name, so a ten-character name
		// keeps only its first six. A name shorter than six throws ArgumentOutOfRangeException.
		// The Icon kind is used for the bundle, which maps to the same "MenuIcon" bundle as
		// BattleIcon.
		InternalCall_SetSprite(sprite, mstData.icon_name.Substring(0, 6), InternalCall_GetBattleIconAtlas(), InternalCall_GetUIAssetBundle(UIAssetKind.Icon));
	}

    /// <summary>
    /// パーツアイコンを適用します
    /// </summary>
    /// <param name="sprite">対象とするsprite</param>
    /// <param name="mstId">マスタデータの一意ID</param>
	public static void SetPartsIcon(UISprite sprite, int mstId)
	{
        if (sprite == null)
        {
            Debug.LogError("sprite is null");
            return;
        }

		if (ILoadJsonUserDefault<WeaponStatus>.GetInstance() == null || !ILoadJsonUserDefault<WeaponStatus>.GetInstance().isLoaded())
		{
			Debug.LogError("It can not acquire WeaponStatus because it is being read or since an instance has not been created.");
			return;
		}

		// The master is keyed by string, so the numeric id is converted before lookup; the found
		// record then takes the overload below.
		var mstData = ILoadJsonUserDefault<WeaponStatus>.GetInstance().Get(mstId.ToString());
		if (mstData == null)
		{
			Debug.LogError("Not Find WeaponSetting. FindIndex:{0}", mstId);
			return;
		}

		SetPartsIcon( sprite, mstData);
	}

    /// <summary>
    /// パーツアイコンを適用します
    /// </summary>
    /// <param name="sprite">対象とするsprite</param>
    /// <param name="mstData">マスタデータ</param>
	public static void SetPartsIcon(UISprite sprite, WeaponStatus mstData)
	{
        if (sprite == null)
        {
            Debug.LogError("sprite is null");
            return;
        }

        if (mstData == null)
        {
            Debug.LogError("mstData is null");
            return;
        }

		// The atlas name depends on both AtlasNumber and Rare, as described on
		// InternalCall_GetPartsIconAtlas.
		InternalCall_SetSprite(sprite, mstData.IconName, InternalCall_GetPartsIconAtlas(mstData), InternalCall_GetUIAssetBundle(UIAssetKind.Icon));
	}


	/// <summary>
	/// パーツアイコンを適用します(戦闘用)
	/// </summary>
	/// <param name="sprite">対象とするsprite</param>
	/// <param name="mstData">マスタデータ</param>
	public static void SetPartsBattleIcon(UISprite sprite, WeaponStatus mstData)
	{
		if (sprite == null)
		{
			Debug.LogError("sprite is null");
			return;
		}

		if (mstData == null)
		{
			Debug.LogError("mstData is null");
			return;
		}
		
		// Unlike SetPartsIcon, this uses the rarity-free battle atlas and the "BattleIcon" bundle.
		InternalCall_SetSprite(sprite, mstData.IconName, InternalCall_GetPartsBattleIconAtlas( mstData.AtlasNumber), InternalCall_GetUIAssetBundle(UIAssetKind.BattlePartsIcon));
	}


    /// <summary>
    /// パーツアイコンの背景を適用します(複数のボタンから呼び出します)
    /// </summary>
    /// <param name="sprite">対象とするsprite</param>
    /// <param name="mstData">属性を持っているパーツのマスタデータ</param>
	public static void SetPartsIconBase(UISprite sprite, WeaponStatus mstData)
	{
        if (sprite == null)
        {
            Debug.LogError("sprite is null");
            return;
        }

        // A null record is a valid input here and gives the default background instead of logging.
        if (mstData == null)
        {
			InternalCall_SetSprite( sprite, WEAPON_BUTTON_COLOR_DEFAULT, null, InternalCall_GetUIAssetBundle(UIAssetKind.BattlePartsIcon));
            return;
        }

		// The Base attribute has no sprite of its own and borrows Raid's background. The atlas
		// argument is null, so the sprite keeps its current atlas and only its name changes.
		WeaponStatus.WeaponAttribute attr = mstData.Attribute == WeaponStatus.WeaponAttribute.Base ? WeaponStatus.WeaponAttribute.Raid: mstData.Attribute;
		InternalCall_SetSprite(sprite, StringExtension.Replacement(WEAPON_BUTTON_COLOR, (int)attr), null, InternalCall_GetUIAssetBundle(UIAssetKind.BattlePartsIcon));
	}

    /// <summary>
    /// パートナーアイコンを適用します
    /// </summary>
    /// <param name="sprite">対象とするsprite</param>
    /// <param name="mstId">マスタデータの一意ID</param>
    public static void SetMstPilotIcon(UISprite sprite, string mstId, int iconNumber)
    {
        if (sprite == null)
        {
            Debug.LogError("sprite is null");
            return;
        }

		if (ILoadJsonUserDefault<MstSubPilot>.GetInstance() == null || !ILoadJsonUserDefault<MstSubPilot>.GetInstance().isLoaded())
		{
			Debug.LogError("It can not acquire MstSubPilot because it is being read or since an instance has not been created.");
			return;
		}

		var mstData = ILoadJsonUserDefault<MstSubPilot>.GetInstance().Get(mstId);
		if (mstData == null)
		{
			Debug.LogError("Not Find MstSubPilot. FindIndex:{0}", mstId);
			return;
		}

        // Passing iconNumber through keeps the 0 case that selects the skill icon in the overload
        // below.
        SetMstPilotIcon(sprite, mstData, iconNumber);
    }

    /// <summary>
    /// パートナーアイコンを適用します
    /// </summary>
    /// <param name="sprite">対象とするsprite</param>
    /// <param name="mstData">マスタデータ</param>
    public static void SetMstPilotIcon(UISprite sprite, MstSubPilot mstData, int iconNumber = 0)
    {
        if (sprite == null)
        {
            Debug.LogError("sprite is null");
            return;
        }

        if (mstData == null)
        {
            Debug.LogError("mstData is null");
            return;
        }

		// Atlas, image and bundle follow iconNumber. With 0, img is used as is, from the
		// skill-icon atlas in "MenuIcon". With any other value, the last segment becomes two
		// digits and the atlas is "_01" in "CommonIcon": img "pilot_a_00" with iconNumber 3 gives
		// sprite "pilot_a_03" from atlas "pilot_a_01".
		string atlas = GetSubPilotAtlas(mstData, iconNumber);

		string imageName = iconNumber == 0 ? mstData.img : mstData.img.Substring( 0, mstData.img.LastIndexOf("_")) + StringExtension.Replacement("_{0:00}", iconNumber);

		var asset = (iconNumber == 0) ?	InternalCall_GetUIAssetBundle( UIAssetKind.SubPilotSkillIcon) : InternalCall_GetUIAssetBundle(UIAssetKind.SubPilot);

		InternalCall_SetSprite(sprite, imageName, atlas, asset);
    }

    /// <summary>
    /// パートナーパーツアイコンを適用します
    /// </summary>
    /// <param name="sprite">対象とするsprite</param>
    /// <param name="mstId">マスタデータの一意ID</param>
    public static void SetMstPilotPartsIcon(UISprite sprite, string mstId, int iconNumber)
    {
        if (sprite == null)
        {
            Debug.LogError("sprite is null");
            return;
        }

		if (ILoadJsonUserDefault<MstSubPilot>.GetInstance() == null || !ILoadJsonUserDefault<MstSubPilot>.GetInstance().isLoaded())
		{
			Debug.LogError("It can not acquire MstSubPilot because it is being read or since an instance has not been created.");
			return;
		}

		var mstData = ILoadJsonUserDefault<MstSubPilot>.GetInstance().Get(mstId);
		if (mstData == null)
		{
			Debug.LogError("Not Find MstSubPilot. FindIndex:{0}", mstId);
			return;
		}

		// Parts icons always come from the pilot's "_01" atlas, and the bundle name comes from
		// LoaderSetting, not from InternalCall_GetUIAssetBundle. img "pilot_a_00" with iconNumber
		// 2 gives sprite "pilot_a_parts_02". img must contain an underscore or Substring throws.
		string atlas = mstData.img.Substring( 0, mstData.img.LastIndexOf("_")) + "_01";
		string imageName = mstData.img;
		imageName = imageName.Substring( 0, mstData.img.LastIndexOf("_")) + StringExtension.Replacement("_parts_{0:00}", iconNumber);

        InternalCall_SetSprite(sprite, imageName, atlas, LoaderSetting.instance.setting_AssetBundleFilename.icon_asset);
    }

    /// <summary>
    /// LeagueRankInfoの情報からリーグ用アイコンを適用します
    /// </summary>
    /// <param name="sprite">対象とするsprite</param>
    /// <param name="mstId">マスタデータの一意ID</param>
	public static void SetLeagueEmblemIcon(UISprite sprite, string mstId)
	{
        if (sprite == null)
        {
            Debug.LogError("sprite is null");
            return;
        }

        if (ILoadJsonUserDefault<LeagueRankInfo>.GetInstance() == null || !ILoadJsonUserDefault<LeagueRankInfo>.GetInstance().isLoaded())
        {
            Debug.LogError("It can not acquire LeagueRankInfo because it is being read or since an instance has not been created.");
            return;
        }

		var mstData = ILoadJsonUserDefault<LeagueRankInfo>.GetInstance().Get(mstId);
		if (mstData == null)
		{
			Debug.LogError("Not Find LeagueRankInfo. FindIndex:{0}", mstId);
			return;
		}

		// Empty atlas and bundle names keep the sprite's current atlas, so the emblem sprite must
		// already use the atlas that holds iconImage.
		InternalCall_SetSprite(sprite, mstData.iconImage, string.Empty, string.Empty);
	}

    /// <summary>
    /// 称号マスターのボーダーを変更します
    /// </summary>
    /// <param name="sprite">対象とするsprite</param>
    /// <param name="mstId">MstTitleデータの一意ID</param>
	public static void SetDegree( UISprite sprite, int mstId)
	{
        if( sprite == null)
        {
            Debug.LogError( "sprite is null");
            return;
        }

        if( ILoadJsonUserDefault<MstTitle>.GetInstance() == null || !ILoadJsonUserDefault<MstTitle>.GetInstance().isLoaded())
        {
            Debug.LogError( "It can not acquire MstTitle because it is being read or since an instance has not been created.");
            return;
        }

		// Zero or negative ids clear the sprite name, leaving an empty border. This check comes
		// after the load check, so while MstTitle is still loading the sprite is not cleared.
		if( mstId <= 0) {
			sprite.spriteName = null;
			return;
		}

        var mstData = ILoadJsonUserDefault<MstTitle>.GetInstance().Get( mstId.ToString());
        if( mstData == null)
        {
            Debug.LogError( "Not Find MstTitle. FindIndex:{0}", mstId);
            return;
        }

        // Unlike the other masters, each title record names its own atlas.
        InternalCall_SetSprite( sprite, mstData.img, mstData.atlas, LoaderSetting.instance.setting_AssetBundleFilename.icon_asset);
	}

    /// <summary>
    /// ボタンのスプライトを機体アイコンに変更します
    /// </summary>
    /// <param name="target">対象とするGameObject</param>
    /// <param name="targetIcon">ボタン上でアイコン用に使っているスプライトのname</param>
    /// <param name="mstId">マスタデータの一意ID</param>
    public static void SetButtonMstMonsterIcon(GameObject target, string targetIcon, string mstId)
    {
        if (target == null)
        {
            Debug.LogError("target is null");
            return;
        }

        if (ILoadJsonUserDefault<MstMonster>.GetInstance() == null || !ILoadJsonUserDefault<MstMonster>.GetInstance().isLoaded())
        {
            Debug.LogError("It can not acquire MstMonster because it is being read or since an instance has not been created.");
            return;
        }

        var mstData = ILoadJsonUserDefault<MstMonster>.GetInstance().Get(mstId);
        if (mstData == null)
        {
            Debug.LogError("Not Find MstMonster. FindIndex:{0}", mstId);
            return;
        }

        // The named child sprite and the matching buttons' normalSprite both change, so button
        // state changes keep the monster icon.
        InternalCall_SetButtonSprite(target, targetIcon, mstData.icon_name, InternalCall_GetMstMonsterAtlas(), InternalCall_GetUIAssetBundle(UIAssetKind.Icon));
    }

    /// <summary>
    /// ボタンのスプライトをサブパイロットスキルアイコンに変更します
    /// </summary>
    /// <param name="target">対象とするGameObject</param>
    /// <param name="targetIcon">ボタン上でアイコン用に使っているスプライトのname</param>
    /// <param name="mstId">マスタデータの一意ID</param>
    public static void SetButtonMstPilotIcon(GameObject target, string targetIcon, string mstId, int iconNumber)
    {
        if (target == null)
        {
            Debug.LogError("target is null");
            return;
        }

		if (ILoadJsonUserDefault<MstSubPilot>.GetInstance() == null || !ILoadJsonUserDefault<MstSubPilot>.GetInstance().isLoaded())
		{
			Debug.LogError("It can not acquire MstSubPilot because it is being read or since an instance has not been created.");
			return;
		}

		var mstData = ILoadJsonUserDefault<MstSubPilot>.GetInstance().Get(mstId);
		if (mstData == null)
		{
			Debug.LogError("Not Find MstSubPilot. FindIndex:{0}", mstId);
			return;
		}

		// Unlike SetMstPilotIcon, iconNumber 0 is not special here: it gives a "_00" sprite from
		// the "_01" atlas, not the skill icon. The bundle name comes from LoaderSetting.
		string atlas = mstData.img.Substring( 0, mstData.img.LastIndexOf("_")) + "_01";
		string imageName = mstData.img;
		imageName = imageName.Substring( 0, mstData.img.LastIndexOf("_")) + StringExtension.Replacement("_{0:00}", iconNumber);

		InternalCall_SetButtonSprite(target, targetIcon, imageName, atlas, LoaderSetting.instance.setting_AssetBundleFilename.icon_asset);
    }

    /// <summary>
    /// ボタンのスプライトを変更します
    /// </summary>
    public static void SetButtonMstPilotIcon(GameObject target, string targetIcon, MstSubPilot mstData, int iconNumber)
    {
        if (target == null)
        {
            Debug.LogError("target is null");
            return;
        }

        if (mstData == null)
        {
            Debug.LogError("mstData is null");
            return;
        }

        // The record is already supplied, yet this overload still returns early while MstSubPilot
        // is loading, like the id overload.
        if (ILoadJsonUserDefault<MstSubPilot>.GetInstance() == null || !ILoadJsonUserDefault<MstSubPilot>.GetInstance().isLoaded())
        {
            Debug.LogError("It can not acquire MstSubPilot because it is being read or since an instance has not been created.");
            return;
        }

        string atlas = mstData.img.Substring(0, mstData.img.LastIndexOf("_")) + "_01";
        string imageName = mstData.img;
        imageName = imageName.Substring(0, mstData.img.LastIndexOf("_")) + StringExtension.Replacement("_{0:00}", iconNumber);

        InternalCall_SetButtonSprite(target, targetIcon, imageName, atlas, LoaderSetting.instance.setting_AssetBundleFilename.icon_asset);
    }


    /// <summary>
    /// ボタンのCollider・tweenTargetの色を有効・無効にして押下できるかの値を変更します
    /// </summary>
    /// <param name="target">対象とするGameObject</param>
    /// <param name="enabled">有効と無効のフラグ</param>
    public static void SetButtonEnabled(GameObject target, bool enabled)
    {
        if (target == null)
        {
            return;
        }

        // target must carry a UIButton; GetComponent otherwise returns null and the next line
        // throws NullReferenceException.
        var button = target.GetComponent<UIButton>();
        button.isEnabled = enabled;
        var tweenTarget = button.tweenTarget;
        // Unity's boolean check on an object is false both for null and for a destroyed object, so
        // a missing tween target or widget is skipped and only isEnabled changes.
        if (tweenTarget)
        {
            var widget = tweenTarget.GetComponent<UIWidget>();
            if (widget)
            {
                // Setting the widget colour at once keeps the look in step with the new state;
                // false picks disabledColor and true picks defaultColor.
                widget.color = enabled == false ? button.disabledColor : button.defaultColor;
            }
        }
    }

    /// <summary>
    /// ボタンのCollider・tweenTargetの色を有効・無効にして押下できるかの値を変更します
    /// </summary>
    /// <param name="target">対象とするGameObject</param>
    /// <param name="enabled">有効と無効のフラグ</param>
    public static void SetButtonEnabled(UIButton target, bool enabled)
    {
        if (target == null)
        {
            return;
        }

        target.isEnabled = enabled;
        var tweenTarget = target.tweenTarget;
        if (tweenTarget)
        {
            var widget = tweenTarget.GetComponent<UIWidget>();
            if (widget)
            {
                widget.color = enabled == false ? target.disabledColor : target.defaultColor;
            }
        }
    }

    /// <summary>
    /// サイドバナーを適用します
    /// </summary>
    /// <param name="sprite">対象とするsprite</param>
    public static void SetLotteryBanner(UISprite sprite, GachaEnclosureData data)
    {
        if (sprite == null)
        {
            // Unlike most setters this throws instead of logging, so callers must pass both
            // arguments.
            throw new System.ArgumentNullException("sprite is null");
        }

        if (data == null)
        {
            throw new System.ArgumentNullException("data is null");
        }
        // Atlas and bundle both come from the gacha data, so LotteryBanner's bundle mapping is not
        // used here.
        InternalCall_SetSprite(sprite, data.SideBannerImage, data.SideBannerAtlas, data.AssetBundleName);
    }

    /// <summary>
    /// ラインスタンプを適用します
    /// </summary>
    /// <param name="sprite">対象とするsprite</param>
    /// <param name="mstId">マスタデータの一意ID</param>
    public static void SetStamp(UISprite sprite, string mstId)
    {
        if (sprite == null)
        {
            Debug.LogError("sprite is null");
            return;
        }

        if (ILoadJsonUserDefault<MstStamp>.GetInstance() == null || !ILoadJsonUserDefault<MstStamp>.GetInstance().isLoaded())
        {
            Debug.LogError("It can not acquire MstStamp because it is being read or since an instance has not been created.");
            return;
        }

		var mstData = ILoadJsonUserDefault<MstStamp>.GetInstance().Get(mstId);
        if (mstData == null)
        {
            Debug.LogError("Not Find MstStamp. FindIndex:{0}", mstId);
            return;
        }

        // The found record takes the overload below, which checks the load state again before
        // applying it.
        SetStamp(sprite, mstData);
    }

    public static void SetStamp(UISprite sprite, MstStamp mstData)
    {
        if (sprite == null)
        {
            Debug.LogError("sprite is null");
            return;
        }

        if (mstData == null)
        {
            Debug.LogError("mstData is null");
            return;
        }

        if (ILoadJsonUserDefault<MstStamp>.GetInstance() == null || !ILoadJsonUserDefault<MstStamp>.GetInstance().isLoaded())
        {
            Debug.LogError("It can not acquire MstStamp because it is being read or since an instance has not been created.");
            return;
        }

        // Every stamp is drawn from one fixed atlas in the "CommonIcon" bundle.
        InternalCall_SetSprite(sprite, mstData.img, InternalCall_GetStampAtlas(), InternalCall_GetUIAssetBundle(UIAssetKind.Stamp));
    }

	public static void SetSimpleIcon( UISprite sprite, string spriteName)
	{
		if (sprite == null)
		{
			throw new System.ArgumentNullException("sprite");
		}

		// Only null is rejected; an empty name is passed through and set as is.
		if( spriteName == null)
		{
			throw new System.ArgumentNullException("spriteName");
		}

		InternalCall_SetSprite(sprite, spriteName, InternalCall_GetSimpleIconAtlas(), InternalCall_GetUIAssetBundle( UIAssetKind.SimpleIcon));
	}

    /// <summary>
    /// アイテムアイコンを適用します
    /// </summary>
    /// <param name="sprite">対象とするsprite</param>
    /// <param name="mstId">マスタデータの一意ID</param>
	public static void SetItemIcon( UISprite sprite, string mstId)
	{
        if (sprite == null)
        {
            Debug.LogError("sprite is null");
            return;
        }

        if (ILoadJsonUserDefault<MstItem>.GetInstance() == null || !ILoadJsonUserDefault<MstItem>.GetInstance().isLoaded())
        {
            Debug.LogError("It can not acquire MstItem because it is being read or since an instance has not been created.");
            return;
        }

        var mstData = ILoadJsonUserDefault<MstItem>.GetInstance().Get(mstId);
        if (mstData == null)
        {
            Debug.LogError("Not Find MstItem. FindIndex:{0}", mstId);
            return;
        }

		SetItemIcon( sprite, mstData);
	}

    /// <summary>
    /// アイテムアイコンを適用します
    /// </summary>
    /// <param name="sprite">対象とするsprite</param>
    /// <param name="mstData">マスタデータ</param>
	public static void SetItemIcon( UISprite sprite, MstItem mstData)
	{
        if( sprite == null)
        {
            Debug.LogError( "sprite is null");
            return;
        }

        if( mstData == null)
        {
            Debug.LogError( "mstData is null");
            return;
        }

		InternalCall_SetSprite( sprite, mstData.img, InternalCall_GetItemAtlas(), InternalCall_GetUIAssetBundle( UIAssetKind.Item));
	}

	public static void SetItemIconName( UISprite sprite, string spriteName)
	{
		if( sprite == null)
		{
			Debug.LogError( "sprite is null");
			return;
		}

		// A null sprite only logs, but a null name throws, so the two checks fail differently.
		if( spriteName == null) {
			throw new System.ArgumentNullException( "spriteName");
		}

		InternalCall_SetSprite( sprite, spriteName, InternalCall_GetItemAtlas(), InternalCall_GetUIAssetBundle( UIAssetKind.Item));
	}

    /// <summary>
    /// 機体進化素材アイコンを適用します
    /// </summary>
    /// <param name="sprite">対象とするsprite</param>
    /// <param name="mstId">マスタデータの一意ID</param>
	public static void SetEvolutionMaterialIcon(UISprite sprite, string mstId)
	{
        if (sprite == null)
        {
            Debug.LogError("sprite is null");
            return;
        }

        if (ILoadJsonUserDefault<MstEvolutionMaterial>.GetInstance() == null || !ILoadJsonUserDefault<MstEvolutionMaterial>.GetInstance().isLoaded())
        {
            Debug.LogError("It can not acquire MstItem because it is being read or since an instance has not been created.");
            return;
        }

        var mstData = ILoadJsonUserDefault<MstEvolutionMaterial>.GetInstance().Get(mstId);
        if (mstData == null)
        {
            Debug.LogError("Not Find MstItem. FindIndex:{0}", mstId);
            return;
        }

		SetEvolutionMaterialIcon( sprite, mstData);
	}

    /// <summary>
    /// 機体進化素材アイコンを適用します
    /// </summary>
    /// <param name="sprite">対象とするsprite</param>
    /// <param name="mstData">マスタデータ</param>
	public static void SetEvolutionMaterialIcon(UISprite sprite, MstEvolutionMaterial mstData)
	{
        if (sprite == null)
        {
            Debug.LogError("sprite is null");
            return;
        }

        if (mstData == null)
        {
            Debug.LogError("mstData is null");
            return;
        }

		// Evolution materials share the item atlas. The Icon kind maps to "MenuIcon", the same
		// bundle as Item.
		InternalCall_SetSprite(sprite, mstData.img, InternalCall_GetItemAtlas(), InternalCall_GetUIAssetBundle( UIAssetKind.Icon));
	}

    /// <summary>
    /// レアリティを適用します
    /// </summary>
    /// <param name="sprite">対象とするsprite</param>
    /// <param name="rarity">レアリティ</param>
    public static void SetRarity(UISprite sprite, int rarity)
    {
        if (sprite == null)
        {
            Debug.LogError("sprite is null");
            return;
        }

        string spriteName = string.Empty;
        // The int is cast to the rarity enum. Any value outside the four handled cases leaves
        // spriteName as an empty string, clearing the sprite. The atlas is never changed, so the
        // sprite must already use the one holding these rarity sprites.
        switch ((LotteryResultData.ResultItemRarity)rarity)
        {
            case LotteryResultData.ResultItemRarity.N:
                spriteName = "parts_rarity_N";
                break;
            case LotteryResultData.ResultItemRarity.R:
                spriteName = "parts_rarity_R";
                break;
            case LotteryResultData.ResultItemRarity.SR:
                spriteName = "parts_rarity_SR";
                break;
            case LotteryResultData.ResultItemRarity.UR:
                spriteName = "parts_rarity_UR";
                break;
        }
        sprite.spriteName = spriteName;
    }

    /// <summary>
    /// ボタンコンポーネント等を削除し、押下できない状態(アイコンを表示する用)にします
    /// </summary>
    /// <param name="target">対象とするGameObject</param>
    public static void RemoveButton(GameObject target)
    {
        if (target == null)
        {
            return;
        }
        // The controller and button scripts are removed first and the collider last. Without a
        // collider NGUI gets no touch on the object, so it is left as a plain icon.
        target.RemoveComponents<BRINENEX_UIButtonController>();
        target.RemoveComponents<UIButton>();
        target.RemoveComponent<UIButtonScale>();
        target.RemoveComponent<Collider>();
    }

    /// <summary>
    /// 子供オブジェクトのボタンコンポーネント等を削除し、押下できない状態(アイコンを表示する用)にします
    /// </summary>
    /// <param name="target">対象とするGameObject</param>
    public static void RemoveButtonInChildren(GameObject target)
    {
        if (target == null)
        {
            return;
        }
        // The same removals as RemoveButton, applied through RemoveComponentsInChildren to
        // target's child objects.
        target.RemoveComponentsInChildren<BRINENEX_UIButtonController>();
        target.RemoveComponentsInChildren<UIButton>();
        target.RemoveComponentsInChildren<UIButtonScale>();
        target.RemoveComponentsInChildren<Collider>();
    }
	/// <summary>
	/// Returns the atlas for a kind without setting a sprite. LotteryBanner, and BattlePartsIcon,
	/// which has no case, leave the name empty. SubPilot and SubPilotSkillIcon both give the
	/// skill-icon atlas because no record is passed. The bundle still comes from the kind, so
	/// SubPilot looks for the skill atlas in "CommonIcon".
	/// </summary>
	public static UIAtlas GetAtlas(UIAssetKind kind)
	{
		string name = string.Empty;
		switch (kind) {
			case UIAssetKind.Icon:
				name = InternalCall_GetMstMonsterAtlas();
				break;
			case UIAssetKind.BattleIcon:
				name = InternalCall_GetBattleIconAtlas();
				break;
			case UIAssetKind.SimpleIcon:
				name = InternalCall_GetSimpleIconAtlas();
				break;
			case UIAssetKind.LotteryBanner:
				break;
			case UIAssetKind.SubPilot:
				name = GetSubPilotAtlas( null, 0);
				break;
			case UIAssetKind.SubPilotSkillIcon:
				name = GetSubPilotAtlas( null, 0);
				break;
			case UIAssetKind.Stamp:
				name = InternalCall_GetStampAtlas();
				break;
			case UIAssetKind.Item:
				name = InternalCall_GetItemAtlas();
				break;

		}

		return SystemBase<IconResManager>.Instance.GetIconAtlas(name, InternalCall_GetUIAssetBundle(kind));
	}
}
