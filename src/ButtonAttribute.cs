/*
 * Records a method name, button text and arguments for an editor button attached to a field;
 * AllowMultiple lets one field carry several buttons, and Inherited keeps them on derived classes.
 */
using System;
using UnityEngine;

/// <summary>
/// スクリプトのコンポーネントのエディタでボタンを表示するためのエディタ拡張に使用する識別用の属性
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
public class ButtonAttribute : PropertyAttribute
{
    /// <summary>
    /// 識別用属性を生成する
    /// </summary>
    /// <param name="func">ボタンを押したときに呼ばれるメソッドの名前</param>
    /// <param name="name">ボタンの表示テキスト</param>
    /// <param name="param">メソッドに渡すパラメータ</param>
    public ButtonAttribute(string func, string name = "", params object[] param)
    {
        this.Func = func;

        // Only an exact empty string falls back: the default gives Name == func, e.g.
        // [Button("Search")] shows Search, while a null name stays null.
        if(name == string.Empty)
        {
            this.Name = func;
        }
        else
        {
            this.Name = name;
        }

        this.Param = param;
    }

    /// <summary>
    /// ボタンを押したときに呼ばれるメソッドの名前
    /// </summary>
    public string Func { get; private set; }

    /// <summary>
    /// ボタンの表示テキスト
    /// </summary>
    public string Name { get; private set; }

    /// <summary>
    /// メソッドに渡すパラメータ
    /// </summary>
    public object[] Param { get; private set; }
}
