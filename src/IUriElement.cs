/*
 * Holds the settings of one element as properties. Some are plain and some are resolved when they
 * are read. The assetbundle, resource and SendMessage_Parameter getters pass their stored text
 * through getIncludeParameter. That method swaps a value of the form "#include_parameter#N" for
 * entry N of include_parameters, so one element can take values from its include. The include
 * string is read as "source@contentId", and include_source_name and include_content_id each return
 * one side of the '@'.
 */
using UnityEngine;
using System.Linq;
using System.Xml;
using System;

[System.Serializable]
public class IUriElement {
	string _assetbundle;
	string _resource;
	string _SendMessage_Parameter;
	/// <summary>
	/// Every new element starts with scale set to one and alpha set to 1; position and rotation
	/// stay at zero.
	/// </summary>
	public IUriElement(){
		scale = Vector3.one;
		alpha = 0.0f + 1.0f;	
	}

	public string assetbundle{
		get{return getIncludeParameter(_assetbundle);} 
		set{_assetbundle = value;} 
	}
	public string Component {get;set;}
	public string name {get;set;}
	public string resource{
		get{return getIncludeParameter(_resource);}
		set{_resource = value;} 
	}
	public bool isResources {get;set;}

	public string OnLoad {get;set;}

	public string instantiate {get;set;}
	public string find {get;set;}

	public string include {get;set;}
	public string include_source_name{
		get{
			if(LoaderSetting_Method.IS_RELEASE_BUNDLE){
				// In release-bundle mode only the last '/' segment of the part before '@' is kept.
				// For example, "dir/sub/file@3" gives "file", while the other branch gives
				// "dir/sub/file".
				string value = string.IsNullOrEmpty(include)?null:include.Split(new char[]{'@'})[0];
				return string.IsNullOrEmpty(value)?null:value.Split(new char[]{'/'}).Reverse().ToArray()[0];//ファイル名を返します
			}else{
				return string.IsNullOrEmpty(include)?null:include.Split(new char[]{'@'})[0];//ファイル名を返します
			}
		}
	}
	public string include_content_id{
		get{
			// Needs include to contain '@' when it is not empty, because the result is element [1]
			// of the split.
			return string.IsNullOrEmpty(include)?null:include.Split(new char[]{'@'})[1];
		}
	}
	//Include.nameとして渡すパラメータを指定できます
	//index番号での指定です。
	//#include_parameter#0 等
	public string include_parameter {get;set;}
	public string[] include_parameters {
		get {
			// Split keeps empty pieces, so "#a#b" gives ["", "a", "b"]. With that input, index 1
			// is "a".
			return string.IsNullOrEmpty(include_parameter)?
				new string[]{}
				: include_parameter.Split(new char[] { '#' })
			;
		}
	}
	public string material {get;set;}
	public string color {get;set;}
	public float Depth {get;set;}
	public float CameraSize {get;set;}

	public string Tag{get;set;}
	public string TagRecursive{get;set;}
	public string SetActive{get;set;}
	public string Layer{get;set;}


	public string Animation{get;set;}
	public string Animator{get;set;}

	public Vector3 position{get;set;}
	public Vector3 scale{get;set;}
	public Vector3 rotation{get;set;}
	public float alpha{get;set;}

	public string AudioSource{get;set;}
	public string AudioSource_loop{get;set;}
	public string AudioSource_channel {get;set;}

	public string SendMessage {get;set;}
	public string SendMessageUpwards{get;set;}
	public string BroadcastMessage{get;set;}
	public string SendMessage_Parameter{
		get{return getIncludeParameter(_SendMessage_Parameter);} 
		set{_SendMessage_Parameter = value;}
	}
	public string SendMessageValue {get;set;}
	public string SendMessage_Options{get;set;}
	//送信先
	public string SendMessage_Target {get;set;}
	public int    SendMessage_Target_Parent {get;set;}

	public bool Destroy {get;set;}

	//イメージなどを指定した順序で表示（主にサムネ一覧が動作）させる場合に感覚を空ける時間（１個ずつ表示される）
	public Vector3 interval {get;set;}

	[ToolDataAttribute(false,false, "")]
	public XmlElement childcontent {get;set;}

	//主に、パブリッシュセットアップで子要素の値を読み取った後に、親要素に値をセットする際に使用
	public bool SetElement {get;set;}

	//AssetBundle読み込み中の、ladingバーを表示しないように指定する
	public bool HiddenAssetBundleProgress {get;set;}

	//AssetBundleからPrefabを読み込んでいたらtrue
	//LPD継承AssetBundlePartsのIsVALVORIAFactoryAssetは、IncludeだけチェックしてAssetBundle(複数fire)はチェックしない
	public bool isVALVORIAFactoryAssetFromAssetBundle {get;set;}

	/// <summary>
	/// Resolves a value of the form "#include_parameter#N". For "#include_parameter# 1", the key is
	/// removed and the " 1" is trimmed and parsed to 1. If the number cannot be parsed, index stays
	/// 0. An index past the end of include_parameters returns null. Any other value is returned
	/// unchanged.
	/// </summary>
	protected string getIncludeParameter(string invalue){
		string includePamamKey = "#include_parameter#";
		if(
			!string.IsNullOrEmpty(invalue)
			&&invalue.StartsWith(includePamamKey)
		){
			int index;
			int.TryParse(invalue.Replace(includePamamKey, string.Empty).Trim(), out index);
			return 
				 include_parameters == null || include_parameters.Length <= index
				? null
				: include_parameters[index].Trim()
			;
		}else{
			return invalue;
		}
	}

}
