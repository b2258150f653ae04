using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Root element must be named SectorCollection, and each entry is a Sector element inside a Sectors
/// element.
/// </summary>
[XmlRoot( "SectorCollection" )]
public class SectorDataContainer {
	[XmlArray( "Sectors" )]
	[XmlArrayItem( "Sector" )]
	public List<SectorData> sectors;

	/// <summary>
	/// Loads sector data from XML.
  /// </summary>
	public static SectorDataContainer Load( string path ) {
		// The argument is parsed as XML text itself, not opened as a file. Malformed XML makes
		// Deserialize throw InvalidOperationException.
		XmlSerializer serializer = new XmlSerializer( typeof( SectorDataContainer ) );
		TextReader textReader = new StringReader( path );
		SectorDataContainer container = serializer.Deserialize( textReader ) as SectorDataContainer;

		return container;
	}

	/// <summary>
	/// Gets the number of sectors.
  /// </summary>
	public int NumSectors {
		get {
			// Might not be initialized yet
			if ( sectors != null ) {
				return sectors.Count;
			}
			return 0;
		}
	}

	/// <summary>
  /// Gets the sector data.
  /// </summary>
	public SectorData GetSectorData( int index ) {
		// Negative indices are not rejected here, so callers must pass index >= 0 or the list
		// indexer throws.
		if ( index < NumSectors ) {
			return sectors[index];
		}
		return null;
	}
}
