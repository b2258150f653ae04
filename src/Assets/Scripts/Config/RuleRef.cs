/*
 * XML-serializable rule lists: a container has name and index attributes and a Rules element whose
 * Rule items each carry a name attribute.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

public class RuleRef
{
    [XmlAttribute("name")]
    public string Name { get; set; }
}

public class RuleRefContainer
{
    [XmlAttribute("name")]
    public string Name { get; set; }

    [XmlAttribute("index")]
    public int Index { get; set; }

    [XmlArray("Rules"), XmlArrayItem("Rule")]
    public List<RuleRef> ruleRefs;

    public List<RuleRef> RuleRefs { get { return ruleRefs; } }
}
