/*
 * Shows a single card in a large view with a back button and an optional character-sound button.
 * On initialisation it hides unrelated parts of the UI, attaches a large-card controller with
 * swipe rotation, hides itself and registers with a parent through a SetGachaCardInfo message.
 * SetMonsterJoin then feeds the card data into the large view and shows the sound button only when
 * sound data exists for that card.
 */
using UnityEngine;

public class GachaCardInfo : UIControllBase {

	protected UIButton btn_sound;
	protected UIButton btn_back;

	[SerializeField]
	private CharacterSound charactersound = null;

	private MonsterJoin	_monsterJoin;
	private UICardControllBig card_big;

	/// <summary>
	/// 外部情報更新
	/// </summary>
	/// <param name="mj"></param>

	public void SetMonsterJoin(MonsterJoin mj)
	{
		_monsterJoin = mj;

		if (card_big) {
			card_big.monsterJoin = _monsterJoin;
		}

		if(btn_sound)
		{
			// Looked up again on each call, so a card without sound data hides a button left
			// visible by the previous card.
			charactersound = LoadJsons_CharacterSound.GetCharacterSound(_monsterJoin);
			btn_sound.gameObject.SetActive(charactersound != null);
		}

	}

	protected virtual void OnBackButton(){
		// Sent up the hierarchy, so whichever parent handles OnGachaCardInfoBack decides what
		// going back does; subclasses can override this.
		SendMessageUpwards ("OnGachaCardInfoBack");
	}

	protected override void awakeControll()
	{
		base.awakeControll ();
		
		btn_back  = getWidgetContainer<UIButton> ("btn_back");
		if( btn_back != null ){
			AddEventTrigger(btn_back.gameObject, this, "OnBackButton", "onClick");
		}

		Transform buttons = findTransform("buttons" );
		if( buttons != null ){
			NGUITools.SetActive(buttons.gameObject, false);
		}

		Transform anchor_home = findTransform("Anchor_home");
		if (anchor_home != null) {
			NGUITools.SetActive(anchor_home.gameObject, false);
		}

		Transform favorites_btn = findTransform("favorites_btn");
		if(favorites_btn != null){
			NGUITools.SetActive(favorites_btn.gameObject, false);
		}

		// This local shadows the card_big field; this.card_big below refers to the field.
		Transform card_big = findTransform("card_big");
		if( card_big != null )
		{
			this.card_big	= card_big.gameObject.AddComponent<UICardControllBig>();
			this.card_big.SetButtonMethod(this.gameObject, "OnCardButton", string.Empty);

			//////////////////////////////////
			// 横持ち回転
			//////////////////////////////////
			if ( this.card_big != null ) {
				// An existing rotation component is reused instead of a second one being added.
				BRINENEX_SwipeRotation swipe = this.card_big.GetComponent<BRINENEX_SwipeRotation>();
				if ( swipe == null ) {
					swipe = this.card_big.gameObject.AddComponent<BRINENEX_SwipeRotation>();
				}
				swipe.speed					= -1f;
				swipe.target_name			= "Y_null";
			}
		}

		btn_sound = getWidgetContainer<UIButton> ("btn_sound");
		if(btn_sound)
		{
			// Hidden until SetMonsterJoin finds sound data for the current card.
			btn_sound.gameObject.SetActive(false);
			AddEventTrigger(btn_sound.gameObject, this, "OnCharacterSoundButton", "onClick");
		}
		
		GameObject me =gameObject;
		NGUITools.SetActive(me, false);
		// The parent is handed this view while it is inactive.
		SendMessageUpwards("SetGachaCardInfo",this );
	}

	protected override void startControll()
	{
		base.startControll();
	}

	protected override void updateControll()
	{
		base.updateControll();

	}

	protected override void destroyControll()
	{
		base.destroyControll();

	}



	/// <summary>
	/// キャラクターのサウンド系ボタンが呼ばれた際に呼ばれる関数
	/// </summary>
	private void OnCharacterSoundButton()
	{
		// charactersound is non-null here because the button is only shown when it was found.
		DialogController.Show(Lobby.getInstance().transform, "NormalCardDetail.OnCharacterSoundButton", () =>
				{
				}, new object[] { charactersound.detail });
	}

}
