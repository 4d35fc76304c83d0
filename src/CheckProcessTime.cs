/*
 * Measures real time between Begin and End with Time.realtimeSinceStartup, which keeps counting
 * while the game is paused, and logs the elapsed seconds under a tag.
 */
using UnityEngine;


/// <summary>
/// 実測用　使い方
/// var check = new CheckProcessTime();
/// check.Begin();
/// ~~~   CheckMe    ~~~~~~~
/// check.End("Tag");
/// </summary>
public class CheckProcessTime
{
    private float _Time;

    public CheckProcessTime()
    {
    }

    //==========================================
    // Method
    //==========================================
    public void Begin()
    {
        _Time = Time.realtimeSinceStartup;
    }
    public void End(string str = "time", string color = "white")
    {
        float diff = Time.realtimeSinceStartup - _Time; ;
        // Five decimals: Begin at 12.5 and End at 12.53125 logs "Tag: 0.03125"; End without Begin
        // measures from startup, since _Time starts at 0.
        Debug.Log(( str ) + ": " + diff.ToString("0.00000").Coloring(color));
    }

}
