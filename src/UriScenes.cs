using System.Xml;

/// <summary>
/// Scene lists of LoadScenes, read from the location's configure like prefab contents: each
/// element names a scene to load.
/// </summary>
public class UriScenes : LoadUri
{
	public static void loadSetting(LoadScenes target)
	{
		XmlDocument list = FactoryUriList.get(getUriParent(target.transform));
		XmlNodeList controller = list.SelectNodes(getSelectNodeString(target.transform));
		if (controller != null && controller.Count > 0)
		{
			target.elements = convertElements((XmlElement)controller.Item(0));
		}
	}
}
