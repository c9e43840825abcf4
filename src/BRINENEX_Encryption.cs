/*
 * Passes at most the first 100 bytes of an array to PackUtility.cryptDataFromKey, in encrypt or
 * decrypt mode, and returns the same array it was given.
 */
using UnityEngine;

public class BRINENEX_Encryption : MonoBehaviour {

	public static byte [] Encryption (byte[] src_bytes, string key, bool enableCryptEX = false)
	{
		// For a 40-byte array the length passed is 40; for a 500-byte array it is 100, so later
		// bytes are not passed.
		PackUtility.cryptDataFromKey(true, src_bytes, 0, src_bytes.Length < 100 ? src_bytes.Length : 100, key, enableCryptEX);
		
		return src_bytes;
	}
	public static byte [] Decryption (byte[] src_bytes, string key, bool enableCryptEX = false)
	{
		PackUtility.cryptDataFromKey(false, src_bytes, 0, src_bytes.Length < 100 ? src_bytes.Length : 100, key, enableCryptEX);
		
		return src_bytes;
	}
}
