/*
 * Builds, on first request, a fixed table of twenty hair-dye presets and hands them out by a
 * 1-based colour number. HairPaintingData is the preset record: a target hue in degrees, a flag
 * saying whether the painters swap the pattern's hue at all, and two Vector3 adjustments passed
 * along with it. HairColorData is a lazily created singleton whose private constructor fills the
 * list, so every caller shares the same preset objects. GetPaintData maps a colour number to its
 * slot and returns null outside the table.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Game
{
    [System.Serializable]
    public class HairPaintingData
    {
        /// <summary>
        /// Hue in degrees; both painters divide it by 359 before passing it on, so 36 becomes about
        /// 0.100.
        /// </summary>
        public float hue;
        /// <summary>
        /// Set to the entry's 1-based position in the list, but GetPaintData finds entries by
        /// position and never reads this field.
        /// </summary>
        public int index;
        /// <summary>
        /// When false, PaintPixel leaves the pattern colour unchanged and hue is ignored.
        /// </summary>
        public bool replaceHue = true;

        /// <summary>
        /// InitPaintData keeps these defaults unless an entry overrides them; only entries 4, 19
        /// and 20 give lightFix and saturationFix values of their own.
        /// </summary>
        public Vector3 saturationFix = new Vector3(0, 1f, 0.1f);
        public Vector3 lightFix = new Vector3(2f, 0.5f, 3f);
    }
    public class HairColorData
    {
        /// <summary>
        /// Holds the presets in colour-number order, so list position i serves colour number i + 1.
        /// </summary>
        List<HairPaintingData> paintingDatas;

        private HairColorData()
        {
            InitPaintData();
        }

        /// <summary>
        /// Created on the first read of Instance and kept for the rest of the run; because the
        /// constructor is private, this property is the only way to reach the table.
        /// </summary>
        private static HairColorData _this = null;
        public static HairColorData Instance
        {
            get
            {
                if (_this == null)
                {
                    _this = new HairColorData();
                }
                return _this;
            }
        }

        /// <summary>
        /// Fills the list in colour-number order and creates a fresh HairPaintingData before each
        /// entry, so no two slots share one object. Entries are appended, not sorted by hue: entry
        /// 18 has hue 58 and entry 20 has hue 21, so neighbouring numbers need not be neighbouring
        /// colours. Inserting or removing an entry shifts every later colour number.
        /// </summary>
        private void InitPaintData()
        {

            paintingDatas = new List<HairPaintingData>();

            HairPaintingData paintData = new HairPaintingData();

            //黑
            paintData.replaceHue = false;
            // Entry 1 turns hue replacement off, so its hue of 0 has no effect when painting.
            paintData.hue = 0;
            paintData.saturationFix = new Vector3(0, 1f, 0.1f);
            paintData.index = 1;
            paintingDatas.Add(paintData);

            paintData = new HairPaintingData();

            //红
            paintData.replaceHue = true;
            paintData.hue = 11f;
            paintData.saturationFix = new Vector3(0, 1f, 0.1f);
            paintData.index = 2;
            paintingDatas.Add(paintData);

            paintData = new HairPaintingData();

            //橘
            paintData.replaceHue = true;
            paintData.hue = 26f;
            paintData.saturationFix = new Vector3(0, 1f, 0.1f);
            paintData.index = 3;
            paintingDatas.Add(paintData);

            paintData = new HairPaintingData();

            //棕
            paintData.replaceHue = true;
            paintData.hue = 36f;
            // Entry 4 is one of the three entries that override both adjustment vectors instead of
            // keeping the field defaults.
            paintData.saturationFix = new Vector3(1.1f, 1f, -0.2f);
            paintData.lightFix = new Vector3(0.4f, 0.9f, -0.05f);
            paintData.index = 4;
            paintingDatas.Add(paintData);


            paintData = new HairPaintingData();

            //绿
            paintData.replaceHue = true;
            paintData.hue = 80f;
            paintData.saturationFix = new Vector3(0, 1f, 0.1f);
            paintData.index = 5;
            paintingDatas.Add(paintData);

            paintData = new HairPaintingData();

            //绿
            paintData.replaceHue = true;
            paintData.hue = 98f;
            paintData.saturationFix = new Vector3(0, 1f, 0.1f);
            paintData.index = 6;
            paintingDatas.Add(paintData);


            paintData = new HairPaintingData();

            //绿
            paintData.replaceHue = true;
            paintData.hue = 118;
            paintData.saturationFix = new Vector3(0, 1f, 0.1f);
            paintData.index = 7;
            paintingDatas.Add(paintData);

            paintData = new HairPaintingData();

            //青
            paintData.replaceHue = true;

            paintData.hue = 172;
            paintData.saturationFix = new Vector3(0, 1f, 0.1f);
            paintData.index = 8;
            paintingDatas.Add(paintData);

            paintData = new HairPaintingData();

            //青
            paintData.replaceHue = true;

            paintData.hue = 192;
            paintData.saturationFix = new Vector3(0, 1f, 0.1f);
            paintData.index = 9;
            paintingDatas.Add(paintData);

            paintData = new HairPaintingData();

            //青
            paintData.replaceHue = true;

            paintData.hue = 214;
            paintData.saturationFix = new Vector3(0, 1f, 0.1f);
            paintData.index = 10;
            paintingDatas.Add(paintData);


            paintData = new HairPaintingData();

            //蓝
            paintData.replaceHue = true;

            paintData.hue = 234;
            paintData.saturationFix = new Vector3(0, 1f, 0.1f);
            paintData.index = 11;
            paintingDatas.Add(paintData);

            paintData = new HairPaintingData();

            //蓝
            paintData.replaceHue = true;

            paintData.hue = 259;
            paintData.saturationFix = new Vector3(0, 1f, 0.1f);
            paintData.index = 12;
            paintingDatas.Add(paintData);

            paintData = new HairPaintingData();

            //紫
            paintData.replaceHue = true;

            paintData.hue = 271;
            paintData.saturationFix = new Vector3(0, 1f, 0.1f);
            paintData.index = 13;
            paintingDatas.Add(paintData);

            paintData = new HairPaintingData();

            //紫
            paintData.replaceHue = true;

            paintData.hue = 291;
            paintData.saturationFix = new Vector3(0, 1f, 0.1f);
            paintData.index = 14;
            paintingDatas.Add(paintData);

            paintData = new HairPaintingData();

            //紫
            paintData.replaceHue = true;

            paintData.hue = 316;
            paintData.saturationFix = new Vector3(0, 1f, 0.1f);
            paintData.index = 15;
            paintingDatas.Add(paintData);

 
            paintData = new HairPaintingData();

            //粉
            paintData.replaceHue = true;

            paintData.hue = 333;
            paintData.saturationFix = new Vector3(0, 1f, 0.1f);
            paintData.index = 16;
            paintingDatas.Add(paintData);


            paintData = new HairPaintingData();

            //粉
            paintData.replaceHue = true;

            paintData.hue = 348;
            paintData.saturationFix = new Vector3(0, 1f, 0.1f);
            paintData.index = 17;
            paintingDatas.Add(paintData);

            paintData = new HairPaintingData();

            //金
            paintData.replaceHue = true;
            paintData.hue = 58;
            paintData.saturationFix = new Vector3(0, 1f, 0.1f);
            paintData.index = 18;
            paintingDatas.Add(paintData);


            paintData = new HairPaintingData();

            //灰
            paintData.replaceHue = true;
            paintData.hue = 241;
            // Entry 19 uses 0.06 as its middle saturation component, where every other entry uses
            // 1.
            paintData.saturationFix = new Vector3(1.1f, 0.06f, 0.01f);
            paintData.lightFix = new Vector3(0.9f, 0.9f, 0.1f);
            paintData.index = 19;

            paintingDatas.Add(paintData);

            paintData = new HairPaintingData();

            //橙
            paintData.replaceHue = true;
            paintData.hue = 21f;
            paintData.saturationFix = new Vector3(1.1f, 1f, 0.01f);
            paintData.lightFix = new Vector3(0.1f, 0.5f, 0f);
            paintData.index = 20;

            paintingDatas.Add(paintData);
        }

        /// <summary>
        /// Turns a 1-based colour number into a list slot: 4 gives slot 3, the entry with hue 36.
        /// Zero, negative numbers and anything above the count (21 with the current table) return
        /// null instead of throwing, so callers must handle a missing preset.
        /// </summary>
        public HairPaintingData GetPaintData(int color_index)
        {
            int index = color_index - 1;
            if (index < 0 || index >= paintingDatas.Count)
            {
                return null;
            }
            return paintingDatas[index];
        }
    }
}
