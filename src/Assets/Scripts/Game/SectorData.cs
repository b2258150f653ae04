/*
 * Sector entry for XmlSerializer: ID and locked flag as attributes, name and icon as elements.
 */
using System.Xml.Serialization;
using UnityEngine;

public class SectorData {
	[XmlAttribute( "sectorID" )]
	public int SectorID { get; set; }
	[XmlAttribute( "locked" )]
	public bool Locked { get; set; }
	public string Name { get; set; }
	public string Icon { get; set; }

	public SectorData() {}
}
