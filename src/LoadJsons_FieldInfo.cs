/*
 * Loads MatchingStageInfo rows under the fixed API name "FieldInfo", leaving the rest to the
 * default loader.
 */
using LitJson;

public class LoadJsons_FieldInfo : ILoadJsonUserDefault<MatchingStageInfo>
{
    public override string getMyApiName() { return "FieldInfo"; }
}
