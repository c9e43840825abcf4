/// <summary>
/// Location of the login and network error dialogs opened by LLState_LoginError.
/// </summary>
public class ErrorLocation : LocationDefault<ErrorLocation>
{
	/// <summary>
	/// Shows the dialog of the given kind from this location's message table (key
	/// "ErrorLocation.createDialog.&lt;kind&gt;"); its button restarts the boot frame, as leaving
	/// the game does.
	/// </summary>
	public void createDialog(LLState_LoginError.Viewtype type)
	{
		DialogController.Show(transform, "ErrorLocation.createDialog." + type, () =>
		{
			BackGroundFrame.next_state = new LLState_BootFrame(true);
		});
	}
}
