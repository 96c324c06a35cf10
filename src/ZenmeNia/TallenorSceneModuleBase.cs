using Game;

namespace ZenmeNia
{
    /// <summary>
    /// The module of one scene; TallenorMainController.EnterScene adds it before the scene loads and
    /// cleans it when the next scene is entered. It binds itself so that the scene's views can inject it.
    /// </summary>
    public class TallenorSceneModuleBase : TallenorModuleBase
    {
        public class SceneData
        {
            public TallenorSceneID sceneId;
        }

        private readonly SceneData m_Data = new SceneData();

        public SceneData Data
        {
            get { return m_Data; }
        }

        protected override void InitDatas()
        {
            base.InitDatas();
            BindValue<TallenorSceneModuleBase>(this);
        }

        protected override void CleanDatas()
        {
            Unbind<TallenorSceneModuleBase>();
            base.CleanDatas();
        }
    }
}
