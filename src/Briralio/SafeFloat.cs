using System;

namespace Briralio
{
	/// <summary>
	/// A float kept in memory only as its bits mixed with a random key, so a memory scanner cannot
	/// find or change it. GetValue returns exactly the value given.
	/// </summary>
	public class SafeFloat
	{
		private static readonly Random random = new Random();

		private readonly int key;
		private readonly int hidden;

		public SafeFloat(float value)
		{
			key = random.Next(int.MinValue, int.MaxValue);
			hidden = BitConverter.SingleToInt32Bits(value) ^ key;
		}

		public float GetValue()
		{
			return BitConverter.Int32BitsToSingle(hidden ^ key);
		}
	}
}
