/*
 * Stores integer bounds for a slider exactly as given; being ints, they cannot express fractional
 * limits, and min is not checked against max.
 */
using UnityEngine;


/// <summary>
/// スライダーでの表示を行う際の識別用属性
/// </summary>
public class SliderAttribute : PropertyAttribute
{
    /// <summary>
    /// スライダーの最小値
    /// </summary>
    public int min;

    /// <summary>
    /// スライダーの最大値
    /// </summary>
    public int max;

    /// <summary>
    /// スライダー表示用の識別属性を生成
    /// </summary>
    /// <param name="min">最小値</param>
    /// <param name="max">最大値</param>
    public SliderAttribute(int min, int max)
    {
        this.min = min;
        this.max = max;
    }
}
