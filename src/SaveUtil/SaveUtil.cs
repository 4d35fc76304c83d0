/*
 * Supplies save-data types and storage through a FastPrefs store. SaveDataBase carries an IsUpdate
 * dirty flag; SaveBitFlag and SaveBitCount pack booleans and small counters into int lists that
 * JsonUtility can write. SaveSet pairs one save object with a prefs store: Save and BackUp write
 * the object as JSON under its runtime type name and flush, and Load overwrites the object's
 * fields from that entry. Save writes only when IsUpdate is set and clears it afterwards, while
 * BackUp writes unconditionally to a given directory.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using SaveUtil;
using Preference;
using AB;

/// <summary>
/// Holds one backup's episode, character, directory and timestamp; Initialize can reassign all four
/// after construction.
/// </summary>
public class BackUpData
{
    public BackUpData(UIDef.Episode ep, UIDef.Chara chara, string dir, System.DateTime timestamp)
    {
        Initialize(ep, chara, dir, timestamp);
    }

    public UIDef.Episode EpisodeInfo        { get { return _EpisodeInfo; } }
    public UIDef.Chara CharacterInfo        { get { return _CharacterInfo; } }
    public string DirectoryPath             { get { return _DirectoryPath; } }
    public System.DateTime TimeStamp        { get { return _TimeStamp; } }

    public void Initialize(UIDef.Episode ep, UIDef.Chara chara, string dir, System.DateTime timestamp)
    {
        _EpisodeInfo = ep;
        _CharacterInfo = chara;
        _DirectoryPath = dir;
        _TimeStamp = timestamp;
    }

    public override string ToString()
    {
        return _TimeStamp + " : Episode = " + _EpisodeInfo.ToString() + ", Character = " + _CharacterInfo + ", Path = " + _DirectoryPath;
    }

    private UIDef.Episode _EpisodeInfo;
    private UIDef.Chara _CharacterInfo;
    private string _DirectoryPath;
    private System.DateTime _TimeStamp;
}


namespace SaveUtil
{
    /// <summary>
    /// 保存するデータのクラス
    /// bool / int / string さえしようしていればPreferenceへ保存可能
    /// </summary>
    [System.Serializable]
    public class SaveDataBase : System.ICloneable
    {
        public SaveDataBase()
        {
        }

        /// <summary>
        /// 更新通知
        /// </summary>
        public bool IsUpdate { get; set; }

        /// <summary>
        /// クローン生成
        /// </summary>
        public virtual object Clone()
        {
            // MemberwiseClone is shallow: reference fields such as lists stay shared between the
            // clone and the original.
            return this.MemberwiseClone();
        }

        /// <summary>
        /// 復元
        /// </summary>
        /// <param name="withFlush">Prefsもリセットするか</param>
        public void Recover<T>(bool withFlush = false) where T : SaveDataBase
        {
            // Hands this instance and the flush choice to SaveDataManager.I, with T as the target
            // type.
            SaveDataManager.I.RecoverySaveData<T>(this, withFlush);
        }
    }

    /// <summary>
    /// ビット構造を使ったフラグクラス
    /// </summary>
    [System.Serializable]
    public class SaveBitFlag
    {
        //セーブできるビット数は32bit環境を考えて32固定
        public const int MAX_BIT = 32;
        /// <summary>
        /// When true, every word added to FlagList starts as ~0, i.e. all 32 bits set, so flags
        /// never set read as true.
        /// </summary>
        bool _ActivateAllFlag;
        public List<int> FlagList = new List<int>();

        public SaveBitFlag()
        {
            Init(false);
        }

        public SaveBitFlag(bool flag)
        {
            Init(flag);
        }

        void Init(bool flag)
        {
            _ActivateAllFlag = flag;
        }

        /// <summary>
        /// フラグ(bit)を編集する
        /// </summary>
        public void SetFlag(int idx, bool flag)
        {
            // Index 70, for example, goes to word 70 / 32 = 2, bit 70 % 32 = 6. A negative index
            // skips the growth loop and the list indexer then throws.
            var bitidx = idx % MAX_BIT;
            var listidx = idx / MAX_BIT;

            //最大値を超えた値は参照できないので拡張する
            while (listidx >= FlagList.Count)
            {
                int tmpdata = 0;
                if (_ActivateAllFlag) tmpdata = ~tmpdata;
                FlagList.Add(tmpdata);
            }

            int listdata = FlagList[listidx];

            if (flag)
            {
                //フラグをたてたいのでその要素だけ1にしてORを取る
                int data = 1 << bitidx;
                // Bit 31 is the sign bit, and 1 << 31 sets it like any other bit.
                listdata |= data;
            }
            else
            {
                //フラグを下したいのでその要素だけ0にしてANDを取る
                int data = 1 << bitidx;
                data = ~data;
                listdata &= data;
            }

            FlagList[listidx] = listdata;
        }

        /// <summary>
        /// フラグを取得する
        /// </summary>
        public bool GetFlag(int idx)
        {
            var bitidx = idx % MAX_BIT;
            var listidx = idx / MAX_BIT;
            while (listidx >= FlagList.Count)
            {
                int tmpdata = 0;
                if (_ActivateAllFlag) tmpdata = ~tmpdata;
                FlagList.Add(tmpdata);
            }

            var listdata = FlagList[listidx];

            //指定位置までシフトしてビットが立っているかどうか
            return (listdata >> bitidx & 1) == 1;
        }
    }

    /// <summary>
    /// ビット構造を使ったカウントクラス
    /// </summary>
    [System.Serializable]
    public class SaveBitCount
    {
        //セーブできるビット数は32bit環境を考えて32固定
        public const int MAX_BIT = 32;

        //1つのキーに割り当てるビット数
        public readonly int COUNT_BIT = 4;

        //カウント最大値
        public readonly int MAX_COUNT = 15;


        public List<int> CountList = new List<int>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SaveBitCount()
        {
            // readonly fields may be assigned in a constructor; this one keeps the default 4 bits
            // with maximum 15.
            COUNT_BIT = 4;
            MAX_COUNT = 15;
        }

        /// <summary>
        /// 指定のビット数で初期化する
        /// </summary>
        /// <param name="num">割り当てるビット数</param>
        public SaveBitCount(int num)
        {
            COUNT_BIT = num;
            // The maximum is every bit of the slot set, e.g. 3 bits give 2^3 - 1 = 7; it doubles
            // as the mask for clearing and reading.
            MAX_COUNT = (int) Mathf.Pow(2, num) - 1; //割り当てたビットのフルビットで設定できる最大値にする
        }

        /// <summary>
        /// カウントを設定する
        /// </summary>
        /// <param name="idx">カウントの添え字</param>
        /// <param name="value">設定する値　0から割り当てたビットの最大値までに丸められる</param>
        public void SetCount(int idx, int value)
        {
            // Out-of-range values are clamped, e.g. 20 becomes 15 with 4-bit slots and -3 becomes
            // 0.
            value = Mathf.Clamp(value, 0, MAX_COUNT);

            // The slot starts at bit idx * COUNT_BIT overall; with 4-bit slots idx 9 starts at bit
            // 36, so word 1, bit 4.
            var bitidx = (idx * COUNT_BIT) % MAX_BIT;
            var listidx = (idx * COUNT_BIT) / MAX_BIT;

            //配列の要素数が足りなければ拡張する
            while ((idx * COUNT_BIT + COUNT_BIT - 1) / MAX_BIT >= CountList.Count)
            {
                CountList.Add(0);
            }
            int listdata = CountList[listidx];

            //刺したいカウントを0でクリアして
            int data = MAX_COUNT << bitidx;
            data = ~data;
            listdata &= data;

            //新しいカウント値をいれる
            int ndata = value << bitidx;
            listdata |= ndata;

            CountList[listidx] = listdata;

            //ワード境界をまたぐ場合は上位ビットを次の要素へいれる
            if (bitidx + COUNT_BIT > MAX_BIT)
            {
                int shift = MAX_BIT - bitidx;
                CountList[listidx + 1] = (CountList[listidx + 1] & ~(MAX_COUNT >> shift)) | (value >> shift);
            }
        }

        /// <summary>
        /// カウントを取得する
        /// </summary>
        /// <returns>カウント</returns>
        /// <param name="idx">カウントの添え字</param>
        public int GetCount(int idx)
        {
            var bitidx = (idx * COUNT_BIT) % MAX_BIT;
            var listidx = (idx * COUNT_BIT) / MAX_BIT;
            while ((idx * COUNT_BIT + COUNT_BIT - 1) / MAX_BIT >= CountList.Count)
            {
                CountList.Add(0);
            }

            int bt = (int)((uint)CountList[listidx] >> bitidx);
            if (bitidx + COUNT_BIT > MAX_BIT) bt |= CountList[listidx + 1] << (MAX_BIT - bitidx);

            //ビットシフトで位置あわせして割り当てたビットだけ返す
            return bt & MAX_COUNT;
        }
    }

    [System.Serializable]
    public class SaveSet
    {
        public SaveDataBase SaveData;
        public FastPrefs Prefs;

        public SaveSet(SaveDataBase data, FastPrefs prefs)
        {
            this.SaveData = data;
            this.Prefs = prefs;

            // セーブニュー解析に失敗してたら処理を渡す
            if (Prefs.LastDeserializationFailed && data is IPrefsBrokenDetection)
            {
                var inter = data as IPrefsBrokenDetection;
                inter.OnPrefsBrokenDetected();
            }
        }

        /// <summary>
        /// 保存する
        /// </summary>
        public void Save()
        {
            // Nothing is written unless IsUpdate was set after a change.
            if (!SaveData.IsUpdate) return;

            var data = JsonUtility.ToJson(SaveData);
            // The entry key is the full type name, so two save objects of the same type in one
            // store overwrite each other.
            Prefs.SetString(SaveData.GetType().ToString(), data);
            // The version check runs before Flush; on a mismatch OnDifferentVersion sets the
            // stored version to 1 so the flushed data carries it.
            Prefs.CheckValidVersion(1, OnDifferentVersion);
            Prefs.Flush();

            //保存したのでフラグを下ろす
            SaveData.IsUpdate = false;
        }

        /// <summary>
        /// バックアップ来事物
        /// </summary>
        /// <param name="targetDirectory">退避先フォルダ</param>
        public void BackUp(string targetDirectory)
        {
            // Unlike Save, this ignores and keeps IsUpdate, and flushes to targetDirectory.
            var data = JsonUtility.ToJson(SaveData);
            Prefs.SetString(SaveData.GetType().ToString(), data);
            Prefs.CheckValidVersion(1, OnDifferentVersion);
            Prefs.Flush(targetDirectory);
        }

        /// <summary>
        /// 読み込む
        /// </summary>
        public void Load()
        {
            // When the version check returns false nothing is read and SaveData keeps its current
            // values.
            if (!Prefs.CheckValidVersion(1, OnDifferentVersion)) return;

            var k = SaveData.GetType().ToString();

            if (!Prefs.HasKey(k)) return;

            var data = Prefs.GetString(k);
            // FromJsonOverwrite fills the existing object, so fields missing from the stored JSON
            // keep their current values.
            JsonUtility.FromJsonOverwrite(data, SaveData);
        }

        public void OnDifferentVersion(int ver, FastPrefs prefs)
        {
            // The stored version is set to 1 and the old version is logged.
            prefs.UpdateVersion(1);
            Debug.Log("SaveData.cs:セーブデータと現在のアプリのバージョンが違います.file:" + ver);
            return;
        }
    }
}
