/// <summary>
/// The save encryption (EncryptBrinenex).
/// </summary>
public interface ISaveEncrypt
{
}
