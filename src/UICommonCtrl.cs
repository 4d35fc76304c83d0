/*
 * Waits frame by frame until AndroidOBBManage.OBBLoader.IsDone. It then creates the shared UI
 * prefabs under this transform: backlog, item panels, header and footer, corner buttons, dialog,
 * startup message and loading screen.
 */
using UnityEngine;

/// <summary>
/// 共通On/Off系UI.
/// </summary>
public class UICommonCtrl : UIMonoBehaviour
{

	/// <summary>
	/// UIの初期化が終了してるか.
	/// </summary>
	private bool isInitEnd;

	/// <summary>
	/// 更新.
	/// </summary>
	void Update()
	{
		if( AndroidOBBManage.OBBLoader.IsDone )
		{
			Init();
		}
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	private void Init()
	{
		// Update keeps calling Init every frame after loading finishes. This guard makes sure the
		// prefabs are created only once.
		if( isInitEnd )
		{
			return;
		}
		CreateFromResources( "Prefabs/UI/Common/BackLog", transform, false );
		CreateFromResources( "Prefabs/UI/Common/AboutItem", transform, false );
		CreateFromResources( "Prefabs/UI/Common/SelectItem", transform, false );
		CreateFromResources( "Prefabs/UI/Common/OS_Footer_and_Header", transform, false );
		CreateFromResources( "Prefabs/UI/Common/Btn_Corner", transform, false );
		CreateFromResources( "Prefabs/UI/Common/Dialog", transform, false );
		CreateFromResources( "Prefabs/UI/Common/SABOTStartUp", transform, false ); //これがText_Message本体だった.
		CreateFromResources( "Prefabs/UI/Common/Loading", transform, false );
		isInitEnd = true;
	}
}
