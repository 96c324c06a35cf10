/*
 * Marks a GameObject with a salon category set in the inspector.
 */
using UnityEngine;

public class HairsalonCategoryTag : MonoBehaviour 
{
    public HairsalonCategory category;
}
