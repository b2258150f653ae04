/*
 * Reads an XML collection of player name entries and gives index access to them. Each entry
 * carries Name as an XML attribute, while Backstory and Epilogue map to child elements. Load opens
 * the file, deserializes the whole collection with external resolution turned off, and closes the
 * stream afterwards. Lookups past the end return null instead of throwing.
 */
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Collections.Generic;

public class PlayerNameData
{
	[XmlAttribute]
	public string Name {
		get;
		set;
	}
	
	public string Backstory {
		get;
		set;
	}
	
	public string Epilogue {
		get;
		set;
	}
}

[XmlRoot("PlayerNameCollection")]
public class PlayerNameDataContainer {
	[XmlArray("PlayerNames")]
    [XmlArrayItem("PlayerName")]
	public List<PlayerNameData> playerNameList;

	public static PlayerNameDataContainer Load(string path) {
		var serializer = new XmlSerializer(typeof(PlayerNameDataContainer));
		var stream = new FileStream(path, FileMode.Open);
		var settings = new XmlReaderSettings();
		// A null resolver keeps the reader from fetching external DTDs or entities referenced by
		// the file.
		settings.XmlResolver = null;
		var container = serializer.Deserialize(XmlReader.Create(stream, settings)) as PlayerNameDataContainer;
		stream.Close();
		return container;
	}
	
	public int NumPlayerNames {
		get {
			if (playerNameList != null) {
				return playerNameList.Count;
			}
			return 0;
		}
	}
	
	/// <summary>
	/// Only the upper bound is checked, so a negative index reaches the list indexer and throws.
	/// When the list is null, NumPlayerNames is 0 and every non-negative index returns null.
	/// </summary>
	public PlayerNameData GetPlayerNameData(int index) {
		if (index < NumPlayerNames) {
			return playerNameList[index];
		} else {
			return null;
		}
	}
}
