using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public static class FileEditor {
	/// <summary>
	/// Reads a data table written as XML by the serializer of its type.
	/// </summary>
	public static T LoadFromXml<T>(TextAsset asset) {
		using (var reader = new StringReader(asset.text)) {
			return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
		}
	}
}
