using System.Collections.Generic;

namespace ZenmeNia
{
    /// <summary>
    /// Random ids in 0..Count-1 drawn like cards from a deck: every id once before any comes again.
    /// </summary>
    public class TallenorRandomIdGenerator
    {
        private readonly List<int> m_Deck = new List<int>();

        public int Count { get; private set; }

        public TallenorRandomIdGenerator(int count)
        {
            Count = count;
        }

        public int RandomId
        {
            get
            {
                if (m_Deck.Count == 0)
                {
                    for (int i = 0; i < Count; i++)
                    {
                        m_Deck.Add(i);
                    }
                }
                int index = UnityEngine.Random.Range(0, m_Deck.Count);
                int id = m_Deck[index];
                m_Deck.RemoveAt(index);
                return id;
            }
        }
    }
}
