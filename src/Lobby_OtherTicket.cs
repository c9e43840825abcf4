/// <summary>
/// Ticket list of the other menu. The list part of its prefab, handed on by the loader (Attach),
/// holds the list view that fills it.
/// </summary>
public class Lobby_OtherTicket : Lobby_Basic<Lobby_OtherTicket>
{
	private void Attach(VALVORIASendMessageTelegram arg)
	{
		arg.gameObject.GetComponentSafe<OtherListUIGridTicket>().SetLayoutPrefab(arg.gameObject);
	}
}
