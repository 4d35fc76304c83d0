/*
 * The colour table that ColorMan serves: one row per ColorDefine.Define value, in the enum's order,
 * read from Data/50Color/Color_color (name, r, g, b, a as 0 to 255).
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// カラーデータ
/// </summary>
public class ColorDataBase
{
	public class ColorData
	{
		public string name;
		public Color32 color;
	}

	/// <summary>
	/// ColorDefine.Define の順に並んだ色
	/// </summary>
	public List<ColorData> DataBase = new List<ColorData>();

	/// <summary>
	/// 読み込み
	/// </summary>
	public void Load()
	{
		DataBase.Clear();
		using (var reader = new StreamReader(TextAssetUtility.OpenStream("Data/50Color/Color_color")))
		{
			// The first line is the header.
			reader.ReadLine();
			while (!reader.EndOfStream)
			{
				var values = reader.ReadLine().Split(',');
				var data = new ColorData();
				data.name = values[0];
				data.color = new Color32(byte.Parse(values[1]), byte.Parse(values[2]), byte.Parse(values[3]), byte.Parse(values[4]));
				DataBase.Add(data);
			}
		}
	}
}
