namespace Game
{
    /// <summary>
    /// A prop the main role holds: the prop role's config id and the item it shows.
    /// </summary>
    public class GameGLDRolePropData
    {
        public string PropId { get; set; }
        public string PropItemId { get; set; }

        public GameGLDRolePropData()
        {
        }

        public GameGLDRolePropData(string propId, string propItemId)
        {
            PropId = propId;
            PropItemId = propItemId;
        }
    }
}
