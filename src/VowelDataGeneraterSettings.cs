using System;

using UnityEngine;

/// <summary>母音データの設定</summary>
[Serializable]
public class VowelDataGeneraterSettings
{
    /// <summary>設定ファイルのある場所</summary>
    public string Path_Voice = "/The Lock/";
    /// <summary>調整前スコア算出時の基準とする母音aの第一フォルマント平均値</summary>
    public float aCenterF1 = 0f;
    /// <summary>調整前スコア算出時の基準とする母音aの第二フォルマント平均値</summary>
    public float aCenterF2 = 0f;
    /// <summary>調整前スコア算出時の基準とする母音iの第一フォルマント平均</summary>
    public float iCenterF1 = 0f;
    /// <summary>調整前スコア算出時の基準とする母音iの第二フォルマント平均</summary>
    public float iCenterF2 = 0f;
    /// <summary>調整前スコア算出時の基準とする母音uの第一フォルマント平均</summary>
    public float uCenterF1 = 0f;
    /// <summary>調整前スコア算出時の基準とする母音uの第二フォルマント平均</summary>
    public float uCenterF2 = 0f;
    /// <summary>調整前スコア算出時の基準とする母音eの第一フォルマント平均</summary>
    public float eCenterF1 = 0f;
    /// <summary>調整前スコア算出時の基準とする母音eの第二フォルマント平均</summary>
    public float eCenterF2 = 0f;
    /// <summary>調整前スコア算出時の基準とする母音oの第一フォルマント平均</summary>
    public float oCenterF1 = 0f;
    /// <summary>調整前スコア算出時の基準とする母音oの第二フォルマント平均</summary>
    public float oCenterF2 = 0f;
    /// <summary>母音aの切り出し位置（何サンプル目から参照してるか）</summary>
    public int aSample = 0;
    /// <summary>母音iの切り出し位置（何サンプル目から参照してるか）</summary>
    public int iSample = 0;
    /// <summary>母音uの切り出し位置（何サンプル目から参照してるか）</summary>
    public int uSample = 0;
    /// <summary>母音eの切り出し位置（何サンプル目から参照してるか）</summary>
    public int eSample = 0;
    /// <summary>母音oの切り出し位置（何サンプル目から参照してるか）</summary>
    public int oSample = 0;

    /// <summary>線形予測の次数</summary>
    public int lpcOrder = 28;
    /// <summary>切り出す区間終端のサンプル位置（何サンプル目から見ていくか）</summary>
    public int sampleNum = 954;
    /// <summary>スコア正規化の折衷度合い</summary>
    public int NormalizeOrder = 10;

    /// <summary>クリップ管理部分の表示非表示フラグ</summary>
    public bool Foldout_CallibClip = true;
    /// <summary>クリップデータ管理部分の表示非表示フラグ</summary>
    public bool Foldout_CallibData = true;

    /// <summary>音量が基準以上の時だけ調査するかどうか。ディフォルトfalse</summary>
    public bool isVolumeCheck = false;
    /// <summary>berアルゴリズムが0/0の値を返すことによって発生する異常値対策の為、ベースになるデータを使って母音のフォルマントを抽出するかどうか。ディフォルトtrue</summary>
    public bool isUseBaseSampleNum = true;
    /// <summary>母音データをランク付けする際に補正値としてnormalizeを使用するかどうか。ディフォルトfalse</summary>
    public bool isNormalize = false;
}
