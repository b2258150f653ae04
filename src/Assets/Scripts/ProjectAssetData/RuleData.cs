/*
 * XML model of rules arranged in named groups, plus sets of incompatible rules and preset rulesets
 * that point at rules through RuleRef entries. Load deserializes the whole collection and then
 * stamps each group's name onto the rules it contains, so a rule knows its group. Rules are then
 * reached either through their group or by one flat index that runs across all groups in order.
 * The count properties treat a missing list as empty, so lookups on partial data return null or 0
 * instead of throwing.
 */
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Collections.Generic;

public class RuleParameter {
	[XmlAttribute("name")]
	public string Name {
		get;
		set;
	}
}

public class RuleData
{
	[XmlAttribute("name")]
	public string Name {
		get;
		set;
	}
	
	[XmlAttribute("signal")]
	public string Signal {
		get;
		set;
	}
	
	/// <summary>
	/// Field initializers supply the defaults, danger 0 and dangerMod 1, because XmlSerializer
	/// leaves absent attributes untouched.
	/// </summary>
	private float danger = 0.0f;
	[XmlAttribute("danger")]
	public float Danger {
		get {
			return danger;
		}
		set {
			danger = value;
		}
	}
	
	private float dangerMod = 1.0f;
	[XmlAttribute("dangerMod")]
	public float DangerMod {
		get {
			return dangerMod;
		}
		set {
			dangerMod = value;
		}
	}

	[XmlAttribute("weight")]
	public int Weight {
		get;
		set;
	}

    [XmlArray("Parameters")]
    [XmlArrayItem("Parameter")]
	public List<RuleParameter> parameters;

	[XmlAttribute("locked")]
	public bool Locked {
		get;
		set;
	}
	
	/// <summary>
	/// With no attribute, Icon, Description and Group map to child elements named after the
	/// property.
	/// </summary>
	public string Icon {
		get;
		set;
	}

	public string Description {
		get;
		set;
	}
    public string Group 
    {
        get;
        set;
    }
}

public class RuleGroupData
{
	[XmlAttribute("name")]
	public string Name {
		get;
		set;
	}
	
	[XmlAttribute("mandatory")]
	public bool IsMandatory {
		get;
		set;
	}
	
	[XmlAttribute("weight")]
	public int Weight {
		get;
		set;
	}
	
    [XmlArray("Rules")]
    [XmlArrayItem("Rule")]
	public List<RuleData> rules;
	
	public int NumRules {
		get {
			if (rules != null) {
				return rules.Count;
			}
			return 0;
		}
	}
}

public class ImpossibleRulesetData {
    // Which rules are incompatible in this case
    [XmlArray("Rules")]
    [XmlArrayItem("Rule")]
    public List<RuleRef> rules;

    // Which rule pairs are actually allowed
    [XmlArray("Exceptions")]
    [XmlArrayItem("Exception")]
    public List<RuleRef> exceptions;
}

[XmlRoot("RuleCollection")]
public class RuleDataContainer {
    [XmlArray("RuleGroups")]
    [XmlArrayItem("RuleGroup")]
	public List<RuleGroupData> ruleGroups;

    [XmlArray("ImpossibleRulesets")]
    [XmlArrayItem("ImpossibleRuleset")]
    public List<ImpossibleRulesetData> impossibleRulesetData;

    [XmlArray("PresetRulesets")]
    [XmlArrayItem("Preset")]
    public List<RuleRefContainer> presetData;
    
	public static RuleDataContainer Load(string path) {
		var serializer = new XmlSerializer(typeof(RuleDataContainer));
        // StringReader reads the string itself, so the argument must be the XML text, not a file
        // path.
        var reader = new StringReader(path);
        var settings = new XmlReaderSettings();
        settings.XmlResolver = null;
		var container = serializer.Deserialize(XmlReader.Create(reader, settings)) as RuleDataContainer;
        // Overwrites each rule's Group with its group's name, replacing any Group element read
        // from the XML.
        for(int i=0; i<container.ruleGroups.Count; i++) {
            RuleGroupData curRuleGroup = container.ruleGroups[i];
            for(int j=0; j<curRuleGroup.NumRules; j++) {
                curRuleGroup.rules[j].Group = curRuleGroup.Name;
            }
        }
		return container;
	}
	
	/// <summary>
	/// Maps a flat index onto groups in order. Example with groups of 3, 2 and 4 rules: index 4
	/// fails 4&lt;3, moves start to 3, then passes 4&lt;5 and returns the second group's rules[1].
	/// Index 9 or higher runs past every group and returns null.
	/// </summary>
	public RuleData GetRuleData(int index) {
		int numRuleGroups = NumRuleGroups;
		int startOfRuleGroup = 0;
		for(int i=0; i<numRuleGroups; ++i) {
			if (index < startOfRuleGroup + ruleGroups[i].NumRules) {
				return ruleGroups[i].rules[index - startOfRuleGroup];
			}
			startOfRuleGroup += ruleGroups[i].NumRules;
		}
		return null;
	}
	
	/// <summary>
	/// Only the upper bound is checked; a negative index goes to the list indexer.
	/// </summary>
	public RuleGroupData GetRuleGroupData(int index) {
		if (index < NumRuleGroups) {
			return ruleGroups[index];
		} else {
			return null;
		}
	}

	public ImpossibleRulesetData GetImpossibleRulesetData(int index) {
		if (index < NumImpossibleRulesets) {
			return impossibleRulesetData[index];
		} else {
			return null;
		}
	}
	
	/// <summary>
	/// Sums group sizes, counting a group with a null rule list as 0. This total is the exclusive
	/// upper bound for GetRuleData.
	/// </summary>
	public int NumRules {
		get {
			int numRuleGroups = NumRuleGroups;
			int rules = 0;
			for(int i=0; i<numRuleGroups; ++i) {
				rules += ruleGroups[i].NumRules;
			}
			return rules;
		}
	}
	
	public int NumRuleGroups {
		get {
			if (ruleGroups != null) {
				return ruleGroups.Count;
			}
			return 0;
		}
	}

	public int NumImpossibleRulesets {
		get {
			if (impossibleRulesetData != null) {
				return impossibleRulesetData.Count;
			}
			return 0;
		}
	}

	public int NumPresets {
		get {
			if (presetData != null) {
				return presetData.Count;
			}
			return 0;
		}
	}
}
