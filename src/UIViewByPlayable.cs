/*
 * Keeps the local player's HUD panel in step with its playable character. It sets the icon and the
 * team-coloured gauge background a single time, then updates the HP and energy gauge fractions on
 * each call. Awake registers the view with priority 10 when a BattleUIManager exists.
 */
using UnityEngine;

public class UIViewByPlayable : UIViewBase
{
    private UISlider _HPSlider;
    private UISlider _ENSlider;
    private UISprite _Sprite;
    private UISprite _GageBacKGround;

    private bool isIconSetting;

    public override void Initilaze()
    {
        _HPSlider = UIObject.GetComponentFromTarget<UISlider>("gauge_hp");
        _GageBacKGround = UIObject.GetComponentFromTarget<UISprite>("gauge_base");
        _ENSlider = UIObject.GetComponentFromTarget<UISlider>("gauge_en");
        _Sprite = UIObject.GetComponentFromTarget<UISprite>("icon");
    }

    public override void UpdateUI()
    {
        PlayerCore player = SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar;
        if (player == null)
        {
            return;
        }

        // Done once per view. A Republic character named abcd1 gets player_icon_abcd and
        // game_battle_player_bg_blue, and any other team gets red; Remove(4) keeps the first four
        // characters.
        if(isIconSetting == false)
        {
            UtilityUI.SetSimpleIcon(_Sprite, "player_icon_{0}".Replacement(player.Name.Remove(4)));
            _GageBacKGround.spriteName = "game_battle_player_bg_{0}".Replacement(player.OwnTeam != ChrDefine.UnitTeam.Republic ? "red" : "blue");
            isIconSetting = true;
        }

        // Both sliders take fractions, e.g. 50 of 200 energy gives 0.25.
        _HPSlider.value = (float) player.HitPoint/(float)player.MaxHitPoint;
        _ENSlider.value = (float) player.Energy/(float) player.MaxEnergy;
    }

    private void Awake()
    {
        if (!SingletonByMonoBehaviour<BattleUIManager>.HasInstance())
        {
            return;
        }

        UIObject = gameObject;
        Priority = 10;
        SingletonByMonoBehaviour<BattleUIManager>.Instance.RegisterUI(this);
    }
}
