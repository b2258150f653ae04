using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// XML-mapped: these four are attributes, and Value is kept as a string even when it holds a count.
/// </summary>
public class UnlockCriteriaData {
	// "menu", "rule" or "sector"
	[XmlAttribute( "type" )]
	public string Type { get; set; }
	// Menu name, rule signal or sector name that gets unlocked
	[XmlAttribute( "name" )]
	public string Name { get; set; }
	// "gamesPlayed" (Value = games needed) or "allPresetsPlayed"
	[XmlAttribute( "unlockMethod" )]
	public string UnlockMethod { get; set; }
	[XmlAttribute( "value" )]
	public string Value { get; set; }
	/// <summary>
	/// These three are child elements. XmlSerializer needs the parameterless constructor.
	/// </summary>
	public string UnlockIcon { get; set; }
	public string UnlockName { get; set; }
	public string UnlockDescription { get; set; }

	public UnlockCriteriaData() {}
}
