/*
 * Looks up display text in XML message tables. Each table wraps an XML config loaded by category
 * name. The Messages singleton caches one table per name and creates a Japanese table on the first
 * request. The static get methods choose the table from the location of the caller's transform and
 * format the text found with the given arguments. A key is either an explicit index string or the
 * calling method's type and name, read from the stack trace.
 */
using UnityEngine;

using System.Collections.Generic;


using xmlFct = System.Security.SecurityElement;
using System.Reflection;
using System.Diagnostics;





/// <summary>
/// ILanguage の インターフェイス アダプタ
/// IMのみの場合、Set関数でリソースを読み込む場合がある
/// </summary>
public abstract class ILanguage
{
    public string category;
    public string filename;

    /// <summary>
    /// Message_ja.get returns this on any failure, and Messages.isError compares against it to spot
    /// such results.
    /// </summary>
    public string error_string = ",,,,,,,,,,";

	public abstract string get ( string index );
	public abstract bool isLoaded ();

	public abstract void Destroy ();
}



/// <summary>
/// Message.xml
/// 日本語版
/// カテゴリ1が名前空間で、カテゴリ２が Message Assetという親子になっている
/// </summary>
public class Message_ja : ILanguage
{
    /// <summary>
    /// アセットからカテゴリと同名のものをロードする
    /// </summary>
    public Message_ja ( string c )
	{
		// Loading starts in the constructor, so text is available only once isLoaded turns true.
		// Calling get before then logs a warning and returns error_string.
		category = c;

		filename = LoaderSetting_Method.getApiPath( category, LoadXmls_Messages.mytype );

		instance = LoaderAttatch.setConfig<LoadXmls_Messages>( filename )as  LoadXmls_Messages;

		instance.Load( c );
	}

	LoadXmls_Messages instance{ get; set; }


	public override bool isLoaded()
	{
		return instance.isLoaded();
	}



    public override string get ( string index )
	{
		var wf = error_string;

		try
		{
			if( instance.isLoaded() )
			{
				// Takes the inner text of the first node that matches the path LoadUri builds from
				// index. With no match, it falls through to the warning and error_string.
				var nodes = instance.data.SelectNodes( LoadUri.getSelectNodeString( index ) );

				if( nodes != null && nodes.Count > 0 ) return nodes.Item( 0 ).InnerText;
			}

			Debug.LogWarning( "Message is not Loaded!   ...{0}, {1}, {2}, {3}, {4}", isLoaded(), instance, category, index, LoadUri.getSelectNodeString( index ) );

			return wf;
		} 
		catch( System.Exception e )
		{
			Debug.LogWarning( "Exception!   *******\n..{0}, {1}, {2}, {3}, {4}\n\n{5}", isLoaded(), instance, category, index, LoadUri.getSelectNodeString( index ), e.ToString() );

			return wf;
		}
	}

	public override void Destroy()
	{
		// Uses Unity's object bool check, so a missing or destroyed config is skipped.
		if( instance ){
			GameObject.Destroy( instance.gameObject );
		}
	}
}


public class Message_jaAdv : ILanguage
{
    /// <summary>
    /// アセットからカテゴリと同名のものをロードする
    /// </summary>
    public Message_jaAdv ( VSequence c )
	{
		// Event ids at or above the event zone use the event name format. Both formats take the
		// sequence's type name and its id.
		if( c.eventid >= VSequence.event_eventid_zone )
		{
			category =string.Format( VSequence.event_name_format, c.GetType().ToString() ,c.eventid );
		}
		else
		{
			category =string.Format( VSequence.name_format, c.GetType().ToString() ,c.eventid );
		}

		filename = LoaderSetting_Method.getApiPath( category, LoadXmls_VSequenceMessages.mytype );

		instance = LoaderAttatch.setConfig<LoadXmls_VSequenceMessages>( filename ) as LoadXmls_VSequenceMessages;
		instance.Load( category );
	}

	LoadXmls_VSequenceMessages instance{ get; set; }

	public override bool isLoaded()
	{
		return instance.isLoaded();
	}
	
    public override string get ( string index )
	{
		try
		{
			if( instance.isLoaded() )
			{
				var nodes = instance.data.SelectNodes( LoadUri.getSelectNodeString( index ) );
				// A missing node makes this throw. The exception is caught below, so both failure
				// paths return an empty string.
				return nodes.Item( 0 ).InnerText;
			}

			Debug.LogWarning( "is not Loaded!   ...{0}, {1}, {2}, {3}, {4}", isLoaded(), instance, category, index, LoadUri.getSelectNodeString( index ) );
			
			return string.Empty;
		} 
		catch( System.Exception )
		{
            Debug.LogWarning( "Exception!   *******\n..{0}, {1}, {2}, {3}, {4}", isLoaded(), instance, category, index, LoadUri.getSelectNodeString( index ) );

			return string.Empty;
		}
	}

	public override void Destroy()
	{
		GameObject.Destroy( instance.gameObject );
	}
}




/// <summary>
/// メッセージの動的掌握クラス
/// </summary>
public class Messages : Singleton<Messages>
{
	static readonly string COMMON = "BackGroundFrame";


	public static string get ( Transform current_location_transform, params object[] args )
	{
		Debug.LogError( "! this message get method is not work in ios 64bit");

		// Frame 1 is the method that called get. Its declaring type and name become the key, in
		// the form "Type.Method".
		var c = new StackTrace( true );
		var m = c.GetFrame( 1 ).GetMethod();

		return string.Format( get_from_frame_methodbase( current_location_transform, m ), args );
	}

	public static string get ( Transform current_location_transform, int index,params object[] args )
	{
		Debug.LogError( "! this message get method is not work in ios 64bit");

		var c = new StackTrace( true );
		// index skips further frames: 0 gives the direct caller, and 1 gives the caller's caller.
		var m = c.GetFrame( index + 1 ).GetMethod();

		return string.Format( get_from_frame_methodbase( current_location_transform, m ), args );
	}

	public static string get ( Transform current_location_transform, string index, params object[] args )
	{

		try
		{
			// With null args, the raw text is returned. If formatting throws, for example on
			// braces with no matching argument, the error is logged and the raw text is returned.
			return args == null ? get_from_index_name( current_location_transform, index ) : string.Format( get_from_index_name( current_location_transform, index ), args );
		}
		catch( System.Exception e )
		{
			Debug.LogError( e );

			return get_from_index_name( current_location_transform, index );
		}

	}

	public static bool isError( Transform current_location_transform, string s )
	{
		// Looks up the table for this transform's location, which creates that table if it is not
		// cached yet.
		return table( LoadUri.getUriParent( current_location_transform ) ).error_string == s;
	}

	public static ILanguage table()
	{
		return table( COMMON );
	}

	public static ILanguage table ( string name )
	{
		return Singleton<Messages>.GetInstance().getTable( name );
	}

	public static bool isLoaded( string name )
	{
		return Singleton<Messages>.GetInstance().getTable( name ).isLoaded();
	}

	static string get_from_index_name( Transform current_location_transform, string name )
	{
		string t;
		try
		{
			// Any exception here, including Trim on a null text, gives "..." instead.
			t = table( LoadUri.getUriParent( current_location_transform ) ).get( name ).Trim();
		}
		catch( System.Exception e )
		{
			Debug.LogError( "Exception! *******************\n{0}", e );
			t = "...";
		}

		return t;
	}

	static string get_from_frame_methodbase( Transform current_location_transform, MethodBase method )
	{
		return get_from_index_name( current_location_transform, setMessageIndexFormat( method ) );
	}

	static string setMessageIndexFormat( MethodBase r )
	{
		return string.Format( "{0}.{1}", r.DeclaringType.ToString(), r.Name );
	}



	Dictionary<string, ILanguage> message_tables = new Dictionary<string, ILanguage>();


	ILanguage getTable( string name )
	{
		// Creates a Message_ja per name on first use and reuses it afterwards. A setTable call for
		// the same name takes effect only if it comes before the first lookup.
		if( !message_tables.ContainsKey( name ) )
		{
			message_tables.Add( name, new Message_ja( name ) );
		}
		
		return message_tables[ name ];
	}

	public static void setTable( string name, ILanguage instance )
	{
		// If the name is already cached, the existing entry stays and the given instance is
		// ignored.
		if( !Singleton<Messages>.GetInstance().message_tables.ContainsKey( name ) )
		{
			Singleton<Messages>.GetInstance().message_tables.Add( name, instance );
		}
	}

	public static void Remove( string name )
	{
		// Destroys the table's loaded asset before dropping the entry, so the next lookup for that
		// name loads it again.
		if( Singleton<Messages>.GetInstance().message_tables.ContainsKey( name ) )
		{
			Singleton<Messages>.GetInstance().message_tables[ name ].Destroy();
			Singleton<Messages> .GetInstance().message_tables.Remove( name );
		}
	}
}
