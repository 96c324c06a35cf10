/*
 * Holds process-wide salon state behind the lazily created Instance: the current hair color, step
 * lists, a drag flag, the shared shampoo counter and a win increase value. It also provides
 * helpers for hair colors and random hair IDs. Init must run before AddFinishedCategory, since
 * Init creates completeStepList and resets shampooCount.
 */
using UnityEngine;
using System.Collections.Generic;

public class HairSalonData
{
    private static HairSalonData _this;
    private float _winIncrease;
    public Color currentHairColor;
    public List<HairsalonCategory> finishStepList;
    public List<HairsalonCategory> completeStepList;
    public bool canDrag;
    /// <summary>
    /// Incremented by every shampoo view's handler, so progress is shared across those views until
    /// Init resets it.
    /// </summary>
    public int shampooCount = 0;
    

    public static float baseWinIncrease = 0.05f;

    public static HairSalonData Instance
    {
        get
        {
            if (_this == null)
            {
                _this = new HairSalonData();
            }
            return _this;
        }
    }

    /// <summary>
    /// 按index生成染发颜色
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public Color GetChangeColorByIndex(int index)
    {
        // The index is 1-based: 1 reads the first entry and 21 the last, and any value outside 1
        // to 21 throws. Each entry is an RRGGBBAA hex code, parsed after a leading #.
        string[] codeArr = new string[]{
			"FFFFFFFF",
			"222032FF",
			"FFC46CFF",
			"FDC718FF",
			"FF930BFF",
			"AE5600FF",
			"EE4F2BFF",
			"723224FF",
			"90583AFF",
			"C6474AFF",
			"C32715FF",
			"F03434FF",
			"F03486FF",
			"F74EF9FF",
			"9912E1FF",
			"672DE2FF",
			"2972EAFF",
			"26BEF0FF",
			"36EEC8FF",
			"45D746FF",
			"9FD745FF"
		};
        Color _outColor = Color.white;
        ColorUtility.TryParseHtmlString("#" + codeArr[index - 1], out _outColor);
        return _outColor;
    }

    public float winIncrease
    {
        get
        {
            return this._winIncrease;
        }
        set
        {
            this._winIncrease = value;
        }
    }

    public void clearWinIncrease()
    {
        this._winIncrease = 0F;
    }

    public static string GetRandomHairID()
    {
        int max = HairsalonCategory.HairDress.GetItemCount();
        // Random.Range with ints excludes the max, so the +1 makes rd run from 1 to 8; for
        // example, rd 5 gives hair_005_001.
        int rd = Random.Range(1, max + 1);
        return string.Format("hair_{0:D3}_001",rd);
    }

    public void ChangeHairColor(GameObject pObj, Color pColor)
    {
        Material resMaterial = pObj.GetComponentInChildren<SkinnedMeshRenderer>().material;
        // The first child SkinnedMeshRenderer must use a ProceduralMaterial. Reading .material
        // gives that renderer its own material instance to recolor.
        ProceduralMaterial resProcMaterial = resMaterial as ProceduralMaterial;
        resProcMaterial.SetProceduralColor("Output_Color", pColor);
        // Textures are rebuilt so the new Output_Color input takes effect.
        resProcMaterial.RebuildTextures();
    }

    public static Color GetRandomHairColor()
    {
        // The upper bound is exclusive, so rd runs from 1 to 21 and covers every entry of the
        // color table.
        int rd = Random.Range(1, 22);

        return Instance.GetChangeColorByIndex(rd);
    }

    public void Init()
    {
        this.completeStepList = new List<HairsalonCategory>();
        shampooCount = 0;
    }

    public void AddFinishedCategory(HairsalonCategory category)
    {
        // Keeps the list free of duplicates, in the order categories were first reported.
        if (!completeStepList.Contains(category))
        {
            completeStepList.Add(category);
        }
    }
}
