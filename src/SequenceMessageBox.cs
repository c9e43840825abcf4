/// <summary>
/// One line of a story scene as the log keeps it: who speaks and what.
/// </summary>
public class SequenceMessageBox
{
	public string user;
	public string message;
}
