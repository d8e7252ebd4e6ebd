using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Briralio
{
    /// <summary>
    /// Equality comparer for SoundType that compares enum values and hashes their integer value, so
    /// equal types always share a hash.
    /// </summary>
    public class SoundTypeComparer : IEqualityComparer<SoundType>
    {
        public bool Equals(SoundType b1, SoundType b2)
        {
            return b1 == b2;
        }

        public int GetHashCode(SoundType bx)
        {
            return ((int)bx).GetHashCode();
        }
    }
}
