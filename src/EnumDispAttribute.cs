/*
 * Stores one label string for a field, class or enum; the constructor copies it unchanged, so a null
 * label stays null.
 */
using System;
using UnityEngine;

/// <summary>
/// エディタ上で値を表示するためのアトリビュート
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Class | AttributeTargets.Enum)]
public class EnumDispAttribute : PropertyAttribute
{
    /// <summary>ラベルのテキスト</summary>
    public string label;


    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="label">ラベルのテキスト</param>
    public EnumDispAttribute(string label)
    {
        this.label = label;
    }
}
