using System;
using System.Text;
using UnityEngine;

/// <summary>
/// String暗号クラス
/// </summary>
public class StringEncryption
{
	public static string encode(string keyName, string data)
	{
		// Null or empty input returns an empty string without touching EncryptBrinenex, so an empty
		// saved value decodes to an empty string.
		if (string.IsNullOrEmpty(data))
		{
			Debug.Log("data is Null : {0}", keyName);
			return string.Empty;
		}

		EncryptBrinenex en = new EncryptBrinenex();
		// The key name is also the encryption key, so decode must get the same keyName that encode
		// used.
		en.enc_key = keyName;
		en.data = en.encode(Encoding.UTF8.GetBytes(data), true);

		return Convert.ToBase64String(en.data);
	}

	public static string decode(string keyName, string data)
	{
		if (string.IsNullOrEmpty(data))
		{
			Debug.Log("data is Null : {0}", keyName);
			return string.Empty;
		}

		EncryptBrinenex en = new EncryptBrinenex();
		en.enc_key = keyName;
		en.data = en.decode(Convert.FromBase64String(data), true);

		return new UTF8Encoding().GetString(en.data);

	}
}
