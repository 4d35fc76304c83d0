/*
 * Applies ImageColor[CIndex] to this object's Image once at Start; changes to CIndex afterwards
 * have no effect.
 */
using UnityEngine;

public class ChangeColors : MonoBehaviour {

    public Color[] ImageColor;//参照する色を配列で格納する

    public int CIndex;

    void Start () {

        //ImageColorに格納された特定の番号の色を今の色に代入
        this.GetComponent<UnityEngine.UI.Image>().color = new Color(ImageColor[CIndex].r, ImageColor[CIndex].g, ImageColor[CIndex].b, ImageColor[CIndex].a);
	}

    // Update is called once per frame
    void Update()
    {
    }
}
