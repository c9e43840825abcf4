/*
 * Caches components of character objects in one static map, keyed first by GameObject and then by
 * component type name. The registered objects double as the recipient list for bulk messages.
 * GetTemp fills the map on demand, and the Remove methods and Reset prune it. Every instance
 * shares this map.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 必要なキャラ情報をキーでためておく
/// </summary>
public class ObjectCharacterTemp : MonoBehaviour
{
	static Dictionary<GameObject, Dictionary<string, Component>> m_temp = new Dictionary<GameObject, Dictionary<string, Component>>();

	void OnDestroy()
	{
		// Destroying any instance empties the cache for all of them.
		m_temp.Clear();
	}

	/// <summary>
	/// クリア
	/// </summary>
	public static void Reset()
	{
		m_temp.Clear();
	}

	/// <summary>
	/// 指定のキーを削除
	/// </summary>
	public static void RemoveTemp( GameObject obj )
	{
		if( obj != null && m_temp.ContainsKey( obj ) )
			m_temp.Remove( obj );
	}

	/// <summary>
	/// 指定のキーを削除
	/// </summary>
	public static void RemoveTemp<type>( GameObject obj )
	{
		// Only this type's entry is dropped. The GameObject stays registered even with an empty
		// inner map, so CheckTemp still returns true.
		if( m_temp.ContainsKey( obj ) == false )
			return;

		//キーを作成
		string key_str = typeof( type ).ToString();

		//オブジェクトからコンポーネント取得
		if( m_temp[obj].ContainsKey( key_str ) )
			m_temp[obj].Remove( key_str );

	}

	/// <summary>
	/// コンポーネント情報を取得
	/// </summary>
	public static type GetTemp<type>( GameObject obj ) where type : Component
	{
		type result = null;

		if( obj == null ) return result;

		//キーを作成
		string key_str = typeof( type ).ToString();

		// A lookup for Animator uses the key "UnityEngine.Animator". On a miss the object and its
		// children are searched, and only a non-null result is cached, so an absent component is
		// searched for again on every call.
		if( m_temp.ContainsKey( obj ) )
		{
			//キーが登録済みの場合はそのコンポーネントを返す
			if( m_temp[obj].ContainsKey( key_str ) )
			{
				result = m_temp[obj][key_str] as type;
			}
			else
			{
				//Tempに無い場合はオブジェクトから取得
				result = obj.GetComponentInChildren<type>();

				//キーとコンポーネントを情報を登録
				if( result != null )
					m_temp[obj].Add( key_str, result );
			}
		}
		else
		{
			//Tempに無い場合はオブジェクトから取得
			result = obj.GetComponentInChildren<type>();

			//キーとコンポーネントを情報を登録
			if( result != null )
			{
				// An object is registered only once a component is found on it, so a failed first
				// lookup keeps it out of GetTargetObject and the message sends.
				Dictionary<string, Component> _temp = new Dictionary<string, Component>();
				_temp.Add( key_str, result );
				m_temp.Add( obj, _temp );
			}
		}

		return result;
	}

	/// <summary>
	/// 情報を返す
	/// </summary>
	public static Dictionary<GameObject, Dictionary<string, Component>> GetAllTemp()
	{
		// Returns the live map rather than a copy, so any change a caller makes alters the cache.
		return m_temp;
	}

	/// <summary>
	/// センドメッセージを送る用の情報を返す
	/// </summary>
	public static GameObject[] GetTargetObject()
	{
		return GetTargetObject( null );
	}

	/// <summary>
	/// センドメッセージを送る用の情報を返す
	/// tagnameが指定されている時はtagでフィルタリング
	/// </summary>
	public static GameObject[] GetTargetObject( string tagname )
	{
		// Destroyed objects stay as keys until removed, but Unity's null comparison skips them. A
		// null or empty tagname returns every live key.
		List<GameObject> itemList = new List<GameObject>();

		//登録してるオブジェクト回す
		foreach( GameObject _obj in m_temp.Keys )
		{
			//NULL
			if( _obj == null )
				continue;

			//tagname指定時はtagチェック
			if( string.IsNullOrEmpty( tagname ) == false && _obj.tag.Equals( tagname ) == false )
				continue;

			itemList.Add( _obj );
		}
		return itemList.ToArray();
	}

	/// <summary>
	/// 指定のキャラが登録されているかチェック
	/// </summary>
	public static bool CheckTemp( GameObject obj )
	{
		return m_temp.ContainsKey( obj );
	}

	/// <summary>
	/// 一斉にメッセージ送信
	/// targetへgameobjectを渡した時はそのオブジェクトを除外して送信
	///UnityEngine.Object.SendMessagesやめてこちらで
	/// </summary>
	public static void CallSendMessage( string method, object option = null, GameObject target = null )
	{
		//登録してるオブジェクト回す
		foreach( var _obj in new List<GameObject>( m_temp.Keys ) )
		{
			//NULL
			if( _obj == null )
				continue;

			//個別メッセージ送信時はここで除外
			if( target != null && target.Equals( _obj ) )
				continue;

			//メッセージ送る
			if( option == null )
			{
				// Receivers may add or remove characters; the loop walks a copy of the keys.
				_obj.SendMessage( method, SendMessageOptions.DontRequireReceiver );
			}
			else
			{
				// When an option is given, it becomes the single argument of the receiving method.
				_obj.SendMessage( method, option, SendMessageOptions.DontRequireReceiver );
			}
		}
	}

	/// <summary>
	/// BroadCastで一斉にメッセージ送信
	/// UnityEngine.Object.SendMessagesやめてこちらで
	/// </summary>
	public static void CallBroadcastMessage( string method, object option = null, GameObject target = null )
	{
		//登録してるオブジェクト回す
		foreach( var _obj in new List<GameObject>( m_temp.Keys ) )
		{
			//NULL
			if( _obj == null )
				continue;

			//個別メッセージ送信時はここで除外
			if( target != null && target.Equals( _obj ) )
				continue;

			//メッセージ送る
			_obj.BroadcastMessage( method, option, SendMessageOptions.DontRequireReceiver );
		}
	}
}
