using UnityEngine;

/// <summary>
/// Machine icon of the machine lists: the machine's icon and its cost.
/// </summary>
public class UICardControllTelmerio : UICardControll
{
	private UILabel Label_cost;

	/// <summary>
	/// Draws the machine's icon: its default look, or with isDefaultSkin false the skin it wears.
	/// </summary>
	public void SetIcon(bool isDefaultSkin = true)
	{
		if (card_base == null || monsterJoin == null || monsterJoin.mst == null)
		{
			return;
		}
		MstSkin skin = null;
		if (!isDefaultSkin && monsterJoin.trn != null && monsterJoin.trn.skinId != 0)
		{
			skin = ILoadJsonUserDefault<MstSkin>.GetInstance().Get(monsterJoin.trn.skinId.ToString());
		}
		if (skin != null)
		{
			UtilityUI.SetMstMonsterSkinIcon(card_base, skin);
		}
		else
		{
			UtilityUI.SetMstMonsterIcon(card_base, monsterJoin.mst);
		}
	}

	public void SetCost()
	{
		if (Label_cost == null || monsterJoin == null || monsterJoin.mst == null)
		{
			return;
		}
		Label_cost.text = monsterJoin.mst.cost.ToString();
	}

	protected override void awakeControll()
	{
		base.awakeControll();
		Label_cost = getWidget<UILabel>("Label_cost");
	}
}
