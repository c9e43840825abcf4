/// <summary>
/// Screen shown while the login is checked; LLState_LoginCheck drives it. Its loader sends the
/// login of the saved account (LoadJsons_LoginCheckparams) before the state goes on.
/// </summary>
public class LoginCheck : LocationDefault<LoginCheck>
{
	protected override ILoadStreamUserCollection<LoginCheck> getLSUserCollectionClass()
	{
		return new LSUser_LoginCheck<LoginCheck>() { gameObject = gameObject };
	}
}

public class LSUser_LoginCheck<T> : ILoadStreamUserCollection<T>
{
	public override System.Type[] List()
	{
		return new System.Type[]
		{
			typeof(LoadJsons_LoginCheckparams),
			// The tutorial's first story, which the login check plays (LLState_VSequence).
			typeof(LoadJsons_MstTutorial),
		};
	}
}
