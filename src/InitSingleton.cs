/*
 * Base for singletons that join the start-up sequence. Start registers the instance with
 * InGameInitializer and OnDestroy removes it. Subclasses do their setup in OnTriggerInitialize,
 * which runs after saved data is ready. A helper also turns a comma-separated data file into a
 * list of records.
 */
using System.Collections.Generic;
using System.IO;

/// <summary>
/// 初期化に待機処理を噛ませるItemManagerを継承するとき用のクラス
/// </summary>
public class InitSingleton<T> : Singleton<T>,IInitializer where T : InitSingleton<T> {

    /// <summary>
    /// Subclasses that override Start or OnDestroy must call the base version, or the instance is
    /// never registered or never removed.
    /// </summary>
    protected virtual void Start() {
        //初期化イベントに登録
        InGameInitializer.Entry(this);
    }

    protected virtual void OnDestroy() {
        InGameInitializer.Exit(this);
    }

    public virtual void OnTriggerInitialize() {
        //ここの処理でいろいろ初期化しましょう^^
    }

    protected List<U> CreateDataListFromDat<U>(string dataPath, System.Func<List<string>, U> readFunc) {
        //TextAssetUtilityでファイルを参照します。
        
        var DataBase = new List<U>();

        //ファイルを文字列に読み込む
        Stream datastream = TextAssetUtility.OpenStream(dataPath);

        //ファイルを文字列に読み込む
        using (var reader = new StreamReader(datastream)) {
            DataBase.Clear();
            var header = reader.ReadLine();

            //ヘッダー読み込んで、ちゃんと例/列の中身が入ってるかチェック。
            //空欄がある場合は無視する(カウントしない)
            var headers = header.Split(',');
            // Only columns with a non-empty header are kept. For example, header "id,,name" keeps
            // indexes 0 and 2, so row "1,x,Foo" passes ["1","Foo"] to readFunc. Commas inside
            // values are not escaped. Every row needs at least as many fields as the last kept
            // index requires.
            var checkList = new List<int>();
            for (int i = 0; i < headers.Length; i++) {
                if (headers[i] != string.Empty) {
                    checkList.Add(i);
                }
            }

            //同じように、全データの行/列の中身をチェック。
            while (!reader.EndOfStream) {

                var line = reader.ReadLine();
                var values = line.Split(',');
                var filterValues = new List<string>();

                //列の入ってるやつだけ作成して渡してやる。
                for (int i = 0; i < checkList.Count; i++) {
                    int headerPos = checkList[i];
                    filterValues.Add(values[headerPos]);
                }

                var info = readFunc(filterValues);

                DataBase.Add(info);
            }

        }

        return DataBase;
    }

}
