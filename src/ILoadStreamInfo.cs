/// <summary>
/// What a stream loader knows of its request: the user that asked for it and, after a server
/// error, the error it got (read by LoadRecoverActions for its messages).
/// </summary>
public class ILoadStreamInfo
{
	public ILoadStreamUser From;
	public ErrorInfo errorInfo;

	public ILoadStreamInfo(ILoadStreamUser from)
	{
		From = from;
	}

	public class ErrorInfo
	{
		public int code;
		public string message;
	}
}
