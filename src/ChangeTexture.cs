/*
 * Shows ImageTex[CIndex] on this object's Image at Start. Update applies it again whenever CIndex
 * changes to an index inside the array; out-of-range values are ignored and the last sprite stays.
 */
using UnityEngine;

public class ChangeTexture : MonoBehaviour {

    public Sprite[] ImageTex;//参照するSpriteを配列で格納する

    public int CIndex;
    /// <summary>
    /// The starting value -1 never equals a valid index, so the first Update assigns the sprite
    /// once more.
    /// </summary>
    public int oldCIndex = -1; //変更前のCIndexを格納する変数

    void Start () {

        //ImageTexに格納された特定の番号のテクスチャを今のテクスチャに代入
        this.GetComponent<UnityEngine.UI.Image>().sprite = ImageTex[CIndex];
	}

    // Update is called once per frame
    void Update()
    {
        // CIndexに格納されている数値が0～配列の長さの間にあるかを判定する
        // CIndexと最後に記録したCIndexが異なっていたら処理 (毎フレームStart関数が動かないようにする)
        if ((0 <= CIndex && CIndex < ImageTex.Length) && CIndex != oldCIndex)
        {
            oldCIndex = CIndex;
            Start();
        }
    }
}
