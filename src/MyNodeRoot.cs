using UnityEngine;
using System.Collections.Generic;
using System.Linq;
/// <summary>
/// NodeRootは今後Nodeで埋めるためNodeに必ずつける。
/// </summary>
public class MyNodeRoot : MonoBehaviour
{
	/// <summary>
	/// NodeRoot配下の全てのNodeのリストを保持する。
	/// </summary>
	private List<MyNode> mNodeList = new List<MyNode>();

	/// <summary>
	/// mNodeListをreturn
	/// </summary>
	/// <returns></returns>
	public List<MyNode> GetNodeList()
	{
		// Returns the live list, not a copy.
		return mNodeList;
	}


	private void Awake()
	{
		mNodeList.Clear();
	}

	/// <summary>
	/// teleport用の親を生成するためにNodeRoot配下の全子オブジェクトを取得。
	/// </summary>
	public void GetChildNode()
	{
		// Replaces the list with every MyNode under this object. The list stays empty until this
		// is called.
		MyNode[] pnode = GetComponentsInChildren<MyNode>();
		mNodeList = pnode.ToList();
	}
}
