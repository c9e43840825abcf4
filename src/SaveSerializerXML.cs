using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;

/// <summary>
/// Saves objects as UTF-8 XML (XmlSerializer); each save overwrites its file.
/// </summary>
public class SaveSerializerXML : ISaveSerializer
{
	/// <summary>
	/// The engine's serializer leaves out a property without a public setter, where .NET's refuses
	/// the whole type: MyDateTime.datetime is left out here too (its date sets it again on reading).
	/// A serializer built with overrides is not reused by .NET, so one is kept per type.
	/// </summary>
	static readonly Dictionary<Type, XmlSerializer> serializers = new Dictionary<Type, XmlSerializer>();

	static XmlSerializer serializerOf(Type type)
	{
		lock (serializers)
		{
			XmlSerializer serializer;
			if (!serializers.TryGetValue(type, out serializer))
			{
				var overrides = new XmlAttributeOverrides();
				overrides.Add(typeof(MyDateTime), "datetime", new XmlAttributes { XmlIgnore = true });
				serializers[type] = serializer = new XmlSerializer(type, overrides);
			}
			return serializer;
		}
	}

	public byte[] Serialize<T>(T data) where T : class
	{
		var serializer = serializerOf(typeof(T));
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
		var serializer = serializerOf(typeof(T));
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
