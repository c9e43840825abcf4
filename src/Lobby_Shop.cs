/*
 * Like Lobby_Other, the base class receives a lazily cached LSUser_LobbyShop, whose List returns
 * the shop setting and shop menu loader types.
 */
using System;
using System.Collections.Generic;
using System.Collections.Generic;

///<summary>
/// ショップロケーション
///</summary>
public class Lobby_Shop : Lobby_Basic< Lobby_Shop >
{
	protected override ILoadStreamUserCollection< Lobby_Shop > getLSUserCollectionClass()
	{
		return collection as ILoadStreamUserCollection< Lobby_Shop >;
	}

	private object _collection = null;
	private object collection
	{
		get
		{
			// Built once on first access, taking gameObject from getInstance() at that time; every
			// later call returns that same object.
			return _collection ??
			       (_collection = new LSUser_LobbyShop< Lobby_Shop >() { gameObject = getInstance().gameObject });
		}
	}
}

public class LSUser_LobbyShop<T> : ILoadStreamUserCollection< T >
{
	public override Type[] List()
	{
		return new Type[]
		{
                   typeof( LoadJsons_LobbyShopSetting ),
                   typeof( LoadJsons_LobbyShopMenu ),
		};
	}
}
