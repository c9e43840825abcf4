/*
 * Tracks gacha card picks in collect, a slot list padded to max_select entries, where a card's
 * selectindex is its 1-based slot, or 0 when it is not picked. Prefab parts arrive through Attach,
 * which turns the trimmed parameter into an objecttype, wraps the part in a MemberObject
 * controller, records it in panels and runs its Execute. OnCardClick puts a card into the first
 * empty slot, or takes a picked card out and moves the remaining picks to the front, renumbering
 * them. callActive clears all picks unless isResetable was set false just before.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
public class Lobby_GachaList : Lobby_Basic<Lobby_GachaList>
{
	/// <summary>
	/// Holds only nested controller types; each one pairs a prefab part's name with its GameObject.
	/// </summary>
	public class MemberObject{
		[System.Serializable]
		public class UIPartsController{
			public string name;
			public GameObject gameObject;
			public Transform transform{
				get{
					// The check uses Unity's bool conversion, so a destroyed object also gives a
					// null transform.
					return gameObject ? gameObject.transform : null;
				}
			}
			public virtual void Execute(){
					
			}
		}
		[System.Serializable]
		public class ItemBase : UIPartsController{
		}
		[System.Serializable]
		public class Selected : MemberObject.UIPartsController{
		}
		[System.Serializable]
		public class InfoLabel : UIPartsController{
			public void Execute(){
				if(LocationEntityBase<Lobby_GachaList>.getInstance()){
					LocationEntityBase<Lobby_GachaList>.getInstance().updateInfoLabel();
				}
			}
		}
		[System.Serializable]
		public class SelectPanel : UIPartsController{
			public override void Execute()
			{
				Lobby_GachaList _entity = Lobby_GachaList.getInstance();
				if ( !_entity )
					return;
			}
		}
		[System.Serializable]
		public class TargetGrid : UIPartsController{
			/// <summary>
			/// Hides the card part only if card was attached earlier; if the grid is attached
			/// first, card is still null and nothing is hidden.
			/// </summary>
			public override void Execute(){
				if(!LocationEntityBase<Lobby_GachaList>.getInstance()){
					return;
				}
				GameObject _card = LocationEntityBase<Lobby_GachaList>.getInstance().card;
				if(_card){
					_card.SetActive(false);
				}
				base.Execute();
			}
		}
		[System.Serializable]
		public class CardDetail : UIPartsController{
			public override void Execute(){
				base.Execute();
			}
		}
		[System.Serializable]
		public class CardUp : UIPartsController{
			public override void Execute(){
				base.Execute();
			}
		}
		public class Btns : UIPartsController{
			public override void Execute ()
			{
				base.Execute ();
			}
		}
	}
	/// <summary>
	/// Attach parses names exactly as written here; Enum.Parse is case-sensitive and throws on a
	/// name that is not listed.
	/// </summary>
	enum objecttype{
		panel,
		card,
		grid,
		select,
		info,
		panel2,
		btns,
		back,
		home,
		btn1,
		btn2,
		title,
		DialogWindowPrefab,
		SortScrollPrefab,
		SortButtonPrefab,
		FilterScrollPrefab,
		FilterTogglePrefab,
		NormalCardDetailPrefab,
		CardUpPrefab,
		LabelTitle,
		LabelNum
	}
	public int newMax;
	public int pickupMax;
	public GameObject panel;
	public GameObject card;
	public GameObject select;
	/// <summary>
	/// Sets both the number of slots in collect and the cap on picks.
	/// </summary>
	public int max_select = 15;
	/// <summary>
	/// callActive sets this back to true every time, so setting it false skips exactly one reset.
	/// </summary>
	public bool isResetable = true;
	public List<MemberObject.UIPartsController> panels = new List<MemberObject.UIPartsController>();
	public List<CardObjGachaList> collect = new List<CardObjGachaList>();
	public List<GameObject> selectmarks = new List<GameObject>();
	/// <summary>
	/// Counts filled slots only; for example, slots [A, null, B] give 2.
	/// </summary>
	public int now_count{
		get{
			return collect.Where(c=>c!=null).Count();
		}
	}
	/// <summary>
	/// Returns the first controller with that name. When none matches, it returns a new empty
	/// controller instead of null, so callers get a null gameObject rather than an exception.
	/// </summary>
	MemberObject.UIPartsController getController(string name){
		MemberObject.UIPartsController[] contras = panels.Where(c=>c.name==name).ToArray();
		return contras.Length > 0 ? contras[0] : new MemberObject.UIPartsController();
	}
	void Attach(VALVORIASendMessageTelegram args){
		MemberObject.UIPartsController uip = null;
		// A name that is not listed throws here, before anything is registered.
		switch((objecttype)System.Enum.Parse(typeof(objecttype),args.Parameter.Trim())){
		case objecttype.panel:
			uip = new MemberObject.SelectPanel();
			panel = args.gameObject;
			break;
		case objecttype.card:
			uip = new MemberObject.ItemBase();
			card = args.gameObject;
			break;
		case objecttype.grid:
			uip = new MemberObject.TargetGrid();
			break;
		case objecttype.select:
			uip = new MemberObject.Selected();
			select = args.gameObject;
			select.SetActive(false);
			break;
		case objecttype.info:
			uip = new MemberObject.InfoLabel();
			break;
		case objecttype.btns:
			uip = new MemberObject.Btns();
			break;
		case objecttype.panel2:
		case objecttype.back:
		case objecttype.home:
		case objecttype.btn1:
		case objecttype.btn2:
		case objecttype.title:
		case objecttype.LabelTitle:
		case objecttype.LabelNum:
			uip = new MemberObject.UIPartsController();
			break;
		case objecttype.DialogWindowPrefab:
		case objecttype.SortScrollPrefab:
		case objecttype.SortButtonPrefab:
		case objecttype.FilterScrollPrefab:
		case objecttype.FilterTogglePrefab:
			uip = new MemberObject.UIPartsController();
			break;
		case objecttype.NormalCardDetailPrefab:
			uip = new MemberObject.CardDetail();
			break;
		case objecttype.CardUpPrefab:
			uip = new MemberObject.CardUp();
			break;
		}
		// Every named value has a case, so uip stays null only when Parse accepts a numeric string
		// outside the named values.
		if(uip!=null){
			// The name and object are set and the controller is added to panels before Execute, so
			// Execute can already find it through getController. Duplicate names are all kept, and
			// lookups return the first.
			uip.gameObject = args.gameObject;
			uip.name = args.Parameter.Trim();
			panels.Add(uip);
			uip.Execute();
		}
	}

	public void callActive()
	{
		if(isResetable)
		{
			ResetCollect();
		}
		isResetable = true;
	}

	public void callNonActive()
	{
		OnBackButtonFromDetail();
	}

	/// <summary>
	/// Returns the first slot holding a card with the same chara_id, or -1; empty slots are
	/// skipped.
	/// </summary>
	private int isSameCharacter(UICardControll ui)
	{
		for (int i = 0; i < collect.Count; ++i)
		{
			if (null != collect[i] && collect[i].monsterJoin.mst.chara_id == ui.monsterJoin.mst.chara_id)
			{
				return i;
			}
		}
		return -1;
	}

	private void OnCardClick(CardObjGachaList cd)
	{
		if(cd.selectindex==0)
		{
			// Pads the slot list on the first pick only; ResetCollect keeps its length, so it is
			// not padded again afterwards.
			if(collect.Count==0){
				for (;;) {
					if(collect.Count>=max_select)break;
					collect.Add(null);
				}
			}
			// Fills the first empty slot; for example, [A, B, null] puts cd at index 2 with
			// selectindex 3. When all slots are full, nothing changes and the card stays unpicked.
			for (int i = 0; i< max_select; ++i)
			{
				if( null == collect[i]){
					collect[i] = cd;
					cd.selectindex = i+1;
					updateInfoLabel();
					break;
				}
			}
		}
		else
		{
			// Removal first clears the card's own slot, then rebuilds the list with the remaining
			// picks moved to the front.
			collect[cd.selectindex-1]=null;
			cd.selectindex=0;
			updateInfoLabel();
			List<CardObjGachaList> collect_tmp= new List<CardObjGachaList>();
			for(;;){
				if(collect_tmp.Count>=max_select)break;
				collect_tmp.Add(null);
			}
			// Example: removing B from [A, B, C] leaves [A, null, C], which becomes [A, C, null,
			// ...] with A=1 and C=2.
			int index_tmp=0;
			foreach(CardObjGachaList card_tmp in collect)
			{
				if(card_tmp!=null)
				{
					collect_tmp[index_tmp] = card_tmp;
					collect_tmp[index_tmp].selectindex=0;
					collect_tmp[index_tmp].selectindex=index_tmp+1;
					index_tmp++;
				}
			}
			collect=collect_tmp;
		}
	}

	private void OnCardLongPress(UICardControll uiCardCtr)
	{
	}

	private void OnBackButtonFromDetail()
	{
		MemberObject.SelectPanel sPanel = getController(objecttype.panel.ToString()) as MemberObject.SelectPanel;
		if(sPanel!=null)
		{
		}
	}

	void updateInfoLabel(){
	}
	/// <summary>
	/// Clears selectindex on each picked card and empties every slot while keeping the list length.
	/// </summary>
	public void ResetCollect(){
		collect.ForEach(c=>{
			if(c!=null)c.selectindex=0;
		});
		for (int i = 0; i<collect.Count; i++) {
			collect[i] = null;
		}
		updateInfoLabel();
	}
	/// <summary>
	/// An unknown name gives null, because getController returns an empty controller.
	/// </summary>
	public GameObject  getControllerName(string aName){
		MemberObject.UIPartsController _uip = getController (aName);
		return _uip==null? null : _uip.gameObject;
	}
}
