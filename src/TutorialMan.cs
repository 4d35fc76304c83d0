/*
 * Keeps the tutorial of the current character: its table of steps in order, each shown in one
 * place (the messenger or the gallery), and how far the player has come, saved in the Tutorial
 * record. TutorialController shows the step in progress; when one is done the game may save again,
 * and when the last is done the tutorial has ended.
 */
using System.Collections.Generic;

public class TutorialMan : InitSingleton<TutorialMan>
{
	/// <summary>
	/// チュートリアルを始める場所
	/// </summary>
	public enum Place
	{
		Message,	// メッセージ
		Gallery,	// ギャラリー
	}

	/// <summary>
	/// チュートリアルの種類
	/// </summary>
	public enum Type
	{
		Description,	// 説明
		Operation,		// 操作
	}

	public struct TutorialTableData
	{
		public string ID;
		public Place Place;
		public Type Type;
		public string Text;
	}

	public List<TutorialTableData> TableDataList { get; private set; }

	/// <summary>
	/// 進行中のステップの番号
	/// </summary>
	int _Index;

	/// <summary>
	/// チュートリアル終了
	/// </summary>
	public bool IsTutorialEnd { get; private set; }

	/// <summary>
	/// 進行中のチュートリアルID（終了後は空）
	/// </summary>
	public string InprogressID
	{
		get { return (_Index < TableDataList.Count) ? TableDataList[_Index].ID : string.Empty; }
	}

	/// <summary>
	/// 進行中のステップ
	/// </summary>
	public TutorialTableData InprogressData
	{
		get { return TableDataList[_Index]; }
	}

	public void Awake()
	{
		if (this != Singleton<TutorialMan>.Ins)
		{
			Destroy(this);
			return;
		}

		TableDataList = new List<TutorialTableData>();
	}

	public override void OnTriggerInitialize()
	{
		// キャラ番号 0 は Data/03Tutorial/Tutorial1_tutorial
		var path = string.Format("Data/03Tutorial/Tutorial{0}_tutorial", MainSystem.Ins.CharacterNoNow + 1);
		TableDataList = CreateDataListFromDat(path, values =>
		{
			int i = 0;
			var data = new TutorialTableData();
			data.ID = values[i++];
			data.Place = values[i++].ToEnum<Place>();
			data.Type = values[i++].ToEnum<Type>();
			data.Text = values[i++];
			return data;
		});

		var saveData = SaveDataManager.I.GetSaveData<Save.Tutorial>();
		_Index = saveData.TutorialIndex;
		IsTutorialEnd = saveData.IsTutorialEnd;
	}

	/// <summary>
	/// メッセージを開いた時に進行中のチュートリアルを始めるか
	/// </summary>
	public bool CheckInprogStartProc()
	{
		return IsStartPlace(Place.Message);
	}

	/// <summary>
	/// ギャラリーを開いた時にチュートリアルを始めるか
	/// </summary>
	public bool CheckGalleryTutorial()
	{
		return IsStartPlace(Place.Gallery);
	}

	/// <summary>
	/// 操作チュートリアルを実行中か（実行中はセーブしない）
	/// </summary>
	public bool IsExecTutorialOperationType()
	{
		return TutorialController.isActive && InprogressID.HasValue() && InprogressData.Type == Type.Operation;
	}

	/// <summary>
	/// 進行中のステップを終える
	/// After any step the game may save; after the last one the tutorial has ended. The record is
	/// written at once.
	/// </summary>
	public void EndInprogress()
	{
		_Index++;
		var saveData = SaveDataManager.I.GetSaveData<Save.Tutorial>();
		saveData.TutorialIndex = _Index;
		saveData.IsTutorialSaveEnd = true;
		if (_Index >= TableDataList.Count)
		{
			IsTutorialEnd = true;
			saveData.IsTutorialEnd = true;
		}
		SaveDataManager.I.SetSaveData<Save.Tutorial>(saveData);
		SaveDataManager.I.Save<Save.Tutorial>();
	}

	/// <summary>
	/// チュートリアルを終了済みにする
	/// </summary>
	public void FinishedTutorial()
	{
		_Index = TableDataList.Count;
		IsTutorialEnd = true;

		var saveData = SaveDataManager.I.GetSaveData<Save.Tutorial>();
		saveData.TutorialIndex = _Index;
		saveData.IsTutorialEnd = true;
		saveData.IsTutorialSaveEnd = true;
		SaveDataManager.I.SetSaveData<Save.Tutorial>(saveData);
	}

	/// <summary>
	/// 進行中のステップがその場所で始まるか
	/// </summary>
	bool IsStartPlace(Place place)
	{
		return !TutorialController.isActive && InprogressID.HasValue() && InprogressData.Place == place;
	}
}
