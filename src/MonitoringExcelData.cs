/*
 * Names the monitoring room's data tables for the current character: GetMotionSetPath gives the
 * motion set table, whose rows name the hand-held items of each motion set and their joints.
 */

/// <summary>
/// 監視ルームのエクセルデータ
/// </summary>
public class MonitoringExcelData : Singleton<MonitoringExcelData>
{
	/// <summary>
	/// {0} はキャラクター番号 + 1
	/// </summary>
	private const string MotionSetPath = "Data/04Monitoring/MonitoringMotionSet{0}_MotionSet";

	/// <summary>
	/// モーションセットのテーブル
	/// </summary>
	public string GetMotionSetPath()
	{
		return MotionSetPath.Formats(Singleton<MainSystem>.Ins.CharacterNoNow + 1);
	}
}
