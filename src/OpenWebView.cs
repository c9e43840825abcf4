/// <summary>
/// Screen holding a web view; UIUtil_WebView closes it through its state.
/// </summary>
public class OpenWebView : LocationDefault<OpenWebView>
{
}
