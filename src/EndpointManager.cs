using System;

/// <summary>
/// Location that asks the server where to connect (LoadJsons_ApiEndPoint) at boot; the reply
/// moves UrlTarget's api and Photon addresses.
/// </summary>
public class EndpointManager : LocationDefault<EndpointManager>
{
	/// <summary>
	/// No configure of its own.
	/// </summary>
	public override string AutoComponentName()
	{
		return null;
	}

	public override void setMessageTable()
	{
	}

	protected override ILoadStreamUserCollection<EndpointManager> getLSUserCollectionClass()
	{
		return new LSUser_EndpointManager<EndpointManager>() { gameObject = gameObject };
	}
}

public class LSUser_EndpointManager<T> : ILoadStreamUserCollection<T>
{
	public override Type[] List()
	{
		return new Type[]
		{
			typeof(LoadJsons_ApiEndPoint),
		};
	}
}
