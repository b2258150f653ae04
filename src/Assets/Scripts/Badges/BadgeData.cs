/*
 * Describes badges read from XML: a BadgeCollection root holds Badge elements under Badges, each
 * mapped to a BadgeData whose stat and criteria come from attributes, while Name and Icon, having
 * no attribute markers, are read as child elements. Load parses the given string itself as XML
 * text.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

public class BadgeData
{
	[XmlAttribute("stat")]
	public string Stat { get; set; }

	[XmlAttribute("criteria")]
	public string Criteria { get; set; }
	
	public string Name { get; set; }
	
	public string Icon { get; set; }
}

[XmlRoot("BadgeCollection")]
public class BadgeDataContainer
{
	[XmlArray("Badges"), XmlArrayItem("Badge")]
	public List<BadgeData> badges;

	public static BadgeDataContainer Load(string path)
	{
		var serializer = new XmlSerializer(typeof(BadgeDataContainer));
		System.IO.TextReader reader = new System.IO.StringReader(path);
		
		BadgeDataContainer container = serializer.Deserialize(reader) as BadgeDataContainer;
		return container;
	}

	#region Properties
	public int NumBadges
	{
		get
		{
			if (badges != null)
			{
				return this.badges.Count;
			}
			else
			{
				return 0;
			}
		}
	}
	#endregion

	#region Getters
	public BadgeData GetBadgeData(int index)
	{
		// Indices at or past the count return null, and a null list counts as zero badges.
		if (index < this.NumBadges)
		{
			return badges[index];
		}
		
		return null;
	}
	#endregion
	
}
