/*
 * Provides layout and asset lookups per category for HairColor and HairDress. Any other category
 * falls back to the default cell size, an empty string, zero or null.
 */
using UnityEngine;


public static class HairsalonCategoryExtensions
{
    public static GridInfo GetGridInfo(this HairsalonCategory category)
    {
        GridInfo info = new GridInfo();
        // Padding and spacing are shared by all categories; only the cell size depends on the
        // category, and other categories keep the default cell size.
        info.padding = new RectOffset(0, 0, 10, 10);
        info.spacing = new Vector2(0, 20);
        switch (category)
        {
            case HairsalonCategory.HairColor:
                info.cellSize = new Vector2(86, 126);
                break;
            case HairsalonCategory.HairDress:
                info.cellSize = new Vector2(146, 160);
                break;
        }
        return info;
    }

    public static string GetPrefabsName(this HairsalonCategory category)
    {
        switch (category)
        {
            case HairsalonCategory.HairColor:
                return "hair_button_color";
            case HairsalonCategory.HairDress:
                return "hair_button_dress";
        }
        return string.Empty;
    }

    public static int GetItemCount(this HairsalonCategory category)
    {
        switch (category)
        {
            case HairsalonCategory.HairColor:
                return 20;
            case HairsalonCategory.HairDress:
                return 8;
        }
        // Unlisted categories report no items.
        return 0;
    }

    public static int[] GetSortArray(this HairsalonCategory category)
    {
        if (category == HairsalonCategory.HairColor)
        {
            // Gives the display order for the 20 color items as a permutation of 1 to 20, matching
            // GetItemCount. Other categories get null, so callers must check for it.
            return new int[] { 6,11,17,18,1,2,3,4,5,7,8,9,10,12,13,14,15,16,19,20};
        }
        return null;
    }

    public static string GetSpritePath(this HairsalonCategory category, bool selected)
    {
        switch (category)
        {
            case HairsalonCategory.HairColor:
                // The _02 sprite is used when selected and the _01 sprite otherwise.
                return selected ? "category/btn_ico_brush_02" :"category/btn_ico_brush_01" ;
            case HairsalonCategory.HairDress:
                return selected ? "category/btn_ico_comb_02" : "category/btn_ico_comb_01";
        }
        return string.Empty;
    }


}
