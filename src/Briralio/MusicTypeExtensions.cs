/*
 * Marks StageClear, EvilAccent and GameOver as accent music; every other type, including any added
 * later, is not.
 */
namespace Briralio
{
    public static class MusicTypeExtensions
    {
        public static bool IsAccent(this MusicType type)
        {
            switch(type)
            {
                case MusicType.StageClear: case MusicType.EvilAccent: case MusicType.GameOver:
                    return true;
                default:
                    return false;
            }
        }
    }
}
