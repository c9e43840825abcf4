using System.Collections.Generic;

public partial class ILoadJsonUserDefault<T>
{
    /// <summary>
    /// Puts a row in the table under its index; a later row with the same index replaces it.
    /// </summary>
    public virtual void Add(string k, T v)
    {
        data[k] = v;
    }
}
