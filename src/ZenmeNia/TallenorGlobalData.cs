using Game;

namespace ZenmeNia
{
    /// <summary>
    /// The global data of the game, bound once in the root context; Init runs after injection.
    /// TallenorMainController keeps the scene ids as scenes are entered.
    /// </summary>
    public class TallenorGlobalData
    {
        public TallenorSceneID CurSceneID { get; internal set; }
        public TallenorSceneID BackToSceneID { get; set; }

        [PostConstruct]
        protected virtual void Init()
        {
        }

        public virtual bool IsDebugMode
        {
            get { return false; }
        }

        /// <summary>
        /// Drops the unlocks that rewarded videos granted for the visit of a scene; called when a
        /// scene is entered.
        /// </summary>
        public virtual void ClearRvRelease()
        {
        }
    }
}
