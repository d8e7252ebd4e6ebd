/*
 * Compares ToggleSettingType values with == and hashes them by their integer cast, for hashed
 * collections.
 */
using System.Collections;
using System.Collections.Generic;

namespace Briralio
{
    public class ToggleSettingTypeComparer : IEqualityComparer<ToggleSettingType>
    {
        public ToggleSettingTypeComparer() { }

        public bool Equals(ToggleSettingType b1, ToggleSettingType b2)
        { return b1 == b2; }

        /// <summary>
        /// Equal values give equal integers, so hashes agree with Equals.
        /// </summary>
        public int GetHashCode(ToggleSettingType bx)
        { return ((int)bx).GetHashCode(); }
    }
}
