/*
 * Keeps popup choices as an object array in argument order; with no arguments, params yields an
 * empty array.
 */
using UnityEngine;


/// <summary>
/// エディタでポップアップを表示する際の識別用属性
/// </summary>
public class PopupAttribute : PropertyAttribute
{
    /// <summary>
    /// ポップアップ用の値
    /// </summary>
    public object[] list;

    /// <summary>
    /// ポップアップ表示用の識別属性を生成する
    /// </summary>
    /// <param name="list"></param>
    public PopupAttribute(params object[] list)
    {
        this.list = list;
    }
}
