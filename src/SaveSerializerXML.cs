using System.IO;
using System.Text;
using System.Xml.Serialization;

/// <summary>
/// Saves objects as UTF-8 XML (XmlSerializer); each save overwrites its file.
/// </summary>
public class SaveSerializerXML : ISaveSerializer
{
	public byte[] Serialize<T>(T data) where T : class
	{
		var serializer = new XmlSerializer(typeof(T));
		using (var stream = new MemoryStream())
		{
			using (var writer = new StreamWriter(stream, new UTF8Encoding(false)))
			{
				serializer.Serialize(writer, data);
			}
			return stream.ToArray();
		}
	}

	public T Deserialize<T>(byte[] encryptbytes) where T : class
	{
		var serializer = new XmlSerializer(typeof(T));
		using (var stream = new MemoryStream(encryptbytes))
		{
			return serializer.Deserialize(stream) as T;
		}
	}

	public void createSaveData(string path, string log)
	{
		File.WriteAllText(path, log, new UTF8Encoding(false));
	}

	/// <summary>
	/// Null when the file does not exist.
	/// </summary>
	public string readSaveData(string path)
	{
		return File.Exists(path) ? File.ReadAllText(path, Encoding.UTF8) : null;
	}

	public void deleteSaveData(string path)
	{
		if (File.Exists(path))
		{
			File.Delete(path);
		}
	}
}
