/*
 * Per-speaker store of vowel data: a list of VowelData keyed by voice_name, where Add inserts or
 * updates and Clear empties the list. Both methods recreate Data when it is null.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// 各声優の母音フォルマント周波数値を全て格納するクラス
/// </summary>
[Serializable]
public class VowelDataSet
{
    /// <summary>各声優の母音フォルマント周波数値を格納するリスト</summary>
    public List<VowelData> Data;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public VowelDataSet()
    {
        Data = new List<VowelData>();
    }
    
    /// <summary>
    /// リストの末尾に第一フォルマント周波数と第二フォルマント周波数を追加。
    /// 追加場所に既に値があればそのフォルマント周波数値を上書き
    /// </summary>
    /// <param name="data">リストの要素</param>
    public void Add(VowelData data)
    {
        if(Data == null)
            Data = new List<VowelData>();

        for (int i = 0, l = Data.Count; i < l; i++)
        {
            // The match is an exact, case-sensitive string compare, and only the first match is
            // updated; its vowels then point to the same array as the argument, so later edits
            // show in both.
            if (Data[i].voice_name == data.voice_name)
            {
                Data[i].vowels = data.vowels;
                return;
            }
        }
        Data.Add(data);
    }

    public void Clear()
    {
        if (Data != null)
            Data.Clear();
        else
            Data = new List<VowelData>();
    }
}

/// <summary>
/// 音声再生で得た音声のピーク周波数値を格納するクラス
/// </summary>
[Serializable]
public class VowelData
{
    /// <summary>役者名</summary>
    public string voice_name;
    /// <summary>母音データ 5つ</summary>
    public string[] vowels;
}
