/*
 * Static helpers that parse strings into enums, ints and floats with fixed fallback values,
 * compare file write times, collect scene components of a type, and shuffle arrays in place.
 */
using System.IO;
using UnityEngine;
using System.Collections.Generic;

public class Utility {
    public const float FloatParseFailed = 0.0f;
    public const int IntParseFailed = -1;

	/// <summary>
	/// 文字列から列挙体の取得 失敗したらデフォルト値で
	/// </summary>
	public static bool EnumTryParse<T>(string value, out T result) {
		// Enum.Parse throws for null, empty or unknown names, and the catch-all turns any such
		// failure into false with default(T); matching is case-sensitive.
		try {
			result = (T)System.Enum.Parse(typeof(T), value);
			return true;
		} catch {
			result = default(T);
			return false;
		}
	}

	/// <summary>
	/// string型からenum型に変換する
	/// </summary>
	public static T ParseEnum<T>( string str ) {
		return (T)System.Enum.Parse( typeof( T ), str );
	}

    public static int ParseInt( string str )
    {
        // Any TryParse failure, such as null, empty, non-numeric or out-of-range text, yields
        // IntParseFailed (-1); ParseFloat likewise falls back to 0.
        int result = IntParseFailed;
        int tmp = 0;

        if( int.TryParse( str, out tmp ) )
        {
            result = tmp;
        }
        else
        {
            result = IntParseFailed;
        }
        return result;
    }

    public static float ParseFloat( string str )
    {
        float result = FloatParseFailed;
        float tmp = 0.0f;

        if( float.TryParse( str, out tmp ) )
        {
            result = tmp;
        }
        else
        {
            result = FloatParseFailed;
        }
        return result;
    }

    // StreamingAssetsからExternalにコピーするかどうかを判断する
    public static bool IsImportFile(string path0, string path1)
    {
        FileInfo info0 = new FileInfo(path0);
        FileInfo info1 = new FileInfo(path1);

        // Both times are truncated to whole seconds and path1 gets ten seconds added, so true
        // means path0 is at least ten seconds newer: 100.7s against 90.3s compares 100 < 100 and
        // gives true, while against 95.2s it compares 100 < 105 and gives false.
        long t0 = info0.LastWriteTime.Ticks / System.TimeSpan.TicksPerSecond * System.TimeSpan.TicksPerSecond;
        long t1 = (info1.LastWriteTime.Ticks / System.TimeSpan.TicksPerSecond + 10) * System.TimeSpan.TicksPerSecond;

        if (t0 < t1) {
            return false;
        }

        return true;
    }

    // シーン上にアタッチしてる型Tのインスタンスを配列で得る。
    // ドキュメント：http://docs.unity3d.com/ScriptReference/Object.FindObjectsOfType.html
    public static T[] FindObjectOfInterfaces<T>() where T : class {
        var list = new List<T>();
        // Keeps every loaded component that casts to T, so T may be an interface.
        foreach (var mb in Object.FindObjectsOfType<Component>()) {
            var tex = mb as T;
            if (tex != null) {
                list.Add(tex);
            }
        }
        var ret = new T[list.Count];
        var count = 0;
        foreach (var elem in list) {
            ret[count] = elem;
            ++count;
        }
        return ret;
    }
	// シャッフルアルゴリズム
	// 参考：http://referencesource.microsoft.com/#System.Core/System/Linq/Enumerable.cs
	public static T[] Shuffle<T>(T[] source) {
		System.Random rg = new System.Random();
		int idx = source.Length;
		// Fisher–Yates from the end, swapping each slot with a random index at or below it; the
		// caller's array is changed and returned, and arrays of length 0 or 1 stay untouched.
		while (1 < idx) {
			idx--;
			int nextIdx = rg.Next(idx + 1);
			var tmp = source[nextIdx];
			source[nextIdx] = source[idx];
			source[idx] = tmp;
		}
		return source;
	}

	public delegate void Action ();
	public delegate void Action<in T> ( T obj );
}
