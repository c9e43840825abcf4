/// <summary>
/// Encrypts save bytes with enc_key; data holds the encrypted bytes.
/// </summary>
public interface ISaveEncrypt
{
	string enc_key { get; set; }
	byte[] data { get; set; }
	byte[] encode(byte[] dec, bool enableCryptEX = false);
	byte[] decode(byte[] enc, bool enableCryptEX = false);
}
