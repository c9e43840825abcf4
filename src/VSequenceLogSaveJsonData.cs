/// <summary>
/// Subclass of SaveJsonData that declares no members of its own.
/// </summary>
public class VSequenceLogSaveJsonData : SaveJsonData
{
}
