/*
 * Binds the generic ILoadJsonUserDefault loader to Stagesetting; the constructor and the
 * getApiName override just defer to the base.
 */
using LitJson;

public class LoadJsons_Stagesetting : ILoadJsonUserDefault<Stagesetting>
{
    public LoadJsons_Stagesetting()
        : base()
    {
    }

    public override string getApiName()
    {
        return base.getApiName();
    }
}
