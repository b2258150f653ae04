/*
 * Deserializes an UnlockCollection XML document into a list of unlock criteria, each read from an
 * Unlock element nested under Unlocks.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

[XmlRoot( "UnlockCollection" )]
public class UnlockCriteriaContainer {
	[XmlArray( "Unlocks" )]
	[XmlArrayItem( "Unlock" )]
	public List<UnlockCriteriaData> data;

	/// <summary>
	/// Loads unlock data from XML.
  /// </summary>
	public static UnlockCriteriaContainer Load( string path ) {
		XmlSerializer serializer = new XmlSerializer( typeof( UnlockCriteriaContainer ) );
		// StringReader reads the argument as the XML text itself, not as a file path.
		TextReader textReader = new StringReader( path );
		UnlockCriteriaContainer container = serializer.Deserialize( textReader ) as UnlockCriteriaContainer;

		return container;
	}
}
