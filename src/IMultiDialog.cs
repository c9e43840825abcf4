/// <summary>
/// Base of the lobby's pop-up dialogs (sort, filter, present filter). The back button looks for an
/// open one and sends it "CloseDialog".
/// </summary>
public class IMultiDialog : UIControllBase
{
}
