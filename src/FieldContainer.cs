/*
 * Reads a list of purchasable fields from an XML text resource, under a "fields" element with one
 * "field" entry each. SetLocalizedName can replace the names afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

[Serializable]
public class Field
{
    [XmlAttribute]
    public string id { get; set; }

    public string name { get; set; }

    [XmlAttribute]
    public int price { get; set; }

    [XmlAttribute]
    public string priceType { get; set; }

    /// <summary>
    /// Overwrites the name loaded from XML, so the shown name no longer matches the file.
    /// </summary>
    public void SetLocalizedName(string value)
    {
        name = value;
    }
}

[Serializable]
public class FieldContainer
{
    [XmlArray("fields")] [XmlArrayItem("field")]
    public List<Field> fields = new List<Field>();

    public static FieldContainer Load(string path)
    {
        var serializer = new XmlSerializer(typeof(FieldContainer));
        var text = ServiceResources.Load(path);
        return serializer.Deserialize(new StringReader(text.text)) as FieldContainer;
    }
}
