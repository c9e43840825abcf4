using System.IO;

/// <summary>
/// File and folder moves and deletes that tolerate a missing source.
/// </summary>
public static class FileIO
{
	/// <summary>
	/// Deletes the file if it exists.
	/// </summary>
	public static void Delete(string path)
	{
		if (File.Exists(path))
		{
			File.Delete(path);
		}
	}

	/// <summary>
	/// Renames a file, replacing any file at dest. False when there is no source.
	/// </summary>
	public static bool Move(string path, string dest)
	{
		if (!File.Exists(path))
		{
			return false;
		}
		Delete(dest);
		File.Move(path, dest);
		return true;
	}

	/// <summary>
	/// Deletes a folder with everything in it, if it exists.
	/// </summary>
	public static void DeleteAll(string path)
	{
		if (Directory.Exists(path))
		{
			Directory.Delete(path, true);
		}
	}

	/// <summary>
	/// Renames a folder, replacing any folder at dest. False when there is no source.
	/// </summary>
	public static bool MoveAll(string path, string dest)
	{
		if (!Directory.Exists(path))
		{
			return false;
		}
		DeleteAll(dest);
		Directory.Move(path, dest);
		return true;
	}
}
