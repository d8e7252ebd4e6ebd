/*
 * Defines the shape of a factory that builds a DatabaseEntry from an XmlReader.
 */
using System.Xml;

namespace Databases
{	
    public delegate DatabaseEntry DatabaseEntryFactoryDelegate (XmlReader reader);
}
