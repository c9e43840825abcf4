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

	/// <summary>
	/// Each ask starts from the configured root, since the reply moves or extends the api address.
	/// </summary>
	public override void AutoComponentPreAction()
	{
		LoaderSetting_Method.urltarget_instance.Init();
		base.AutoComponentPreAction();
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
