using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The layout of an item grid: padding, cell size and spacing.
/// </summary>
public class GridInfo
{
    public RectOffset padding = new RectOffset();
    public Vector2 cellSize;
    public Vector2 spacing;
}

public static class GridInfoExtensions
{
    public static void SetInfo(this GridLayoutGroup grid, GridInfo info)
    {
        grid.padding = info.padding;
        grid.cellSize = info.cellSize;
        grid.spacing = info.spacing;
    }
}
