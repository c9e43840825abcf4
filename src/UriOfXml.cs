/*
 * Pairs an XML path with a node name and offers a static table of such pairs.
 */
using System.Collections.Generic;

public class Xmlset{
	public string path;
	public string node;
}
/// <summary>
/// フォルダの住所録を貸し出す、おもに辞書君
/// </summary> 
public class UriOfXml{
	/// <summary>
	/// Each read builds and returns a new, empty dictionary.
	/// </summary>
	public static Dictionary<string, Xmlset> uris{
		get{
			return new Dictionary<string, Xmlset>();}
	}
}
