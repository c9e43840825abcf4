/// <summary>
/// Adds nothing to its base: PostAction only calls the base PostAction.
/// </summary>
[locationUses(typeof(Lobby_Other))]
public class VALVORIAOtherSettings : VALVORIADefault
{
	public override void PostAction ()
	{
		base.PostAction();
	}
}
