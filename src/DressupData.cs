/// <summary>
/// Holds the current dressup category ID in one shared static instance.
/// </summary>
public class DressupData
{
    // 饰品种类
    public string CateGoryID;

    public static readonly DressupData instance = new DressupData();
}
