using System.Collections.Generic;

/// <summary>
/// Reads rows of type T from the live loader of T's table. GetAll gives null while no loader of T
/// exists; table gives null for a missing loader or index.
/// </summary>
public class ISettingGetter<T> where T : class
{
	public static T table(string index)
	{
		var loader = ILoadJsonUserDefault<T>.GetInstance();
		return loader == null ? null : loader.Get(index);
	}

	public static Dictionary<string, T> GetAll()
	{
		var loader = ILoadJsonUserDefault<T>.GetInstance();
		return loader == null ? null : loader.GetAll();
	}
}

/// <summary>
/// The same lookup for tables that arrive as a server reply of type TJson. Rows are kept per row
/// type, so TJson only names the reply; JsonData works for any table of T.
/// </summary>
public class ISettingGetter<TJson, T> : ISettingGetter<T> where T : class
{
}
