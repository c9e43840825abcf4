/*
 * Describes one asset bundle entry in two forms. ABundleListSerialFormat is the
 * XML-attribute-mapped list record, and ABSettingFormat extends it with CRCs, client version and a
 * timestamp. ABSettingFormat is the record kept through SaveGameList with ABSettingSaveJsonData as
 * its container. Set copies an ABundleHundler into a settings record by filling the derived
 * fields, then the base ones, and then stamping the current client version and local time.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

/// <summary>
/// 保存用の基本構造体
/// </summary>
public class ABSettingSaveJsonData : SaveJsonData
{
	/// <summary>constructor</summary>
	public ABSettingSaveJsonData() : base()
	{
	}
}

/// <summary>
/// Every field is mapped to an XML attribute, so an XmlSerializer writes one flat element per
/// bundle. It keeps a separate full CRC and contents-only CRC for each of the WebPlayer, Android
/// and iPhone builds.
/// </summary>
public class ABundleListSerialFormat
{
	/// <summary>コンテナバージョン</summary>
	[XmlAttribute("contains_version")]
	public int contains_version = 1;//Root
	/// <summary>waffルートのapsb名</summary>
	[XmlAttribute("value")]
	public string name;//name
	/// <summary>バージョン</summary>
	[XmlAttribute("version")]
	public Int64 version;//ver
	/// <summary>WebePlayer版のCRC</summary>
	[XmlAttribute("CRC_WebPlayer")]
	public UInt32 CRC_WebPlayer;
	/// <summary>WebePlayer版のコンテンツのみCRC</summary>
	[XmlAttribute("CONTENTS_CRC_WebPlayer")]
	public UInt32 CONTENTS_CRC_WebPlayer;
	/// <summary>Android版のCRC</summary>
	[XmlAttribute("CRC_Android")]
	public UInt32 CRC_Android;
	/// <summary>Android版のコンテンツのみCRC</summary>
	[XmlAttribute("CONTENTS_CRC_Android")]
	public UInt32 CONTENTS_CRC_Android;
	/// <summary>iPhone版のCRC</summary>
	[XmlAttribute("CRC_iPhone")]
	public UInt32 CRC_iPhone;
	/// <summary>iPhone版のコンテンツのみCRC</summary>
	[XmlAttribute("CONTENTS_CRC_iPhone")]
	public UInt32 CONTENTS_CRC_iPhone;
	/// <summary>開放しないアセットバンドル</summary>
	[XmlAttribute("dontUnload")]
	public bool dontUnload;
	/// <summary>カテゴリ</summary>
	[XmlAttribute("category")]
	public string category;
	/// <summary>内蔵フラグ</summary>
	[XmlAttribute("builtin")]
	public bool builtin;
	/// <summary>一度だけダウンロードする</summary>
	[XmlAttribute("onetime")]
	public bool onetime;
	/// <summary>ダウンロードタイプ</summary>
	[XmlAttribute("readtype")]
	public string readtype;
	/// <summary>リビジョン</summary>
	[XmlAttribute("revision")]
	public string revision;
	/// <summary>再起動するか</summary>
	[XmlAttribute("reboot")]
	public bool reboot;

	/// <summary>constructor</summary>
	public ABundleListSerialFormat(){}
	
	/// <summary>
	/// shallow copy
	/// </summary>
	public ABundleListSerialFormat Set(ABundleListSerialFormat s)
	{
		// Copies every serialized field from s onto this instance, the CRCs included, and returns
		// this so the call can be chained. The string fields end up referring to the same string
		// objects as in s.
		name = s.name;
		version = s.version;
		contains_version = s.contains_version;
		dontUnload = s.dontUnload;
		category = s.category;
		builtin = s.builtin;
		onetime = s.onetime;
		readtype = s.readtype;
		revision = s.revision;
		reboot = s.reboot;

		CRC_WebPlayer = s.CRC_WebPlayer;
		CONTENTS_CRC_WebPlayer = s.CONTENTS_CRC_WebPlayer;
		CRC_Android = s.CRC_Android;
		CONTENTS_CRC_Android = s.CONTENTS_CRC_Android;
		CRC_iPhone = s.CRC_iPhone;
		CONTENTS_CRC_iPhone = s.CONTENTS_CRC_iPhone;
		return this;
	}
}

/// <summary>
/// Fields added here carry no XmlAttribute, so an XmlSerializer would write them as child elements
/// rather than attributes.
/// </summary>
public class ABSettingFormat : ABundleListSerialFormat
{
	/// <summary>ABMax版のCRC</summary>
	public uint crc;
	/// <summary>ABMax版のコンテンツのみCRC</summary>
	public uint contents_crc;
	/// <summary>クライアントバージョン</summary>
	public string clientVersion;
	/// <summary>更新日時</summary>
	public string data;

	/// <summary>作成される場所を取得します</summary>
	public LoadAssetBundle.CreateFrom createfrom { get { return string.IsNullOrEmpty(readtype) ? LoadAssetBundle.usingCreateFromType : (LoadAssetBundle.CreateFrom)Enum.Parse(typeof(LoadAssetBundle.CreateFrom), readtype); } }

	/// <summary>constructor</summary>
	public ABSettingFormat(){}

	/// <summary>
	/// Passing s to base.Set means ABundleHundler derives from ABundleListSerialFormat. crc and
	/// contents_crc come from s, and clientVersion and data are not copied from it. data holds
	/// DateTime.Now formatted by the current culture, so its text layout varies between devices.
	/// </summary>
	public ABSettingFormat Set(ABundleHundler s)
	{
		crc = s.crc;
		contents_crc = s.contents_crc;
		base.Set(s);
		clientVersion = LoaderSetting.instance.bundleVersion;
		data = DateTime.Now.ToString();
		return this;
	}

	/// <summary>override</summary>
	public override String ToString()
	{
		// Prints only a subset of fields, and the per-platform CRCs, readtype, revision and reboot
		// are left out. For example, name "a", version 3, contains_version 1 and crc 10 give a
		// line starting "name:a / version:3 /contains_version:1 /crc:10 /".
		return string.Format
		(
			"name:{0} / version:{1} /contains_version:{2} /crc:{3} /contents_crc:{4} /builtin:{5} /category:{6} /onetime:{7} /",
			name,
			version,
			contains_version,
			crc,
			contents_crc,
			builtin,
			category,
			onetime
		);
	}
}
