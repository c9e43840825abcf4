/*
 * Extends IUriElement with sequence-state, NGUI, audio, button and webview settings, most of them
 * plain strings. UIPanel_FadeTime reads the default from LoaderSetting until it is assigned. Clone
 * produces a shallow copy typed as UriElement.
 */
using UnityEngine;


[System.Serializable]
public class UriElementBase:IUriElement {
	//シーケンス：引渡し時の次の状態
	public string next_state	{get;set;}

	//シーケンス：追加引渡し時の現在の状態（通過のみしたい場合に指定する）
	public string additive_state{get;set;}
	public string additive_sequence{get;set;}

	//動作を加える追加プログラム
	public string decorat	{get;set;}

	public int    Debug		{get;set;}

	//NGUIパーツ
	//イメージを設置し(NGUI)、着色（としてはデフォルトを変更）する
	public string UISprite_Color	{get;set;}
	//表示する画像の指定(state/spritename.pngを指定してください)
	public string UISprite_Name	{get;set;}

	//ウェジット対応のためオブジェクトの設置座標を、背景かららの距離で測ることになる。
	public string UIWidget_Alpha {get;set;}
	public string UIWidget_Depth {get;set;}
	//描画基準位置
	public string UIWidget_Pivot	{get;set;}
	public string UIWidget_Dimentions {get;set;}

	public string UILabel {get;set;}
	public string UILabel_fontSize {get;set;}

	public string UIAnchor {get;set;}

	public string APEvent {get;set;}

	public string UIButton_ToggleChange	{get;set;}
	public string UIButtonMessage {get;set;}
	public string UIButtonMessage_Trigger {get;set;}
	public string UIButtonMessage_OpenURL {get;set;}

	public string Webview {get;set;}

	//テキストインプット時の送信メソッド名
	public string UIInput_methodName {get;set;}
	//ポップアップリスト選択時の送信メソッド名
	public string UIPopupList_methodName {get;set;}

	public string UIAnchor_PanelContainer {get;set;}

	//アンカー時のオフセット
	public Vector3 UIAnchor_relativeOffset {get;set;}
	public Vector3 UIAnchorOffset {get;set;}

	public string UIAnchor_RunOnlyOnce {get;set;}

	//レイアウトカメラ代わりに描画するカメラ
	public string UIAnchor_uiCamera {get;set;}

	//ボタン、イメージボタンを非表示する
	public string UIImageButton_isEnabled {get;set;}
	public string UIButton_isEnabled {get;set;}
	public string UIToggole_isEnabled {get;set;}

	//ボタン・イメージボタン集を自動レイアウトに指定する
	public string UIGrid_Arrangement {get;set;}
	public string UIGrid_Cell {get;set;}

	//たっぷ判定を付加する
	public string UIBoxCollider {get;set;}

	//UILocalize
	public string UILocalize {get;set;}

	//NGUI共通
	public string UIPanel_widgetsAreStatic {get;set;}

	//file_fade_out時にUIのフェードアウトをオンオフ定義する事ができる
	//file_fade_outではfalse
	public string UIPanel_Fadetype {get;set;}

	/// <summary>
	/// Tells "never assigned" apart from "assigned zero", so an explicit 0 still overrides the
	/// default.
	/// </summary>
	bool _UIPanel_FadeTime_Setd = false;

	float _UIPanel_FadeTime;
	public float UIPanel_FadeTime { //typeがfile_fade_in, file_fade_outの場合は基本これらを使用します、Nguiパネルにセットされたフェードタイムを上書きします
		get{
			// Until the setter runs, each read fetches LoaderSetting.instance again, so later
			// changes to the default are seen. This needs LoaderSetting.instance to be non-null.
			return (!_UIPanel_FadeTime_Setd)? _UIPanel_Fadetime_Const : _UIPanel_FadeTime;
		}
		set{
			_UIPanel_FadeTime = value;
			_UIPanel_FadeTime_Setd = true;
		}
	}
	float _UIPanel_Fadetime_Const{
		get{
			return LoaderSetting.instance.Ngui_UIPanel_FadeTime;//デフォルト値を取得する
		}
	}

	//UIシーケンスキャンセル時のフェードスピードを指定する
	public string  UIPanel_FadeStartTime	{get;set;}
	//UIシーケンスキャンセル時のフェードストップ指定をする
	public bool  UIPanel_FadeStop	{get;set;}

	//ローカル再生音
	public string UIPlaySound {get;set;}
	//追加読込の音の場合は一度は外さないと廃棄動作が証動しない
	public bool UIPlaySound_NotAttach {get;set;}

	//追加シーケンスの場合のロードキー
	public string UIPlaySound_assetbundle {get;set;}

	//浸透のロード時にノードを中止するキー指定
	public string VALVORIAStopNowLoadingKey {get;set;}

	public string ReqBGM {get;set;}
	public string ReqSE {get;set;}
	public string ReqSELoop {get;set;}
	public string ReqVoice {get;set;}
	/// <summary>
	/// A field rather than a property, and it defaults to true.
	/// </summary>
	public bool  ReqBGM_isLoop = true;
	public string ReqBGM_Intro {get;set;}
	public string StopAudio {get;set;}


	/// <summary>
	/// MemberwiseClone copies fields one level deep. Reference values such as the childcontent
	/// XmlElement are shared with the original, and private backing fields and the fade flag are
	/// copied too. The cast only succeeds when the runtime object is a UriElement; otherwise it
	/// throws InvalidCastException.
	/// </summary>
	public UriElement Clone(){
		return (UriElement)this.MemberwiseClone();
	}

}
