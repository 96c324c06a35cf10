/// <summary>
/// The face area a clear-tool collider covers.
/// </summary>
public enum MakeupClearTag
{
    Cheek,
    Eye,
    Mouth,
    face,
}
