/*
 * String helpers for Unity rich text, substring slicing, matching, counting, file extensions and
 * parsing. The colour and size wrappers all build on Coloring or Resize, so chained calls such as
 * "x".Red().Bold() produce nested tags. GetTextUpToMiddle and GetLengthWithoutTag scan one
 * character at a time and treat everything from '<' to '>' as a tag that does not count as visible
 * text.
 */
using UnityEngine;
using System.Linq;
using System;

public static class StringExtensions {
	/// <summary>
	/// color付き
	/// </summary>
	public static string Coloring( this string str, string color ) {
		return string.Format( "<color={0}>{1}</color>", color, str );
	}

	public static string ColorHex( this string str, string color ) {
		// Expects hex digits without '#', because the format adds '#' and quotes the value;
		// SetColor below passes the RGBA hex from ColorUtility in the same way.
		return string.Format( "<color=\"#{0}\">{1}</color>", color, str );
	}

	public static string SetColor( this string str, Color col ) {
		return string.Format( "<color=\"#{0}\">{1}</color>", ColorUtility.ToHtmlStringRGBA( col ), str );
	}

	public static string Black( this string str ) {
		return str.Coloring( "black" );
	}

	public static string Red( this string str ) {
		return str.Coloring( "red" );
	}

	public static string Green( this string str ) {
		return str.Coloring( "green" );
	}

	public static string Blue( this string str ) {
		return str.Coloring( "blue" );
	}

	public static string Cyan( this string str ) {
		return str.Coloring( "cyan" );
	}

	public static string LightBlue( this string str ) {
		return str.Coloring( "lightblue" );
	}

	public static string Lime( this string str ) {
		return str.Coloring( "lime" );
	}

	public static string Teal( this string str ) {
		return str.Coloring( "teal" );
	}

	public static string Maroon( this string str ) {
		return str.Coloring( "maroon" );
	}

	public static string Brown( this string str ) {
		return str.Coloring( "brown" );
	}

	public static string Orange( this string str ) {
		return str.Coloring( "orange" );
	}

	public static string Olive( this string str ) {
		return str.Coloring( "olive" );
	}

	public static string Yellow( this string str ) {
		return str.Coloring( "yellow" );
	}

	/// <summary>
	/// ユニティのrichtextで文字サイズを変える
	/// </summary>
	/// <param name="str">文字列</param>
	/// <param name="size">フォントサイズ</param>
	/// <returns>変える後の文字列</returns>
	public static string Resize( this string str, int size ) {
		return string.Format( "<size={0}>{1}</size>", size, str );
	}

	public static string Medium( this string str ) {
		return str.Resize( 11 );
	}

	public static string Small( this string str ) {
		return str.Resize( 9 );
	}

	public static string Large( this string str ) {
		return str.Resize( 16 );
	}

	/// <summary>
	/// 太字に
	/// </summary>
	public static string Bold( this string str ) {
		return string.Format( "<b>{0}</b>", str );
	}

	/// <summary>
	/// イタリック体
	/// </summary>
	public static string Italic( this string str ) {
		return string.Format( "<i>{0}</i>", str );
	}

	/// <summary>
	/// 文字列有りの判定
	/// </summary>
	public static bool HasValue( this string s ) {
		return !string.IsNullOrEmpty( s );
	}

	/// <summary>
	/// 右端から切り取る
	/// </summary>
	public static string SubStringLast( this string s, int length ) {
		// Example: "abcdef" with 2 gives "ef"; a length greater than the string's length makes the
		// start index negative, and Substring throws.
		return s.Substring( s.Length - length );
	}

	/// <summary>
	/// string中の特定のstring以降を切り出し
	/// </summary>
	public static string SubStringLast( this string s, string ls ) {
		// Example: "a.b.c" with "." gives "c". When ls is absent, LastIndexOf returns -1, so for a
		// one-character ls the whole string comes back.
		return s.Substring( s.LastIndexOf( ls ) + ls.Length );
	}

	/// <summary>
	/// 切り出し
	/// </summary>
	public static string SubStringLast( this string s, int startpos, int length ) {
		// startpos counts back from the end: "abcdef" with 4 and 2 gives "cd".
		return s.Substring( s.Length - startpos, length );
	}

	/// <summary>
	/// 複数の完全一致チェック
	/// </summary>
	public static bool IsAny( this string self, params string[] values ) {
		return values.Any( c => c == self );
	}

	public static bool IsAnyContains( this string self, params string[] values ) {
		// True if any of the values occurs as a substring of self.
		return values.Any( c => self.Contains( c ) );
	}

	public static int ToInt( this string self ) {
		return Utility.ParseInt( self );
	}

	public static float ToFloat( this string self ) {
		return Utility.ParseFloat( self );
	}

	/// <summary>
	/// enum val
	/// </summary>
	public static T ToEnum <T>( this string self ) {
		try {
			// Any parse failure, including a name that is not in T or a null string, returns
			// default(T), which is the enum's zero value.
			return ( T )Enum.Parse( typeof( T ), self );
		}
		catch {
			return default( T );
		}
	}

	public static bool IsNullOrEmpty( this string str ) {
		return string.IsNullOrEmpty( str );
	}

	/// <summary>
	/// フォーマットされた文字列を返す
	/// </summary>
	public static string Formats( this string format, params object[] args ) {
		return string.Format( format, args );
	}


	/// <summary>
	/// 指定の文字列の数を返す
	/// </summary>
	public static int CountChar( this string self, char c ) {
		// Counts by removing every occurrence and comparing lengths: "a\nb\n" gives 2 for '\n'.
		return self.Length - self.Replace( c.ToString(), string.Empty ).Length;
	}

	public static int CountString( this string self, string s ) {
		// Counts non-overlapping matches by the characters removed: "abab" with "ab" gives 2.
		return ( self.Length - self.Replace( s, string.Empty ).Length ) / s.Length;
	}

	/// <summary>
	/// 行の数を返す
	/// @note 最後に改行も考慮して返す
	/// </summary>
	public static int CountLine( this string self ) {
		// A trailing newline counts as the start of another line, so "a\n" gives 2.
		return self.CountChar( '\n' ) + 1;
	}

	/// <summary>
	/// 拡張子を抜く
	/// </summary>
	public static string CutExt( this string self ) {
		if( self.HasValue() == false ) {
			return string.Empty;
		}
		// Only the text after the last dot is cut: "a.tar.gz" becomes "a.tar".
		var index = self.LastIndexOf( "." );
		if( index < 0 ) {
			return self;
		}
		return self.Substring( 0, index );
	}

	/// <summary>
	/// 拡張子を返す
	/// </summary>
	public static string GetExt( this string self ) {
		if( self.HasValue() == false ) {
			return string.Empty;
		}
		// Returns the text after the last dot; with no dot, LastIndexOf gives -1 and the whole
		// string is returned.
		return self.SubStringLast( "." );
	}

	/// <summary>
	/// 途中まで取得
	/// </summary>
	public static string GetTextUpToMiddle( this string self, int num ) {
		// Keeps tag characters but counts only visible ones toward num. Example:
		// "<color=red>abc</color>" with num 2 copies "<color=red>ab", stops, and then appends
		// "</color>" because the last tag it read was an opening one.
		var n = 0;
		var ret = string .Empty;
		if( num <= 0 ) {
			return ret;
		}
		var IsBlanketActive = false;
		var IsReChangeColor = false;
		var lastTag = "color";

		for( int i = 0; i < self.Length; ++i ) {
			if( n >= num ) {
				break;
			}
			if( self[i] == '<' ) {
				IsBlanketActive = true;
				// Records whether this tag opens rather than closes. Only the last tag read
				// decides whether a closing tag is appended, and which one.
				IsReChangeColor = ( self[i + 1] != '/' );
				var tagEnd = self.IndexOfAny( new[] { '=', '>' }, i + 1 );
				if( IsReChangeColor && tagEnd >= 0 ) {
					lastTag = self.Substring( i + 1, tagEnd - i - 1 );
				}
			}

			ret += self[i];
			if( IsBlanketActive == false ) {
				++n;
			}
			if( self[i] == '>' ) {
				IsBlanketActive = false;
			}
		}
		if( IsReChangeColor ) {
			ret += "</" + lastTag + ">";
		}
		return ret;
	}

	/// <summary>
	/// タグ抜きの長さを返す
	/// </summary>
	public static int GetLengthWithoutTag( this string self ) {
		// Example: "<b>hi</b>" gives 2; a '<' with no later '>' removes the rest of the string
		// from the count.
		var n = 0;
		var IsBracketActive = false;
		for( int i = 0; i < self.Length; i++ ) {
			if( self[i] == '<' ) {
				IsBracketActive = true;
			}
			if( IsBracketActive == false ) {
				++n;
			}
			if( self[i] == '>' ) {
				IsBracketActive = false;
			}
		}
		return n;
	}
}
