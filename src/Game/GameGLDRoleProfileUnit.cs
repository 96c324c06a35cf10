using System;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// The main role's profile kept in GameGLDStateModel: its gold.
    /// </summary>
    public class GameGLDRoleProfileUnit
    {
        private readonly GameGLDStateModel m_StateModel;

        public GameGLDRoleProfileUnit(GameGLDStateModel stateModel)
        {
            m_StateModel = stateModel;
        }

        /// <summary>
        /// The main role's gold; a new game starts with GameGLDStateModel.NewGameGold.
        /// </summary>
        public int MainRoleCurrencyAmount
        {
            get { return m_StateModel.MainRoleGold; }
        }

        public bool IsMainRoleCurrencySufficient(int amount)
        {
            return MainRoleCurrencyAmount >= amount;
        }

        /// <summary>
        /// Adds the amount to the gold; a negative amount spends. The total stays within 0 and
        /// int.MaxValue. The reason names where the change came from in the log.
        /// </summary>
        public void IncreaseMainRoleCurrency(int amount, bool save, string reason)
        {
            var before = MainRoleCurrencyAmount;
            var total = (long)before + amount;
            m_StateModel.MainRoleGold = (int)Math.Max(0L, Math.Min(int.MaxValue, total));
            Debug.Log(string.Format("GLD gold {0:+#;-#;0} ({1}): {2} -> {3}", amount, reason, before, m_StateModel.MainRoleGold));
            if (save)
            {
                m_StateModel.Save();
            }
        }
    }
}
