/*
 * Shows a tips window during loading and swaps in a random tip text at a fixed interval. Parts of
 * the window register through Attach messages. The static setActive runs a request coroutine on
 * the background frame, which waits until the window, background and label are all bound before
 * showing or hiding. Showing starts a loop that picks a tip from LoadJsons_TipsData, filtered by
 * type and current quest, and hides the window when none qualifies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DialogTipsController : DialogController {
	private static DialogTipsController instance = null;
	private enum ObjectTypes{
		None
			,Window
				,Bg
				,Label
	}

	[SerializeField]private bool lastSwtich = true;
	public TipsData.typeCode current_tips;

	public static float[] tween_movetime	= new float[]{ .3f,.3f };
	public static float[] tween_alpha		= new float[]{ 1,0 };
	public static Vector3[] tween_scale		= new Vector3[]{ Vector3.one,Vector3.one };
	public static Vector3[] pos				= new Vector3[]{ Vector3.zero,Vector3.zero };
	public static iTween.EaseType[] tween_type = new iTween.EaseType[]{ iTween.EaseType.easeOutQuad,iTween.EaseType.easeInQuad };

	public static DialogTipsController getInstance() { return instance;}

	void Awake(){
		instance = this;
	}
	void Initialize(){
		hidden();
	}
	public void hidden(){
		NGUIUtil_TweenController.Begin( instance.Hidden(), string.Empty );
	}

	[SerializeField]private UILabel label = null;
	[SerializeField] private UIPanel bg = null;
	[SerializeField] private UIPanel panel = null;

	public static QuestInfo questInfo;

	private void Attach(VALVORIASendMessageTelegram args){
		// The message parameter must name an ObjectTypes member; Enum.Parse throws on any other
		// text. Binding the label also requests a hide.
		var code = (ObjectTypes)System.Enum.Parse(typeof(ObjectTypes),args.Parameter.Trim());
		switch(code){
		case ObjectTypes.Window:
			panel = args.gameObject.GetComponentInChildren<UIPanel>();
			panel.alpha = 0;
			break;
		case ObjectTypes.Bg:
			bg = args.gameObject.GetComponentInChildren<UIPanel>();
			bg.alpha = 0;
			break;
		case ObjectTypes.Label:
			label = args.gameObject.GetComponentInChildren<UILabel>();
			setActive(false,TipsData.typeCode.none);
			break;
		}
	}

	private static string message(){
		// Each of a tip's map, part and quest ids is a wildcard when empty or when it parses to
		// zero or less; otherwise it must equal the current quest's. With no questInfo, every tip
		// matches. A non-numeric, nonempty id makes int.Parse throw.
		System.Func<TipsData,bool> isQuestMatch = (c)=>
			questInfo != null ? (
				( string.IsNullOrEmpty(c.mapId)  || int.Parse(c.mapId) <= 0  || c.mapId  == questInfo.mapId )
				&& ( string.IsNullOrEmpty(c.partId) || int.Parse(c.partId) <= 0 || c.partId == questInfo.partId )
				&& ( string.IsNullOrEmpty(c.questId) || int.Parse(c.questId) <= 0 || c.questId == questInfo.questId )
			):true;

		// When the current type is not in notuse_key_at_all, the second condition is true for
		// every tip, so any tip qualifies; otherwise only tips of that type that match the quest
		// do.
		TipsData[] tips_collection
			= (from c in LoadJsons_TipsData.tips where
				  ( c.Value.getTypeCode == instance.current_tips && isQuestMatch(c.Value) ) 
			   || (DevelopPlayerSettings.instance.tipsSetting.notuse_key_at_all.Where((k)=>(k==instance.current_tips)).Count()==0)
			   select c.Value).ToArray();
		if( tips_collection.Length > 0 ){
			// Random.Range with int bounds excludes the upper bound, so the index stays within the
			// array.
			int index = UnityEngine.Random.Range(0,tips_collection.Length);
			Debug.Log("<color=#fff000>TipsData </color> : {0}, {1}, {2}",instance.current_tips,tips_collection[index].type,tips_collection[index].text);
			return tips_collection[index].text;
		}
		return null;
	}
	
	public static void setActive( bool bl , TipsData.typeCode type){
		Debug.Log("1. tips request @ {0}, {1}",bl,type);
		if( LocationEntityBase<BackGroundFrame>.getInstance()==null ){
			return ;
		}
		// A none request is dropped while another request is still pending; any other request
		// stops the pending one and replaces it.
		if( (int)type == (int)TipsData.typeCode.none && currentcoroutine!=null ){
			Debug.Log("999. dont stop. ..now working");
			return ;
		}

		if( currentcoroutine!=null ){
			LocationEntityBase<BackGroundFrame>.getInstance().StopCoroutine(currentcoroutine);
		}
		currentcoroutine = null;
		// Run on the background frame so the request proceeds even while this dialog object is
		// inactive.
		currentcoroutine = LocationEntityBase<BackGroundFrame>.getInstance().StartCoroutine( request(bl,type) );
	}
	private static UnityEngine.Coroutine currentcoroutine = null;

	[SerializeField] private float changetime = 0;
	private static IEnumerator request( bool bl , TipsData.typeCode type){
		// Waits each frame until the instance and all three parts have been attached.
		while( instance==null || !instance.panel || !instance.bg || !instance.label ){ yield return true; }
		Debug.Log("2. tips request @ {0}, {1}",bl,type);
		instance.current_tips = type;
		// The tween plays only on an actual change; the object is activated first so the tween and
		// the message coroutine can run on it.
		if( instance.lastSwtich!=bl ){
			instance.gameObject.SetActive(true);
			LocationEntityBase<BackGroundFrame>.getInstance().StartCoroutine( instance.Play(bl ? instance.Enable() : instance.Disable() , bl ) );
		}

		if( bl && instance.lastSwtich!=bl && instance.label!=null ){
			instance.StartCoroutine(changeMessage());
		}
		instance.bg.alpha =  bl ? 1 : 0;
		instance.lastSwtich = bl;
		currentcoroutine = null;
	}

	private static IEnumerator changeMessage(){
		while(true){
			string message_data = message();
			if( string.IsNullOrEmpty(message_data) ){
				setActive(false,TipsData.typeCode.none);
				yield break;
			}
			instance.label.text = message_data;
			instance.changetime = LoaderSetting.instance.DOWNLOAD_TIPS_INTERVAL;
			// Counts the LoaderSetting interval down by frame time before picking the next tip.
			while( (instance.changetime -= Time.deltaTime) > 0 ){ yield return true; }
		}
	}

	protected override System.Collections.IEnumerator Play( NGUIUtil_TweenController.Setting setting, bool tomasking = false ){
		Debug.Log("play tips \n{0}\n{1}",LoadUri.getUriName(this.transform),tomasking);
		// tomasking carries the show flag from request, so after a hide tween the object is
		// deactivated.
		CallbackAction = ()=>{
			if( !tomasking ){
				instance.gameObject.SetActive(false);
			}
		};
		NGUIUtil_TweenController.Begin(setting,"OnPlayCallBack");
		yield break;
	}
	public GameObject tween_target{ get; set; }
	public System.Action CallbackAction{ get; set; }

	/// <summary>
	/// Runs the stored callback once and clears it; an exception is logged with the dialog target.
	/// </summary>
	private void OnPlayCallBack(){
		try{
			if( CallbackAction!=null ){ CallbackAction(); }
			CallbackAction = null;
		}
		catch(Exception e){
			var setting = GetSetting(0);
			Debug.LogError("Exception!\n----------------------\n{0}\n----------------------\n{1}",setting.target,e);
		}
	}

	/// <summary>
	/// The index selects an entry from the two-element static tween tables; any other index throws.
	/// </summary>
	protected override DialogSetting GetSetting( int index ){
		DialogSetting setting = new DialogSetting();
		setting.target = this.gameObject;
		setting.alpha_target = panel.gameObject;
		setting.tween_movetime = tween_movetime[index];
		setting.tween_scale = tween_scale[index];
		setting.tween_alpha = tween_alpha[index];
		setting.pos = pos[index];
		setting.tween_type = tween_type[index];
		return setting;
	}
}
