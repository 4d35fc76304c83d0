/*
 * Immediate-mode GUI helpers that scale every size to the screen width through Rate, so a layout
 * designed for a 500-pixel-wide screen keeps its proportions at any width. They draw through
 * GUILayout, so they must be called from inside an OnGUI pass, and each Begin call has its End
 * call in the same method. CheckBoxV and CheckBoxH give radio-button behaviour by comparing the
 * states passed in with what the toggles return. The DrawSelectNumbers overloads split a number
 * into one digit per column and draw each column with DrawSelectNumber. They then rebuild the
 * number from those digits and clamp it to the allowed range.
 */
using UnityEngine;
using System;

public class GUIPalm : MonoBehaviour
{
    /// <summary>
    /// ボタン
    /// </summary>
    public static void Button(string text, float width = 500f, float height = 40f, float fontsize = 20f, Action action = null)
    {
        GUIStyle button = new GUIStyle("button");
        // The font size is scaled by Rate and then truncated to an int; on a 750-pixel-wide screen
        // a size of 20 becomes 30.
        button.fontSize = (int)(Rate(fontsize));
        // GUILayout.Button returns true only on the frame of the click, so action runs once per
        // click; with a null action the button is drawn but does nothing.
        if (GUILayout.Button(text, button, new GUILayoutOption[2] { GUILayout.Width(Rate(width)), GUILayout.Height(Rate(height)) }))
        {
            if (action != null) action();
        }
    }

    /// <summary>
    /// ラベル
    /// </summary>
    public static void Label(string text, float width = 500f, float height = 25f, float fontsize = 20f)
    {
        GUIStyle label = new GUIStyle("label");
        label.fontSize = (int)(Rate(fontsize));
        GUILayout.Label(text, label, new GUILayoutOption[2] { GUILayout.Width(Rate(width)), GUILayout.Height(Rate(height)) });
    }

    /// <summary>
    /// テキストボックス？？
    /// </summary>
    public static void Box(string text, float width = 500f, float height = 25f, float fontsize = 20f)
    {
        GUIStyle box = new GUIStyle("box");
        box.fontSize = (int)(Rate(fontsize));
        GUILayout.Box(text, box, new GUILayoutOption[2] { GUILayout.Width(Rate(width)), GUILayout.Height(Rate(height)) });
    }

    /// <summary>
    /// 横型のスライダー(int)
    /// </summary>
    public static void Slider(ref int value, int min, int max, float width = 500f, float height = 25f, float fontsize = 20f)
    {
        GUILayout.BeginHorizontal("box");
        // The row gives 20% of the width to the number box and 80% to the slider.
        Box(value.ToString(), width * 0.2f, height, 20f);
        // The int cast truncates toward zero, so dragging the slider to 4.9 stores 4.
        value = (int)GUILayout.HorizontalSlider((float)value, (float)min, (float)max, new GUILayoutOption[2] { GUILayout.Width(Rate(width * 0.8f)), GUILayout.Height(Rate(height)) });
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// 横型のスライダー(float)
    /// </summary>
    public static void Slider(ref float value, float min, float max, float width = 500f, float height = 25f, float fontsize = 20f)
    {
        GUILayout.BeginHorizontal("box");
        Box(value.ToString(), width * 0.2f, height, 20);
        // This slider takes half the width, so with the 20% number box this row spans 70% of width
        // rather than the full width.
        value = (float)GUILayout.HorizontalSlider((float)value, (float)min, (float)max, new GUILayoutOption[2] { GUILayout.Width(Rate(width * 0.5f)), GUILayout.Height(Rate(height)) });
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// チェックボックスっぽいもの
    /// </summary>
    public static void Toggle(ref bool value, string text, float width = 500f, float height = 25f, float fontsize = 20f)
    {
        GUIStyle toggle = new GUIStyle("toggle");
        toggle.fontSize = (int)(Rate(fontsize));

        if (value)
        {
            text = text.Yellow();
        }

        value = GUILayout.Toggle(value, text, toggle, new GUILayoutOption[2] { GUILayout.Width(Rate(width)), GUILayout.Height(Rate(height)) });
    }

    /// <summary>
    /// チェックボックスっぽいもの(排他制御あり・縦向き)
    /// </summary>
    public static int CheckBoxV(bool[] value, string[] text, float width = 500f, float height = 25f, float fontsize = 20f)
    {
        // A length mismatch is only logged, and drawing still runs for value.Length items.
        if (value.Length != text.Length)
        {
            Debug.LogError("bool[]とstring[]の数が違います！");
        }

        GUIStyle toggle = new GUIStyle("toggle");
        toggle.fontSize = (int)(Rate(fontsize));

        bool[] v = new bool[value.Length];

        for (int i = 0; i < value.Length; i++)
        {
            string label = text[i];
            if (value[i])
            {
                // The Yellow result is stored into a local copy, not back into the caller's text
                // array element.
                label = text[i].Yellow();
            }

            v[i] = GUILayout.Toggle(value[i], label, toggle, new GUILayoutOption[2] { GUILayout.Width(Rate(width)), GUILayout.Height(Rate(height)) });
        }

        // value is never changed here, so the caller must apply the returned index. A box that has
        // just been ticked (off) wins over one that stayed ticked (on), and -1 means nothing is
        // ticked. For example, with value {true,false,false} and item 2 clicked, v is
        // {true,false,true}, on is 0 and off is 2, so 2 is returned; clicking item 0 instead
        // clears it and returns -1.
        int on = -1;
        int off = -1;
        for (int i = 0; i < value.Length; i++)
        {
            if (value[i]==true && v[i]==true)
            {
                on = i;
            }
            if (value[i] == false && v[i] == true)
            {
                off = i;
            }
        }
        if (off != -1) return off;
        return on;
    }

    /// <summary>
    /// チェックボックスっぽいもの(排他制御あり・横向き)
    /// </summary>
    public static int CheckBoxH(bool[] value,string[] text, float width = 150f, float height = 25f, float fontsize = 20f)
    {
        if (value.Length != text.Length)
        {
            Debug.LogError("bool[]とstring[]の数が違います！");
        }

        GUIStyle toggle = new GUIStyle("toggle");
        toggle.fontSize = (int)(Rate(fontsize));

        // All toggles share one row, so the default width is 150 per item rather than 500.
        GUILayout.BeginHorizontal();
        bool[] v = new bool[value.Length];

        for (int i = 0; i < value.Length; i++)
        {
            string label = text[i];
            if (value[i])
            {
                label = text[i].Yellow();
            }

            v[i] = GUILayout.Toggle(value[i], label, toggle, new GUILayoutOption[2] { GUILayout.Width(Rate(width)), GUILayout.Height(Rate(height)) });
        }
        GUILayout.EndHorizontal();

        int on = -1;
        int off = -1;
        for (int i = 0; i < value.Length; i++)
        {
            if (value[i] == true && v[i] == true)
            {
                on = i;
            }
            if (value[i] == false && v[i] == true)
            {
                off = i;
            }
        }
        // Same selection rule as CheckBoxV: a box that has just been ticked wins over one that
        // stayed ticked.
        if (off != -1) return off;
        return on;
    }

    /// <summary>
    /// スクロールビュー
    /// </summary>
    public static void Scroll(ref Vector2 pos, float width, float height, Action action)
    {
        // pos is passed by ref, so the caller keeps the scroll position between frames; action
        // draws the contents inside the view.
        pos = GUILayout.BeginScrollView(pos, "box", new GUILayoutOption[2] { GUILayout.Width(Rate(width)), GUILayout.Height(Rate(height)) });
        action();
        GUILayout.EndScrollView();
    }

    /// <summary>
    /// たて
    /// </summary>
    public static void Vertical(Action action, string str = "box")
    {
        // This keeps BeginVertical and EndVertical paired around whatever the action draws; the
        // default style is "box".
        GUILayout.BeginVertical(str);
        action();
        GUILayout.EndVertical();
    }

    /// <summary>
    /// よこ
    /// </summary>
    public static void Horizontal(Action action, string str = "box")
    {
        GUILayout.BeginHorizontal(str);
        action();
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// すぺーす
    /// </summary>
    public static void Space(float value = 20f)
    {
        GUILayout.Space(Rate(value));
    }

    /// <summary>
    /// 画面幅に合わせた倍率
    /// </summary>
    public static float Rate(float size)
    {
        // Example: on a 1000-pixel-wide screen Rate(20) returns 40.
        return Screen.width / 500f * size;
    }


    /// <summary>
    /// 実数を扱う場合に使う入力ボックス
    /// </summary>
    /// <param name="input">入力された数字</param>
    /// <param name="effdigit">有効桁数</param>
    public static void DrawSelectNumbers(ref float input, float maxnum, int effdigit)
    {
        // とりあえず範囲内に修正。
        input = Mathf.Clamp(input, 0, maxnum);

        // 実数を整数、少数に分割
        int seisu = Mathf.FloorToInt(input);
        // Example with maxnum 99.5, effdigit 2 and input 12.5: seisu is 12, syousu is 0.5, the
        // array has 2 + 2 + 1 = 5 slots and maxseisu is 2.
        float syousu = input - seisu;

        // 桁数分の配列を用意する
        int[] inputArray = new int[Mathf.FloorToInt(maxnum).ToString().Length + effdigit + 1];

        // 整数部分の桁数
        int maxseisu = Mathf.FloorToInt(maxnum).ToString().Length;

        // The integer digits are filled from the right, so a value shorter than maxnum's integer
        // part keeps leading zeros; 12 gives [1,2].
        for (int i = maxseisu - 1; i >= 0; i--)
        {
            // 下から1桁ずつ取得
            int num = seisu % 10;

            // 配列に格納
            inputArray[i] = num;

            // 下から1桁削る
            seisu /= 10;
        }

        // -1 marks the decimal point column, so that slot is drawn as "." and skipped when the
        // number is rebuilt.
        inputArray[maxseisu] = -1; // 小数点部分

        // Each pass moves the next decimal digit into the integer part; digits beyond effdigit are
        // dropped, not rounded, so 12.5 fills [5,0].
        for (int i = maxseisu + 1; i < inputArray.Length; i++)
        {
            // 10を掛けて小数部分を整数化
            syousu *= 10;

            // 整数部分を切り取り
            int num = Mathf.FloorToInt(syousu);

            // 配列に格納
            inputArray[i] = num;

            // 整数部分を削る
            syousu -= num;
        }

        Horizontal(() => {
            // 増減表示部分の描画、操作部分。
            for (int i = 0; i < inputArray.Length; i++)
            {
                // 飛んできたのが-1なら小数点だから特別処理
                if (inputArray[i] == -1)
                {
                    GUILayout.BeginVertical();

                    // The empty labels above and below put the point on the same level as the
                    // digit label that sits between each ∧ and ∨ button.
                    GUILayout.Label(string.Empty);
                    GUILayout.Label(".");
                    GUILayout.Label(string.Empty);

                    GUILayout.EndVertical();
                }
                else
                {
                    int f = inputArray[i];

                    DrawSelectNumber(ref f, 10);

                    inputArray[i] = f;
                }
            }
        });

        // 配列の情報から、実数への変換処理
        input = 0f;
        float num2 = 1f;

        // 少数部分
        num2 = 1 * 0.1f;

        // Rebuilding [1,2,-1,5,0] adds 5×0.1 + 0×0.01 here, then 2×1 + 1×10 in the loop below,
        // giving 12.5.
        for (int i = maxseisu + 1; i < inputArray.Length; i++)
        {
            input += inputArray[i] * num2;

            num2 *= 0.1f;
        }
        // 整数部分
        num2 = 1f;

        for (int i = maxseisu - 1; i >= 0; i--)
        {
            input += inputArray[i] * num2;

            num2 *= 10;
        }

        // 少数部分を足してるから、最大数を超えてしまう場合がある。
        input = Mathf.Clamp(input, 0, maxnum);
    }

    /// <summary>
    /// 整数を扱う場合に使う入力ボックス
    /// </summary>
    /// <param name="input">入力された数字</param>
    public static void DrawSelectNumbers(ref int input, int maxnum)
    {
        // とりあえず範囲内に修正。
        input = Mathf.Clamp(input, 0, maxnum);

        // 桁数分の配列を用意する
        int[] inputArray = new int[maxnum.ToString().Length];

        // 配列の番号
        int num = inputArray.Length - 1;

        // 各桁の数字を取得
        while (input != 0)
        {
            // 下から1桁ずつ取得
            int mod = input % 10;

            // 配列に格納
            inputArray[num] = mod;

            // 処理したので格納箇所を1つ詰める
            num--;

            // 下から1桁削る
            input /= 10;
        }

        // The loop above filled inputArray from the right; maxnum 500 with input 42 gives [0,4,2],
        // and an input of 0 leaves every slot at zero.
        Horizontal(() => {
            // 増減表示部分の描画、操作部分。
            for (int i = 0; i < inputArray.Length; i++)
            {
                int f = inputArray[i];

                DrawSelectNumber(ref f, 10);

                inputArray[i] = f;
            }
        });

        // 配列の情報から、値段に変換。
        input = 0;

        int num2 = 1;
        // The digits are recombined from the right; three columns set to 9 give 999, which the
        // clamp below cuts to 500.
        for (int i = inputArray.Length - 1; i >= 0; i--)
        {
            input += inputArray[i]*num2;

            num2 *= 10;
        }

        // 超えてる場合は、範囲内に修正。
        input = Mathf.Clamp(input, 0, maxnum);

    }

    /// <summary>
    /// 増減表示部分の描画、操作部分。
    /// </summary>
    private static void DrawSelectNumber(ref int input, int _decimal)
    {
        // 計算する前の値をcacheしておく。
        int before = input;

        // 減算は必ず横ならんでるから、縦一列にする。
        GUILayout.BeginVertical();

        // 増加ボタン。
        if (GUILayout.Button("∧"))
        {
            // A press changes only input. The label drawn below still shows before, the value at
            // the start of this frame. ToString("x") prints hexadecimal, which is the same as
            // decimal for the digits 0 to 9.
            input++;
        }

        // 表示させる。
        GUILayout.Label(before.ToString("x"));

        // 減算ボタン。
        if (GUILayout.Button("∨"))
        {
            input--;
        }

        GUILayout.EndVertical();

        // Clamping rather than wrapping keeps each digit between 0 and _decimal-1, so ∧ on 9 stays
        // 9 and ∨ on 0 stays 0.
        input = Mathf.Clamp(input, 0, _decimal -1);
    }

}
