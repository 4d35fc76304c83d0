/*
 * Loads the title-screen profile for each of two characters from a data table and hands it out by
 * character. Start loads both profiles once, and GetData loads a profile on first request if Start
 * has not yet run. The guard at the top of each loader keeps a loaded profile from being read
 * again. Each table row becomes one Data object, and only the first row of each table is kept.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// タイトル<chara>紹介管理
/// </summary>
public class TitleCharaInfoMan : InitSingleton<TitleCharaInfoMan>
{

	/// <summary>
	/// 起動
	/// </summary>
	protected override void Start()
    {
        base.Start();

		//起動時読み込み↓
        SetDatDataHaruto();
        SetDatDataAoi();
	}

	/// <summary>
	/// データ
	/// </summary>
	public class Data
	{
		public string Name;				//<chara>名

		/// <summary>
		/// CV名
		/// </summary>
		public string CVName;			//CV名

		/// <summary>
		/// ストーリータイトル
		/// </summary>
		public string StoryTitle;		//ストーリータイトル

		/// <summary>
		/// ストーリー補足
		/// </summary>
		public string StorySub;			//ストーリー補足

		/// <summary>
		/// 性格
		/// </summary>
		public string Personality;		//性格

		/// <summary>
		/// ジャンルリスト
		/// </summary>
		public List<string> GenreList = new List<string>();	//ジャンルリスト
		
		/// <summary>
		/// ボイスリスト
		/// </summary>
		public List<string> VoiceList = new List<string>();	//ボイスリスト
	}

	private Data _HarutoData;
	private Data _AoiData;

    /// <summary>
    /// データの取得
    /// </summary>
    public Data GetData(UIDef.Chara chara)
	{
		// Returns null for any character other than Haruto or Aoi. It also returns null when a
		// table had no rows, because the cached field then stays null and the table is read again
		// on each call.
		switch (chara)
		{
			case UIDef.Chara.Haruto:
				if (_HarutoData == null)
					SetDatDataHaruto();
				return _HarutoData;

			case UIDef.Chara.Aoi:
				if (_AoiData == null)
					SetDatDataAoi();
				return _AoiData;
		}
		return null;
	}

	/// <summary>
	/// 自動読み込みは起動時1回
	/// </summary>
	private void SetDatDataHaruto()
    {
        if (_HarutoData != null)
            return;

        //datファイルのパスを引数で渡すとcsvのリストデータ使用可能
        var datPath = "Data/09Title/CharaInfo1_info";
        var l = CreateDataListFromDat<Data>(datPath, (values) =>
        {
			//values[0] := chara
			var d = new Data();
            int i = 0;

			// Columns are read strictly in order, eleven per row: name, CV name, story title,
			// story note, personality, then three genres and three voices. A row with fewer than
			// eleven values throws when the index runs past the end. Only the three descriptive
			// texts go through TextReplace.ReplaceStr.
			d.Name = values[i++];
			d.CVName = values[i++];
			d.StoryTitle = TextReplace.ReplaceStr(values[i++]);
			d.StorySub = TextReplace.ReplaceStr(values[i++]);
			d.Personality = TextReplace.ReplaceStr(values[i++]);
			d.GenreList.Add(values[i++]);
			d.GenreList.Add(values[i++]);
			d.GenreList.Add(values[i++]);
			d.VoiceList.Add(values[i++]);
			d.VoiceList.Add(values[i++]);
			d.VoiceList.Add(values[i++]);

			return d;
        });
		_HarutoData = l.FirstOrDefault();
    }
    private void SetDatDataAoi()
    {
        if (_AoiData != null)
            return;


        //datファイルのパスを引数で渡すとcsvのリストデータ使用可能
        var datPath = "Data/09Title/CharaInfo2_info";
        var l = CreateDataListFromDat<Data>(datPath, (values) =>
        {
			//values[0] := chara
			var d = new Data();
            int i = 0;

			d.Name = values[i++];
			d.CVName = values[i++];
			d.StoryTitle = TextReplace.ReplaceStr(values[i++]);
			d.StorySub = TextReplace.ReplaceStr(values[i++]);
			d.Personality = TextReplace.ReplaceStr(values[i++]);
			d.GenreList.Add(values[i++]);
			d.GenreList.Add(values[i++]);
			d.GenreList.Add(values[i++]);
			d.VoiceList.Add(values[i++]);
			d.VoiceList.Add(values[i++]);
			d.VoiceList.Add(values[i++]);

			return d;
        });
		_AoiData = l.FirstOrDefault();
    }
}
