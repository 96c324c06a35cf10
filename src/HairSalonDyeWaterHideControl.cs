/*
 * Fades out the renderers s16 to s25 by step index. Awake maps keys 1 to 10 to those renderers,
 * one renderer per key. HideByIndex turns a step index into one or more keys, and Hide tweens each
 * renderer's color to transparent white over one second. ClearWaterComplete then sets the
 * materials to that same transparent color.
 */
using UnityEngine;

public class HairSalonDyeWaterHideControl : MonoBehaviour 
{
    public SkinnedMeshRenderer s16;
    public SkinnedMeshRenderer s17;
    public SkinnedMeshRenderer s18;
    public SkinnedMeshRenderer s19;
    public SkinnedMeshRenderer s20;
    public SkinnedMeshRenderer s21;
    public SkinnedMeshRenderer s22;
    public SkinnedMeshRenderer s23;
    public SkinnedMeshRenderer s24;
    public SkinnedMeshRenderer s25;

    private System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<SkinnedMeshRenderer>> dic = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<SkinnedMeshRenderer>>();

    void Awake()
    {
        dic.Add(1, new System.Collections.Generic.List<SkinnedMeshRenderer> { s16 });
        dic.Add(2, new System.Collections.Generic.List<SkinnedMeshRenderer> { s17 });
        dic.Add(3, new System.Collections.Generic.List<SkinnedMeshRenderer> { s18 });
        dic.Add(4, new System.Collections.Generic.List<SkinnedMeshRenderer> { s19 });
        dic.Add(5, new System.Collections.Generic.List<SkinnedMeshRenderer> { s20 });
        dic.Add(6, new System.Collections.Generic.List<SkinnedMeshRenderer> { s21 });
        dic.Add(7, new System.Collections.Generic.List<SkinnedMeshRenderer> { s22 });
        dic.Add(8, new System.Collections.Generic.List<SkinnedMeshRenderer> { s23 });
        dic.Add(9, new System.Collections.Generic.List<SkinnedMeshRenderer> { s24 });
        dic.Add(10, new System.Collections.Generic.List<SkinnedMeshRenderer> { s25 });
    }

    public void HideByIndex(int index)
    {
        // Step 8 fades key 10 (s25), and step 7 fades keys 7 to 9 (s22, s23 and s24). Any other
        // step fades the key equal to it; for example, 3 fades s18. A step with no key, such as 0
        // or 11, throws KeyNotFoundException.
        if (index == 8)
        {
            Hide(10);
        }
        else if (index == 7)
        {
            Hide(7);
            Hide(8);
            Hide(9);
        }
        else
        {
            Hide(index);
        }
    }

    private void Hide(int index)
    {
        System.Collections.Generic.List<SkinnedMeshRenderer> list = dic[index];
        SkinnedMeshRenderer sr = list[0];

        Color changeColor = Color.white;

        changeColor.a = 0;


        for (int i = 0; i < list.Count; i++)
        {
            if (i == 0)
            {
                // Only the first renderer carries the completion callback, with the key boxed as
                // its parameter.
                LeanTween.color(sr.gameObject, changeColor, 1f).setOnComplete(ClearWaterComplete).setOnCompleteParam(index);
            }
            else
            {
                LeanTween.color(list[i].gameObject, changeColor, 1f);
            }
        }
    }

    private void ClearWaterComplete(object obj)
    {
        // Unboxes the key that was passed through setOnCompleteParam.
        int index = (int)obj;
        Color color = Color.white;
        color.a = 0;
        System.Collections.Generic.List<SkinnedMeshRenderer> list = dic[index];
        for (int i = 0; i < list.Count; i++)
        {
            // After the tween, the final transparent color is set directly on each material.
            list[i].material.color = color; 
        }
    }

    void OnDestroy()
    {
        if (dic != null)
        {
            dic.Clear();
            dic = null;
        }
    }
}
