/*
 * Serves colours from a ColorDataBase that is created and loaded on first use and indexed by the
 * integer value of ColorDefine.Define. It also formats colours as eight hex digits.
 */
using UnityEngine;

/// <summary>
/// カラーデータを管理するクラス。データもこのクラスが保有する
/// </summary>
public class ColorMan : Singleton<ColorMan> {

    private ColorDataBase _DB;
    private ColorDataBase DB {
        get {
            // The database loads lazily on first access. Start calls DBCheck only to trigger this
            // load early.
            if (_DB == null) {
                _DB = new ColorDataBase();
                _DB.Load();
            }
            return _DB;
        }
    }

    private bool DBCheck() {
        return (DB != null);
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Awake() {
    }

    // Use this for initialization
    void Start() {
        DBCheck();
    }

    // Update is called once per frame
    void Update() {
    }

    private Color32 _GetColor(ColorDefine.Define define) {
        // The enum's integer value is used directly as the list index, so the order of the
        // database entries must match ColorDefine.Define.
        return DB.DataBase[(int)define].color;
    }

    /// <summary>
    /// カラーを取得する
    /// </summary>
    /// <returns></returns>
    public static Color GetColor(ColorDefine.Define define) {
        // Color32 converts implicitly to Color, scaling each 0–255 channel to 0–1.
        return Ins._GetColor(define);
    }

    /// <summary>
    /// カラー32bitを取得する
    /// </summary>
    /// <param name="define">Define.</param>
    public static Color32 GetColor32(ColorDefine.Define define) {
        return Ins._GetColor(define);
    }

    public string _GetStringHEX(ColorDefine.Define define) {

        Color32 col = GetColor32(define);

        //色合いの取得
        string colorStr = string.Empty;

        // Each channel becomes two uppercase hex digits in RGBA order: r=255, g=128, b=0, a=255
        // gives "FF8000FF".
        colorStr += col.r.ToString("X2");
        colorStr += col.g.ToString("X2");
        colorStr += col.b.ToString("X2");
        colorStr += col.a.ToString("X2");

        return colorStr;
    }

    /// <summary>
    /// 16進数表記の文字列を取得する
    /// </summary>
    /// <param name="define">Define.</param>
    public static string GetStringHEX(ColorDefine.Define define) {
        return Ins._GetStringHEX(define);
    }

    /// <summary>
    /// 16進数表記に変換する
    /// </summary>
    public static string Color32ToStringHEX(Color32 col) {
        string colorStr = string.Empty;

        colorStr += col.r.ToString("X2");
        colorStr += col.g.ToString("X2");
        colorStr += col.b.ToString("X2");
        colorStr += col.a.ToString("X2");

        return colorStr;
    }
}
