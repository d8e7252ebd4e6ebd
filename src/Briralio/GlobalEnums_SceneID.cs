/*
 * Gives SceneID an equality comparer that matches with == and an extension that maps classic
 * stages to seasons.
 */
using System.Collections.Generic;

namespace Briralio {
    public class SceneIDComparer : IEqualityComparer<SceneID>
    {
        public bool Equals(SceneID i1, SceneID i2)
        {
            return i1 == i2;
        }

        public int GetHashCode(SceneID i)
        {
            return i.GetHashCode();
        }
    }

    public static class SceneIDExtensions
    {
        /// <summary>
        /// Both parts of classic stage N map to the Nth season, so stages 1 to 4 give Spring,
        /// Summer, Autumn and Winter.
        /// </summary>
        public static Season GetSeason(this SceneID id)
        {
            switch (id)
            {
                case SceneID.ClassicStage1_1:
                case SceneID.ClassicStage1_2:
                    return Season.Spring;
                case SceneID.ClassicStage2_1:
                case SceneID.ClassicStage2_2:
                    return Season.Summer;
                case SceneID.ClassicStage3_1:
                case SceneID.ClassicStage3_2:
                    return Season.Autumn;
                case SceneID.ClassicStage4_1:
                case SceneID.ClassicStage4_2:
                    return Season.Winter;
                // Every other scene ID yields Season.None, so callers must handle a scene with no
                // season.
                default:
                    return Season.None;
            }
        }
    }
}
