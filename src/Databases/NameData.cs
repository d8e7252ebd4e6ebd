using System;
using System.Xml.Serialization;

namespace Databases
{
    /// <summary>
    /// A named entry with no data of its own; its presence marks the id as known (CreditsText
    /// shows its credits only when one exists).
    /// </summary>
    [Serializable, XmlRoot]
    public class NameData : DatabaseEntry
    {
    }
}
