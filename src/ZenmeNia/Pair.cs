/*
 * Holds two values of any types together; either can be replaced after construction.
 */
namespace ZenmeNia
{
    /// <summary>
    /// Two values kept together.
    /// </summary>
    public class Pair<TFirst, TSecond>
    {
        public TFirst First { get; set; }
        public TSecond Second { get; set; }

        public Pair(TFirst first, TSecond second)
        {
            First = first;
            Second = second;
        }
    }
}
