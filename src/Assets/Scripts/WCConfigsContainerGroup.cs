/*
 * Five serializable containers each read one XML config file into a list of one config type, all
 * following the same pattern. Each static Load fetches a text resource by path through
 * ServiceResources, wraps its text in a StringReader and hands it to an XmlSerializer built for
 * that container type. Children of the configs element become list entries.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

[System.Serializable]
public class WCConfigsContainerGroup
{
	/// <summary>
	/// The list starts empty, so a file without a configs element yields an empty list rather than
	/// null.
	/// </summary>
	[XmlArray ("configs")]
	[XmlArrayItem ("config")]
	public List<WCConfigGroup> configs = new List<WCConfigGroup> ();

	/// <summary>
	/// Builds a new serializer on every call; malformed XML makes Deserialize throw
	/// InvalidOperationException.
	/// </summary>
	public static WCConfigsContainerGroup Load(string path)
	{
		XmlSerializer serializer = new XmlSerializer(typeof(WCConfigsContainerGroup));

		var text = ServiceResources.Load(path);

		// No XmlRoot attribute is set, so the root element must be named WCConfigsContainerGroup,
		// after the class.
		return serializer.Deserialize(new StringReader(text.text)) as WCConfigsContainerGroup;
	}
}
[System.Serializable]
public class WCConfigsContainerGroupHard
{
	[XmlArray ("configs")]
	[XmlArrayItem ("config")]
	public List<WCConfigGroupHard> configs = new List<WCConfigGroupHard> ();

	public static WCConfigsContainerGroupHard Load(string path)
	{
		XmlSerializer serializer = new XmlSerializer(typeof(WCConfigsContainerGroupHard));

		var text = ServiceResources.Load(path);

		return serializer.Deserialize(new StringReader(text.text)) as WCConfigsContainerGroupHard;
	}
}
[System.Serializable]
public class WCConfigsContainerGroupNormal
{
	[XmlArray ("configs")]
	[XmlArrayItem ("config")]
	public List<WCConfigGroupNormal> configs = new List<WCConfigGroupNormal> ();

	public static WCConfigsContainerGroupNormal Load(string path)
	{
		XmlSerializer serializer = new XmlSerializer(typeof(WCConfigsContainerGroupNormal));

		var text = ServiceResources.Load(path);

		return serializer.Deserialize(new StringReader(text.text)) as WCConfigsContainerGroupNormal;
	}
}
[System.Serializable]
public class WCConfigsContainerHard
{
	[XmlArray ("configs")]
	[XmlArrayItem ("config")]
	public List<WCConfigHard> configs = new List<WCConfigHard> ();

	public static WCConfigsContainerHard Load(string path)
	{
		XmlSerializer serializer = new XmlSerializer(typeof(WCConfigsContainerHard));

		var text = ServiceResources.Load(path);

		return serializer.Deserialize(new StringReader(text.text)) as WCConfigsContainerHard;
	}
}
[System.Serializable]
public class WCConfigsContainerNormal
{
	[XmlArray ("configs")]
	[XmlArrayItem ("config")]
	public List<WCConfigNormal> configs = new List<WCConfigNormal> ();

	/// <summary>
	/// Same steps as the other Load methods, with root WCConfigsContainerNormal and WCConfigNormal
	/// entries.
	/// </summary>
	public static WCConfigsContainerNormal Load(string path)
	{
		XmlSerializer serializer = new XmlSerializer(typeof(WCConfigsContainerNormal));

		var text = ServiceResources.Load(path);

		return serializer.Deserialize(new StringReader(text.text)) as WCConfigsContainerNormal;
	}
}
