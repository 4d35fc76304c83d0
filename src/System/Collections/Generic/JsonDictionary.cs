/// @file JsonDictionary.cs

using System.Collections;
using System.Collections.Generic;
using System.Linq;

//**********************************************************************************************************************

namespace System.Collections.Generic
{
    /// <summary>
    /// JSONでシリアライズ可能なDictionaryクラス.
    /// </summary>
    /// <remarks>
    /// DictionaryをそのままJSONにすると、
    /// "Dictionary"の内部が"(key:"0",value:"data"),(key:"1",value:"data")" のように、
    /// 必ずkeyを"0"〜から始まるint型のデータとしてしかリストを作成してくれないので、
    /// このクラスを使用します。
    /// </remarks>
    [SerializableAttribute()]
    public class JsonDictionary<TKey, TValue> : UnityEngine.ISerializationCallbackReceiver
    {
        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public JsonDictionary()
        {
            // Initialize creates the empty dictionary and lists, then OnAfterDeserialize moves any
            // list contents into the dictionary and clears the lists.
            Initialize();
            OnAfterDeserialize();
        }

        /// <summary>
        /// 要素から初期化を行います.
        /// </summary>
        public JsonDictionary(KeyValuePair<TKey, TValue>[] pairs)
        {
            Initialize();

            // Pairs are staged in the parallel lists and then copied in by OnAfterDeserialize; a
            // duplicate key makes Dictionary.Add throw, and a null array throws here.
            foreach (var pair in pairs)
            {
                _KeyList.Add(pair.Key);
                _ValueList.Add(pair.Value);
            }

            OnAfterDeserialize();
        }

        /// <summary>
        /// Dictionaryを取得します.
        /// </summary>
        public Dictionary<TKey, TValue> Data
        {
            get
            {
                return _Dictionary;
            }
        }

        /// <summary>
        /// Not serialized; the two lists below are the only serialized form, parallel so that index
        /// i of each forms one entry.
        /// </summary>
        private Dictionary<TKey, TValue> _Dictionary;   ///!< Dictionaryデータ.
        /// <summary>
        /// The lists hold data only between OnBeforeSerialize and OnAfterDeserialize; otherwise
        /// they are left empty.
        /// </summary>
        [UnityEngine.SerializeField]
        private List<TKey> _KeyList;                    ///!< Dictionaryのキー配列.
        [UnityEngine.SerializeField]
        private List<TValue> _ValueList;                ///!< Dictionaryの値配列.

        //------------------------------------------------------------------

        /// <summary>
        /// 初期化処理.
        /// </summary>
        private void Initialize()
        {
            if (_Dictionary == null)
            {
                _Dictionary = new Dictionary<TKey, TValue>();
            }
            if (_KeyList == null)
            {
                _KeyList = new List<TKey>();
            }
            if (_ValueList == null)
            {
                _ValueList = new List<TValue>();
            }

            // Surplus items are dropped from the end of the longer list, e.g. 5 keys and 3 values
            // leave 3 of each.
            int key_count = _KeyList.Count;
            int val_count = _ValueList.Count;

            // リストのサイズが合わない場合、どちらか多い方から削除する.
            while (key_count > val_count)
            {
                --key_count;
                _KeyList.RemoveAt(key_count);
            }
            while (key_count < val_count)
            {
                --val_count;
                _ValueList.RemoveAt(val_count);
            }
        }

        //==============================================================================================================
        // ISerializationCallbackReceiver

        /// <summary>
        /// JSONにコンバートする前に、Dictionaryの中身をコピーして配列化しておきます.
        /// </summary>
        public void OnBeforeSerialize()
        {
            // 初期化が終わってない場合はそのまま返す.
            if (_Dictionary == null)
            {
                // Without a dictionary the lists are left as they are.
                return;
            }

            // Dictionary Keys and Values enumerate in the same order, so index i in both lists
            // still pairs the same entry.
            _KeyList = _Dictionary.Keys.ToList<TKey>();
            _ValueList = _Dictionary.Values.ToList<TValue>();
        }

        /// <summary>
        /// JSONから展開した時に、配列からDictionaryにデータをコピーします.
        /// </summary>
        public void OnAfterDeserialize()
        {
            // The dictionary is emptied and refilled from the lists; a key repeated in the
            // list makes Add throw.
            if (_Dictionary == null)
            {
                _Dictionary = new Dictionary<TKey, TValue>();
            }
            else
            {
                _Dictionary.Clear();
            }

            // Only the shorter length is copied, e.g. 4 keys and 3 values give 3 entries.
            int listSize = (_KeyList.Count > _ValueList.Count) ? _ValueList.Count : _KeyList.Count;;
            for (int i = 0; i < listSize; i++)
            {
                _Dictionary.Add(_KeyList[i], _ValueList[i]);
            }

            // Clearing stops a later call from adding the same entries again; from here the
            // dictionary alone holds the data.
            _KeyList.Clear();
            _ValueList.Clear();
        }

        //==============================================================================================================
        // 各Dictionaryに対応するリストです.

        public IEqualityComparer<TKey> Comparer
        {
            get
            {
                return _Dictionary.Comparer;
            }
        }

        public int Count
        {
            get
            {
                return _Dictionary.Count;
            }
        }

        public TValue this[TKey key]
        {
            get
            {
                // Reading a missing key throws KeyNotFoundException; the setter inserts or
                // replaces.
                return _Dictionary[key];
            }

            set
            {
                _Dictionary[key] = value;
            }
        }

        public Dictionary<TKey, TValue>.KeyCollection Keys
        {
            get
            {
                return _Dictionary.Keys;
            }
        }

        public Dictionary<TKey, TValue>.ValueCollection Values
        {
            get
            {
                return _Dictionary.Values;
            }
        }

        public void Add(TKey key, TValue value)
        {
            _Dictionary.Add(key, value);
        }

        public void AddOrUpdate(TKey key, TValue value)
        {
            // Same result as the indexer setter, done as a lookup followed by Add.
            if (ContainsKey(key))
            {
                _Dictionary[key] = value;
            }
            else
            {
                Add(key, value);
            }
        }

        public void Clear()
        {
            _Dictionary.Clear();
        }

        public bool ContainsKey(TKey key)
        {
            return _Dictionary.ContainsKey(key);
        }

        public bool ContainsValue(TValue value)
        {
            return _Dictionary.ContainsValue(value);
        }

        public bool Equals(Dictionary<TKey, TValue> obj)
        {
            // Dictionary does not override Equals, so this is true only when obj is the very
            // instance exposed by Data.
            return _Dictionary.Equals(obj);
        }

        public Dictionary<TKey, TValue>.Enumerator GetEnumerator()
        {
            // Returning the struct enumerator lets foreach work on this class without it
            // implementing IEnumerable.
            return _Dictionary.GetEnumerator();
        }

        public bool Remove(TKey key)
        {
            return _Dictionary.Remove(key);
        }

        public override string ToString()
        {
            // Gives the inner dictionary's type name, not its contents.
            return _Dictionary.ToString();
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return _Dictionary.TryGetValue(key, out value);
        }
    }
}
//**********************************************************************************************************************
