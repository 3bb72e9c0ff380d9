/*
 * Public per-collider flags and a score bonus, set on the component.
 */
using UnityEngine;

public class ColliderOptionsComponent : MonoBehaviour
{
    public bool IsGrindRail;
    public bool IsFatal;
    public bool IsTrigger;
    public bool AwardScore;
    public int ScoreBonus;
    public bool EasyGrind;
}
