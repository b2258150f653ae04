using System.Xml.Serialization;
using UnityEngine;

public class SectorManager : Singleton<SectorManager> {
	private SectorDataContainer sectors;
	private StageDataContainer stages;

	/// <summary>
	/// Both assets must exist as TextAssets under Resources/Data. Otherwise the cast yields null
	/// and reading .text throws before either container is loaded.
	/// </summary>
	void Awake() {
		// Load the sector and stage XML text assets from resources
		TextAsset textAsset1 = Resources.Load("Data/sectors") as TextAsset;
		TextAsset textAsset2 = Resources.Load("Data/stages") as TextAsset;

		// Load the sector data from XML file
		sectors = SectorDataContainer.Load( textAsset1.text );

		// Load the stage data from XML file
		stages = StageDataContainer.Load( textAsset2.text );
	}

	/// <summary>
	/// Gets the sector data at specified index.
	/// </summary>
	public SectorData GetSector( int index ) {
		// Rejecting negatives here matters because GetSectorData only checks the upper bound. An
		// index equal to NumSectors passes this check but still gets null from GetSectorData.
		if ( sectors == null || index > sectors.NumSectors || index < 0 ) { return null; }
		return sectors.GetSectorData( index );
	}

	/// <summary>
	/// Gets the stage data at specified index.
	/// </summary>
	public StageData GetStage( int sectorIndex, int stageIndex ) {
		// Only the sector container is null-checked; the stage container is assumed loaded. Stage
		// groups are matched to sectors by list position, not by their sectorId attribute.
		if ( sectors == null || sectorIndex < 0 || sectorIndex > NumSectors ) { return null; }
		return stages.GetStageData( sectorIndex, stageIndex );
	}

	/// <summary>
	/// Gets the number of stages.
	/// </summary>
	public int GetNumStages( int sectorIndex ) {
		if ( sectors == null || sectorIndex < 0 || sectorIndex > NumSectors ) { return 0; }

		StageGroupData stageGroup = stages.GetStageGroupData( sectorIndex );
		if ( stageGroup == null ) { return 0; }
		return stageGroup.NumStages;
	}

	/// <summary>
	/// Gets the total number of sectors.
	/// </summary>
	public int NumSectors {
		get {
			// This reads sectors without a null check, so it must only be used after Awake has
			// loaded it.
			return sectors.NumSectors;
		}
	}
}
