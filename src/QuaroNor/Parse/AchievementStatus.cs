/*
 * Plain data holder with an integer p and a boolean s.
 */
using QuaroNor.Parse;
namespace QuaroNor.Parse
{
    public class AchievementStatus
    {
        public int p;
        public bool s;
    }
}
