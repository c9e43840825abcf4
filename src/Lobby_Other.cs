/*
 * Lobby_Other gives its base class a lazily created LSUser_LobbyOther, whose List returns two
 * loader types, LoadJsons_LobbyOtherHint and LoadJsons_LobbyOtherMenus; the class also holds a
 * public list of menu items.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Lobby_Other : Lobby_Basic< Lobby_Other >
{
	protected override ILoadStreamUserCollection< Lobby_Other > getLSUserCollectionClass()
	{
		return collection as ILoadStreamUserCollection< Lobby_Other >;
	}

	private object _collection = null;
	private object collection
	{
		get
		{
			// Built on first access and then cached, with gameObject taken from getInstance() at
			// that moment; later reads return the same object.
			return _collection ??
			       (_collection = new LSUser_LobbyOther< Lobby_Other >() { gameObject = getInstance().gameObject });
		}
	}
    public List< LobbyOtherMenuItem > menus = new List<LobbyOtherMenuItem>();

}

public class LSUser_LobbyOther<T> : ILoadStreamUserCollection< T >
{
	public override Type[] List()
	{
		return new Type[]
		{
                   typeof( LoadJsons_LobbyOtherHint ),
                   typeof( LoadJsons_LobbyOtherMenus ),
		};
	}
}

// EOF
