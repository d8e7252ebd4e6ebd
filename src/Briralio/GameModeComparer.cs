/*
 * Equality comparer for GameMode that compares with == and uses the value's own hash code.
 */
using System.Collections.Generic;

namespace Briralio
{
    public class GameModeComparer : IEqualityComparer<GameMode>
    {
        public bool Equals(GameMode e1, GameMode e2)
        {
            return e1 == e2;
        }

        public int GetHashCode(GameMode e)
        {
            return e.GetHashCode();
        }
    }
}
