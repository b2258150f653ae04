using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

public class StageGroupData {
	[XmlAttribute( "sectorId" )]
	public int SectorId { get; set; }

	[XmlArray( "Stages" )]
	[XmlArrayItem( "Stage" )]
	public List<StageData> stages;

	/// <summary>
  /// Gets the stage at the specified index in this sector.
  /// </summary>
	public StageData GetStageData( int index ) {
		// Like the other getters, this only bounds-checks the top, so a negative index throws.
		if ( index < NumStages ) {
			return stages[index];
		}
		return null;
	}

	/// <summary>
	/// Gets the number of stages.
  /// </summary>
	public int NumStages {
		get {
			// Might not be initialized yet
			if ( stages != null ) {
				return stages.Count;
			}
			return 0;
		}
	}
}


[XmlRoot( "StageCollection" )]
public class StageDataContainer {
	[XmlArray( "StageGroups" )]
	[XmlArrayItem( "StageGroup" )]
	public List<StageGroupData> sectors;

	/// <summary>
	/// Loads stage data from XML.
  /// </summary>
	public static StageDataContainer Load( string path ) {
		XmlSerializer serializer = new XmlSerializer( typeof( StageDataContainer ) );
		TextReader textReader = new StringReader( path );
		StageDataContainer container = serializer.Deserialize( textReader ) as StageDataContainer;

		return container;
	}

	/// <summary>
  /// Gets the stages under this sector.
  /// </summary>
	public StageGroupData GetStageGroupData( int sectorId ) {
		if ( sectorId < NumSectors ) {
			return sectors[sectorId];
		}
		return null;
	}

	/// <summary>
	/// Gets the stage data at the specified index under a sector.
  /// </summary>
	public StageData GetStageData( int sectorId, int stageIndex ) {
		StageGroupData stageGroup = GetStageGroupData( sectorId );
		if ( stageGroup != null ) {
			return stageGroup.GetStageData( stageIndex );
		}
		return null;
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
}
