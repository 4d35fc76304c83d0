/*
 * Holds the outer limits for a two-handle slider; both values are stored exactly as given.
 */
using UnityEngine;


/// <summary>
/// ２つのスライダー値の指定ができるスライダーを表示するためのアトリビュート
/// </summary>
public class MinMaxRangeAttribute : PropertyAttribute
{
    public float minLimit, maxLimit;
    public MinMaxRangeAttribute(float minLimit, float maxLimit)
    {
        this.minLimit = minLimit;
        this.maxLimit = maxLimit;
    }
}
