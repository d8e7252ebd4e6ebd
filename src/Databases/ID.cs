using System;

namespace Databases
{
    /// <summary>
    /// The id of a database entry, the same string its XML carries in the ID attribute.
    /// </summary>
    [Serializable]
    public struct ID
    {
        private readonly string value;

        public override string ToString()
        {
            return value;
        }
    }
}
