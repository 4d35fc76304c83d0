/*
 * Each frame compares the Button component's enabled state with a cached copy; on a change it
 * restores the image colour saved in Start or sets the image to the button's normal colour. Button
 * and Image are fetched lazily and cached, and RequireComponent keeps both on the object.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ボタン無効時の見た目がおかしいので、通常の色で表示する補正クラス.
/// Revolutionではナンバーキーが棚が無効になったので適用.
/// </summary>
[RequireComponent(typeof(Image), typeof(Button))]
public class DeactiveColorFix : MonoBehaviour {
    // キャッシュ対象
    Button _MyButton;
    Image _MyImage;

    public Button MyButton {
        get {
            if( _MyButton == null ) {
                _MyButton = GetComponent<Button>();
            }

            return _MyButton;
        }
    }
    public Image MyImage {
        get {
            if( _MyImage == null ) {
                _MyImage = GetComponent<Image>();
            }

            return _MyImage;
        }
    }
    
    [SerializeField, Disable]
    bool _CachedEnableFlag;
    Color _InitColor;   // 初期カラー保持

    // Use this for initialization
    void Start () {
        // 無効になったときの色、バインドする色を保持しておく。
        _InitColor = MyImage.color;
        // Caching here means the first Update sees no change and leaves the colour alone.
        _CachedEnableFlag = MyButton.enabled;
    }
    
    // Update is called once per frame
    void Update () {
        if( _CachedEnableFlag != MyButton.enabled ) {
            if ( MyButton.enabled ) {
                MyImage.color = _InitColor;
            } else {
                MyImage.color = MyButton.colors.normalColor;
            }

            // 更新
            _CachedEnableFlag = MyButton.enabled;
        }
    }
}
