/*
 * Compares GameStateType values for equality and hashes each one by its integer value, for use as
 * a dictionary or set comparer.
 */
using System.Collections.Generic;

namespace Briralio
{
	public class GameStateTypeComparer : IEqualityComparer<GameStateType>
	{
		public GameStateTypeComparer() { }

		public bool Equals(GameStateType e1, GameStateType e2)
		{
			return (e1 == e2);
		}

		public int GetHashCode(GameStateType e)
		{
			return ((int)e).GetHashCode();
		}
	}
}
