/*
 * Keeps one static shake level from 0 to LEVELS (10), shared by every instance. All setters go
 * through SetRumble01, which clamps a 0-1 fraction and converts it back to a whole level by
 * rounding up. Next and Previous step the level and wrap around at both ends.
 */
using UnityEngine;

namespace Briralio
{
    [System.Serializable]
	public class CameraShakeProvider : Service, IService
	{
        /// <summary>
        /// Static, so constructing another provider resets the level that all instances see.
        /// </summary>
        protected static int shakeLevel;

        private const int LEVELS = 10;

        /// <summary>
        /// The default starting level is LEVELS, the maximum.
        /// </summary>
        public CameraShakeProvider() : this(LEVELS) { }

        public CameraShakeProvider(int startLevel)
        {
            SetRumbleLevel(startLevel);
        }

		public override void Cleanup()
		{

		}

		public void SetRumbleLevel(int level) 
		{
			// Out-of-range levels are clamped. For example, 15 gives 1.5, which is clamped to 1
			// and becomes level 10; -3 gives -0.3, which becomes 0.
			SetRumble01((float)level / LEVELS);
		}

		public void SetRumble01(float value01) 
		{
			// CeilToInt rounds any positive fraction up to the next level, so 0.01 becomes level
			// 1.
			shakeLevel = Mathf.CeilToInt(Mathf.Clamp01(value01) * LEVELS);
		}

		public void NextRumbleLevel()
		{
			shakeLevel++;
			// Wraps from 10 to 0; the following SetRumbleLevel call only normalizes the value.
			if (shakeLevel > LEVELS) 
			{
				shakeLevel = 0;
			}
			SetRumbleLevel (shakeLevel);
		}

		public void PreviousRumbleLevel()
		{
			shakeLevel--;
			// Wraps from 0 back up to LEVELS.
			if (shakeLevel < 0) 
			{
				shakeLevel = LEVELS;
			}
			SetRumbleLevel (shakeLevel);
		}

		public int GetRumbleLevel()
		{
			return shakeLevel;
		}

		public float GetRumble01()
		{
			return (float)shakeLevel / LEVELS;
		}
	}
}
