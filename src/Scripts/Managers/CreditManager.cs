/*
 * Loads the credits text asset from Resources once, deserializes its XML into a tree of pages,
 * page contents and individual credits, and exposes that tree through bounds-checked accessors.
 * CreditManager.Awake reads Data/credits and hands its text to CreditDataContainer.Load, and
 * callers then read pages through GetCreditPage and NumPages. At each level of the tree, a list
 * the serializer left null counts as zero, so an element missing from the XML gives empty counts
 * rather than a null list. CreditData turns its type attribute into a CreditType, falling back to
 * Ship for any value it does not recognise.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using System.Xml.Serialization;

[ XmlRoot("CreditCollection")]
public class CreditDataContainer {
    [XmlArray("Pages"), XmlArrayItem("Page")]
    public List<CreditPageData> creditPages;

    /// <summary>
    /// The argument is parsed as XML content through a StringReader, not opened as a file path;
    /// CreditManager passes the asset's text, and the as cast yields null if the result is not this
    /// type.
    /// </summary>
    public static CreditDataContainer Load(string path) {
         var serializer = new XmlSerializer(typeof(CreditDataContainer));
         TextReader textReader = new StringReader(path);

         return serializer.Deserialize(textReader) as CreditDataContainer;
    }

    public int NumPages {
        get {
            if(creditPages != null) {
                return creditPages.Count;
            }

            return 0;
        }
    }

    public CreditPageData GetCreditPageData(int index) {
        // An index at or past NumPages returns null; CreditManager.GetCreditPage rejects negative
        // indices before calling this.
        if(index < NumPages) {
            return creditPages[index];
        }

        return null;
    }
}

public class CreditManager : Singleton<CreditManager> {
    CreditDataContainer credits;

    void Awake() {
        // Loads Data/credits from a Resources folder as a TextAsset; credits stays null until this
        // has run.
        TextAsset asset = Resources.Load("Data/credits") as TextAsset;

        credits = CreditDataContainer.Load(asset.text);
    }

    public CreditPageData GetCreditPage(int index) {
        // Rejects a missing container and negative indices; an index equal to NumPages passes this
        // test, but GetCreditPageData still returns null for it.
        if(credits == null || index > credits.NumPages || index < 0) {
            return null;
        }

        return credits.GetCreditPageData(index);
    }

    public int NumPages {
        // Unlike GetCreditPage, this reads credits without a null check, so it relies on Awake
        // having already loaded the data.
        get { return credits.NumPages; }
    }
}

/// <summary>
/// One credit page: heading credits that belong to the whole page, plus page contents that are
/// played one after another, named by the name attribute.
/// </summary>
public class CreditPageData {
    [XmlArray("Headings"), XmlArrayItem("Credit")]
    public List<CreditData> credits;
    [XmlArray("PageContents"), XmlArrayItem("PageContent")]
    public List<PageContentData> pageContents;

    [XmlAttribute("name")]
    public string Name { get; set; }

    public PageContentData GetPageContentData(int index) {
        if(index < NumPageContents) {
            return pageContents[index];
        }

        return null;
    }

    public int NumPageContents {
        get {
            if(pageContents != null) {
                return pageContents.Count;
            }

            return 0;
        }
    }

    public CreditData GetCreditData(int index) {
        if(index < NumCredits) {
            return credits[index];
        }

        return null;
    }

    public int NumCredits {
        get {
            if(credits != null) {
                return credits.Count;
            }

            return 0;
        }
    }

    /// <summary>
    /// Sums the duration of every page content; contents of 2.5 and 3 seconds give 5.5, and
    /// transition times are not added.
    /// </summary>
    public float Duration {
        get {
            float duration = 0;

            for(int i = 0, refCount = NumPageContents; i < refCount; i++) {
                duration += pageContents[i].Duration;
            }

            return duration;
        }
    }
}

/// <summary>
/// A group of credits shown together, with how long it holds and a vertical offset applied to where
/// its credits start.
/// </summary>
public class PageContentData {
    [XmlArray("Contents"), XmlArrayItem("Credit")]
    public List<CreditData> credits;

    [XmlAttribute("duration")]
    public float Duration { get; set; }
    [XmlAttribute("yOffset")]
    public float YOffset { get; set; }

    public CreditData GetCreditData(int index) {
        if(index < NumCredits) {
            return credits[index];
        }

        return null;
    }

    public int NumCredits {
        get {
            if(credits != null) {
                return credits.Count;
            }

            return 0;
        }
    }
}

public class CreditData {
    [XmlAttribute("type")]
    public string Type { get; set; }

    /// <summary>
    /// Title and Subtitle carry no Xml attribute marker, so XmlSerializer reads them as child
    /// elements; DefaultValue only affects whether serialization writes them out.
    /// </summary>
    [System.ComponentModel.DefaultValue("")]
    public string Title { get; set; }

    [System.ComponentModel.DefaultValue("")]
    public string Subtitle { get; set; }

    [XmlAttribute("typeIndex")]
    [System.ComponentModel.DefaultValue(-1)]
    public int TypeIndex { get; set; }

    [XmlAttribute("holdDelay")]
    [System.ComponentModel.DefaultValue(0.0f)]
    public float HoldDelay { get; set; }

    [XmlAttribute("leftAlign")]
    public bool LeftAlign { get; set; }

    /// <summary>
    /// Maps the type attribute to a CreditType; "credit" becomes Company, and any other or missing
    /// value, including null, falls through to Ship.
    /// </summary>
    public C.CreditType CreditType {
        get {
            switch(Type) {
                case "sectionHeading":
                    return C.CreditType.SectionHeading;
                case "credit":
                    return C.CreditType.Company;
                case "pill":
                    return C.CreditType.Pill;
                case "omdc":
                    return C.CreditType.OMDC;
                case "baby":
                    return C.CreditType.BabyShip;
                default:
                    return C.CreditType.Ship;

            }
        }
    }
}
