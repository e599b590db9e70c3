/*
 * Maps a string-resources XML document for XmlSerializer: the root holds a strings list of string
 * nodes, each with an id attribute and one text field per language code.
 */
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

[XmlRoot("stringresources")]
public class XMLLocalizedStringContainer {

    [XmlArray("strings")]
    [XmlArrayItem("string")]
    public List<XMLLocalizedStringNode> xmlLocalizedStringNodes = new List<XMLLocalizedStringNode>();
}

public class XMLLocalizedStringNode {

    [XmlAttribute("id")]
    public string id;
	public string en;
    public string sk;
    public string es;
    public string pt;
    public string it;
    public string de;
    public string fr;
    public string chn;
    public string chns;
}
