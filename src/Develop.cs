/*
 * Immediate-mode overlay that, in edit and play mode, draws a fixed box every GUI pass and, when
 * IsShowFps is set, a frame-rate label inside it.
 */
using UnityEngine;

using System.Text;
using UniLinq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// フリーソースのFPS表示
/// </summary>
[ExecuteInEditMode]
public class Develop : MonoBehaviour
{
    //動的アタッチに切り替えたときにエラーが出るスクリプトなので、フラグ管理に変更
    public bool IsShowFps;

    void Start()
    {

    }

    public void OnGUI()
    {

        var text = new StringBuilder();
        //設定フラグがたってたらFPS
        if (IsShowFps)
        {
            // The rate comes from the last frame only: deltaTime 0.016 gives 62.5, shown with one
            // decimal.
            text.Append("fps:" + (1f / Time.deltaTime).ToString("0.0"));
        }

        GUI.Box(new Rect(5, 5, 100, 60), string.Empty);
        GUI.Label(new Rect(10, 5, 1000, 200), text.ToString());

    }
}
