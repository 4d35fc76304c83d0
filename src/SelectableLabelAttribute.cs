/*
 * Stores one label string for a field or class; the constructor copies it unchanged, so a null
 * text stays null.
 */
using System;
using UnityEngine;

/// <summary>
/// エディタ上で選択可能なラベルを表すアトリビュート
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Class)]
public class SelectableLabelAttribute : PropertyAttribute
{
    /// <summary>ラベルのテキスト</summary>
    public string text;


    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="text">ラベルのテキスト</param>
    public SelectableLabelAttribute(string text)
    {
        this.text = text;
    }
}
