/*
 * One stage's record for XML deserialization: stageID attribute, name and thumbnail; IsExempt
 * always returns false.
 */
using System.Xml.Serialization;
using UnityEngine;

public class StageData {
	[XmlAttribute( "stageID" )]
	public int StageID { get; set; }
	public string Name { get; set; }
	public string Thumbnail { get; set; }

	public StageData() {}

	public bool IsExempt { get { return false; } }
}
