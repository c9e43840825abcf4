using System.Text;

/// <summary>
/// The byte encodings of saves, packages and encrypted request fields. Both work in place over
/// data[offset .. offset+length) with a xorshift32 keystream.
/// </summary>
public static class PackUtility
{
	static uint next(ref uint state)
	{
		state ^= state << 13;
		state ^= state >> 17;
		state ^= state << 5;
		return state;
	}

	/// <summary>
	/// XOR with the keystream of seed; running it again restores the bytes.
	/// </summary>
	public static void cryptXOR(byte[] data, int offset, int length, uint seed)
	{
		uint state = seed == 0 ? 0x9E3779B9u : seed;
		for (int i = offset; i < offset + length; i++)
		{
			data[i] ^= (byte)next(ref state);
		}
	}

	/// <summary>
	/// Seed of a key: FNV-1a of its UTF-8 bytes (a null key counts as empty).
	/// </summary>
	static uint keySeed(string key)
	{
		uint hash = 2166136261u;
		foreach (var b in Encoding.UTF8.GetBytes(key ?? string.Empty))
		{
			hash ^= b;
			hash *= 16777619u;
		}
		return hash == 0 ? 0x9E3779B9u : hash;
	}

	/// <summary>
	/// Encrypts (isEncrypt) or decrypts with the keystream of key. With enableCryptEX each byte is
	/// also mixed with the previous encrypted byte, so the direction matters.
	/// </summary>
	public static void cryptDataFromKey(bool isEncrypt, byte[] data, int offset, int length, string key, bool enableCryptEX)
	{
		uint state = keySeed(key);
		byte prev = 0;
		for (int i = offset; i < offset + length; i++)
		{
			byte k = (byte)next(ref state);
			if (!enableCryptEX)
			{
				data[i] ^= k;
				continue;
			}
			if (isEncrypt)
			{
				data[i] = (byte)(data[i] ^ k ^ prev);
				prev = data[i];
			}
			else
			{
				byte c = data[i];
				data[i] = (byte)(c ^ k ^ prev);
				prev = c;
			}
		}
	}
}
