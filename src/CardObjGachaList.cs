using UnityEngine;

/// <summary>
/// A card of the gacha result picker: the machine it shows and its place among the picked cards
/// (selectindex, 0 while not picked).
/// </summary>
public class CardObjGachaList : MonoBehaviour
{
	public MonsterJoin monsterJoin;
	public int selectindex;
}
