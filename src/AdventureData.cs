/*
 * XML-serializable list of chapters: each chapter's public fields map to same-named XML attributes
 * giving its level range, passport requirement, boss flag, gate and world ids.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

public class AdventureData : List<ChapterData>
{
	
}

public class ChapterData 
{
	[XmlAttribute("ChapterId")]
	public int ChapterId;

    [XmlAttribute("NumberOfPassportRequired")]
	public int NumberOfPassportRequired;
	
	[XmlAttribute("FirstLevelId")]
	public int FirstLevelId;
	
	[XmlAttribute("LastLevelId")]
	public int LastLevelId;
	
	[XmlAttribute("HasBoss")]
	public bool HasBoss;
	
	[XmlAttribute("GateId")]
	public int GateId;

    [XmlAttribute("WorldId")]
    public int WorldId;
}
