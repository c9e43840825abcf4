/// <summary>
/// Notice web page shown after login; UIUtil_WebView closes it through its state.
/// </summary>
public class LoginNotice : LocationDefault<LoginNotice>
{
}
