using UnityEngine;

#region SoundDefine
public static class SoundDefine
{
	#region BGM・SE
	public enum BGMList
	{
		BGM_ALLSTOP = 0,    //全てストップ

		BGM_MYROOM_PLAY = 2,    //マイルーム再生
		BGM_MYROOM_STOP = 3,    //マイルームストップ
		BGM_MYROOM_STOP_QUICK = 4,    //マイルーム即時ストップ

		BGM_TITLE_PLAY = 5,    //タイトルBGM再生
		BGM_TITLE_CM025 = 6,    //タイトルBGM再生（CM025）
		BGM_TITLE_Voice = 7,    //タイトルボイス再生
		BGM_TITLE_STOP = 9,    //タイトルBGMストップ

		BGM_MINIGAME_PLAY = 11,    //ミニゲームBGM再生
		BGM_MINIGAME_STOP = 15,    //ミニゲームBGMストップ

		BGM_HIDDENTRUTH_PLAY = 17,    //真実に隠された恐怖
		BGM_HIDDENTRUTH_STOP = 21,    //真実に隠された恐怖

		BGM_HIDDENTRUTH_LONG_PLAY = 23,   //真実に隠された恐怖長尺
		BGM_HIDDENTRUTH_LONG_STOP = 30,   //真実に隠された恐怖長尺

		BGM_MEMORIES_PLAY = 32,   //記憶の海
		BGM_MEMORIES_STOP = 33,   //記憶の海

		BGM_DISTURBING_PLAY = 35,   //安まらぬ心
		BGM_DISTURBING_STOP = 36,   //安まらぬ心

		BGM_PAINFULSWEET_LIGHT_PLAY = 38,   //苦い愛しさ　ライト
		BGM_PAINFULSWEET_LIGHT_STOP = 43,   //苦い愛しさ　ライト:

		BGM_PAINFULSWEET_DEEP_PLAY = 45,   //苦い愛しさ　ディープ
		BGM_PAINFULSWEET_DEEP_STOP = 46,   //苦い愛しさ　ディープ

		BGM_PAINFULSAD_PLAY = 48,   //苦い愛しさ　哀
		BGM_PAINFULSAD_STOP = 49,   //苦い愛しさ　哀

		BGM_PAINFULGENTLY_PLAY = 51,   //苦い愛しさ　優し
		BGM_PAINFULGENTLY_STOP = 52,   //苦い愛しさ　優し

		BGM_PAINFULANXIETY_PLAY = 54,   //苦い愛しさ　夢+恐
		BGM_PAINFULANXIETY_STOP = 55,   //苦い愛しさ　夢+恐

		BGM_ENDINGTHEME_PLAY = 57,   //ED
		BGM_ENDINGTHEME_STOP = 58,   //ED

		BGM_MINIGAME_FEVER_PLAY = 63,   //ミニゲームBGM再生
		BGM_MINIGAME_FEVER_STOP = 64,   //ミニゲームBGMストップ

		BGM_HOMEMENU_PLAY = 90,   //ホームメニュー
		BGM_HOMEMENU_STOP = 91,   //ホームメニュー
		BGM_HOMEMENU_STOP_QUICK = 92,   //ホームメニュー即時ストップ

		BGM_EDTHEME_PLAY = 93,   //EDクレジットレジェンドBGM
		BGM_EDTHEME_STOP = 94,   //EDクレジットレジェンドBGM

		BGM_AOITHEME_1_PLAY = 96,   //Missing mind from you
		BGM_AOITHEME_1_STOP = 97,   //Missing mind from you

		BGM_AOITHEME_2_PLAY = 99,   //また明日
		BGM_AOITHEME_2_STOP = 100,   //また明日

		BGM_AOITHEME_3_PLAY = 102,   //ビノりたい
		BGM_AOITHEME_3_STOP = 103,   //ビノりたい
	}

	public enum SEList
	{
		SE_ALLSTOP = 0,    //全てストップ

		ENV_MYROOM_PLAY = 13,    //マイルール/環境音/再生
		ENV_MYROOM_STOP = 14,    //マイルール/環境音/再生

		ENV_WOODED_PLAY = 16,    //林/環境音/再生
		ENV_WOODED_STOP = 17,    //林/環境音/再生

		ENV_CAFETERIA_PLAY = 21,    //食堂/環境音/再生
		ENV_CAFETERIA_STOP = 22,    //食堂/環境音/再生

		ENV_SHOP_PLAY = 26,    //店/環境音/再生
		ENV_SHOP_STOP = 27,    //店/環境音/再生

		ENV_CAFE_PLAY = 31,    //カフェ/環境音/再生
		ENV_CAFE_STOP = 32,    //カフェ/環境音/再生

		ENV_MONITOR_MORNING_PLAY = 36,    //モニタールーム 朝/環境音/再生
		ENV_MONITOR_MORNING_STOP = 37,    //モニタールーム 朝/環境音/再生

		ENV_MONITOR_NIGHT_PLAY = 38,    //モニタールーム 夜/環境音/再生
		ENV_MONITOR_NIGHT_STOP = 39,    //モニタールーム 夜/環境音/再生

		ENV_LIBRAYY_PLAY = 41,   //図書館/環境音/再生
		ENV_LIBRARY_STOP = 42,   //図書館/環境音/再生

		ENV_BEACH_PLAY = 46,    //砂浜/環境音/再生
		ENV_BEACH_STOP = 47,    //砂浜/環境音/再生

		ENV_CAVE_PLAY = 51,    //洞窟/環境音/再生
		ENV_CAVE_STOP = 52,    //洞窟/環境音/再生

		ENV_WARD_PLAY = 56,    //病棟・廊下/環境音/再生
		ENV_WARD_STOP = 57,    //病棟・廊下/環境音/再生

		ENV_GREENHOUSE_PLAY = 61,    //温室内/環境音/再生
		ENV_GREENHOUSE_STOP = 62,    //温室内/環境音/再生

		ENV_WINDCAPE_PLAY = 66,    //風切り音/環境音/再生
		ENV_WINDCAPE_STOP = 67,    //風切り音/環境音/再生

		ENV_VISITROOM_PLAY = 71,    //だれかの部屋/環境音/再生
		ENV_VISITROOM_STOP = 72,    //だれかの部屋/環境音/再生

		SE_RAIN_PLAY = 76,    //雨　再生
		SE_RAIN_CRTL = 77,    //雨　コントロール
		SE_RAIN_STOP = 78,    //雨　ストップ

		SE_DOOR_KNOCH = 81,    //ドアノック
		SE_DOOR_CLOSE = 82,    //ドア閉める音


		SE_HEARTSOUND = 83,    //心音

		SE_SLEEPBREATH = 87,    //睡眠呼吸音

		SE_THUNDERBOLT = 91,    //雷鳴
		SE_THUNDERCLOUD = 92,    //雷鳴　雲

		SE_HIT_FOREHEAD = 96,    //額ぶつける
		SE_FALL_DOWN = 97,    //転ぶSE
		SE_FOOTSTEPS = 98,    //足音
		SE_GLASS_CONCON = 99,    //窓ガラス コンコン
		SE_GLASS_TONTON = 100,   //窓ガラス トントン
		SE_GLASS_RUB = 101,   //窓ガラス 撫でる

		SE_CLOTH = 104,   //服脱いでる音
		SE_STANDUP = 103,   //起きあがる音

		SE_STOMACHSOUND = 104,

		SE_CLOCK_PLAY = 105,   //時計　再生
		SE_CLOCK_STOP = 106,   //時計　ストップ

		SE_SHOWERRAIN_PLAY = 109,   //シャワー雨　再生
		SE_SHOWERRAIN_CTRL = 110,   //シャワー雨　コントロール
		SE_SHOWERRAIN_STOP = 111,   //シャワー雨　ストップ

		SE_SHUTTER = 113,  //シャッター

		SE_CAT = 114,   //猫の鳴き声
		SE_DOG = 115,   //犬の鳴き声
		SE_BIRD = 116,   //小鳥の鳴き声
		SE_VIBE = 117,   //スマホバイブ
		SE_DOORBELL = 118,   //ドアベル
		SE_CHICKEN = 119,   //ニワトリの鳴き声

		SE_CHICK = 120,   //ヒヨコの鳴き声
		SE_DROPBOOKLET = 121,   //本落とす
		SE_BAT = 122,   //バット
		SE_BUSH = 123,   //茂みから出てくるやつ
		SE_CLOW_CRIES = 124,   //カラスの鳴き声
		SE_CLOW_HUM = 125,   //カラスの羽音
		SE_GUST = 126,   //突風
		SE_CHIME = 130,   //チャイム

		SE_CALLPHONE_PLAY = 134,   //通話中　再生
		SE_CALLPHONE_STOP = 135,   //通話中　ストップ

		SE_PHONE_DISCONNECT = 138,   //通話ぷつん

		SE_WOODDOOR_KNOCH = 139,   //木のドアノック
		SE_WOODDOOR_CLOSE = 140,   //木のドア閉める音

		SE_DIG = 141,    //足で木の枝をどかす音

		SE_BREAK_BRANCHWOOD = 142,   //木の枝が折れる音
		SE_BIRD_TAKEOFF = 143,   //小鳥が飛ぶ音
		SE_FOOTSTEPS_ROOMOUT = 144,   //足音（部屋外）
		SE_FAUCET_TWIST = 145,   //蛇口ひねる
		SE_FAUCET_WATER_PLAY = 146,   //蛇口から出る水　再生
		SE_FAUCET_WATER_STOP = 147,   //蛇口から出る水　ストップ

		SE_SHOWER_PLAY = 150,   //シャワー　再生
		SE_SHOWER_STOP = 151,   //シャワー　ストップ

		SE_DOOR_OPEN = 154,   //ドアを開ける音
		SE_VISITROOM_TURNON = 155,   //だれかの部屋　電気つきます(プレイヤー実装必要なしの可能生あり)

		SE_GLASS_PALM = 157,   //窓ガラス プルルン
		SE_GLASS_FIST = 158,   //窓ガラス ゴンゴン
		SE_COASTER_CLIMB_PLAY = 159,   //ジェットコースター　昇る 再生
		SE_COASTER_CLIMB_STOP = 160,   //ジェットコースター　昇る ストップ
		SE_COASTER_FALL = 161,   //ジェットコースター　落ちる
		SE_HAUNTED_PLAY = 162,   //ドラムタワー　再生
		SE_HAUNTED_STOP = 163,   //ドラムタワー　ストップ
		SE_MERRYGOROUND_PLAY = 164,   //メリーゴーランド　再生
		SE_MERRYGOROUND_STOP = 165,   //メリーゴーランド　ストップ
		SE_DESK_HIT = 166,   //机叩く

		SE_GLASS_TOUCHES = 167,   //ガラス越しに触れる

		SE_HORNET_PLAY = 168,   //スズメバチ再生
		SE_HORNET_CTRL = 169,   //スズメバチコントロール
		SE_HORNET_STOP = 170,   //スズメバチストップ

		UI_CLEARJINGLE = 174,   //Clear!

		UI_MONITOR_CAMERA = 177,	//カメラシャッター音

		UI_MINIGAME_TOUCHGOOD = 196,   //ヒット
		UI_MINIGAME_TOUCHNORMAL = 197,   //ふつうにヒット
		UI_MINIGAME_TOUCHBAD = 198,   //ミスヒット
		UI_SABOCHAN_VOICELOW = 199,   //サボちゃん声
		UI_MENUBEEP = 200,   //メニュー遷移音
		UI_GET = 201,   //ゲット
		UI_SABOT_OPENCLOSE = 202,   //スマホ音
		UI_SABOCHAN_VOICE = 203,   //サボちゃの声2
		UI_SABOCHAN_BOYOYON = 204,   //サボちゃの声3
		UI_TEXTSKIP = 206,   //テキストスキップ音

		UI_TOPICLIST = 207,   //話題リスト
		UI_MESSAGE_SENDRECEIVE = 208,   //メッセージ送受信

		UI_MINIGAME_START = 209,   //ミニゲームスタート音
		UI_MINIGAME_CLEAR = 210,   //ミニゲームクリア音
		UI_MINIGAME_BEEP = 211,   //ミニゲーム開始カウントダウン音

		UI_VISIT_COMP = 212,   //架空のSNS　通知
		UI_VISIT_INPUTREADY = 213,   //架空のSNS　入力メニュー

		UI_OK = 214,   //決定
				
		UI_TIMEPASS_PLAY = 215,   //時間経過　再生
		UI_TIMEPASS_STOP = 222,   //時間経過　ストップ
		UI_GLASSTAP = 216,   //ガラスをたたく音
		UI_CANCEL = 217,   //キャンセル
		UI_SABOT_SLIDE = 218,   //サボット操作音

		UI_MINIGAME_STARTBONUS = 223,   //BONUS　スタート
		UI_MINIGAME_GAMEOVER = 224,   //Game Over

		UI_MINIGAME_EXCELLENT = 225,   //Excellentボイス
		UI_MINIGAME_BONUSTOUCH = 226,   //BONUSヒット音
		
		UI_MINIGAME_CLEARGAUGE_SUB = 227,   //クリアゲージ減る
		UI_MINIGAME_TOUCHGAUGE_ADD = 228,   //タッチゲージ増える

		UI_MINIGAME_TIMEUP_PLAY = 229,   //終了が近い音　タイマー音　再生
		UI_MINIGAME_TIMEUP_STOP = 230,   //終了が近い音　タイマー音　ストップ
	}

	public enum SEList2
	{
		ENV_MYROOM_PLAY_DAY = 11,    //マイルール/環境音/再生　朝昼
		ENV_MYROOM_STOP_DAY = 12,    //マイルール/環境音/停止　朝昼
		
		ENV_MYROOM_PLAY_NIGHT = 79,    //マイルール/環境音/再生　夜
		ENV_MYROOM_STOP_NIGHT = 80,    //マイルール/環境音/停止　夜
	}
	#endregion
}
#endregion

#region SceneDefine
public static class SceneDefine
{
	public const int OBBLoad = 0;               // アセットバンドル
	public const int Logo = 1;                  // ロゴ＆リスト
	public const int Title = 2;                 // タイトル
	public const int MainMenu = 3;              // メインメニュー
	public const int Adventure = 4;             // 秘密会議（探索）
	public const int Visitation = 5;            // 架空のSNS（訪問）
	public const int Dream = 6;                 // ドリームルーム
	public const int LoadMonitoringHaruto = 7;          // モニタリングルーム(未来)
	public const int LoadMonitoringAoi = 8;          // モニタリングルーム(生存)

	public const int AdventureMenu = 9;         // Unityちゃんメニュー（秘密会議）
	public const int NewVisitMenu = 10;         // Unityちゃんメニュー（架空のSNS）

	public const int MonitoringTestMenu = 11;   // モニタリングルーム（Unityちゃんメニュー）
	public const int MonitoringTest_Aoi = 12;   // モニタリングルーム（生存）
	public const int MonitoringTest_Haruto = 13;// モニタリングルーム（未来）
}
#endregion

#region ColorDefine
public static class ColorDefine
{
    public enum Define
    {
        test,
        fadeblack,
        fadewhite,
        npc_00,
        npc_01,
        npc_02,
        npc_03,
        npc_04,
        npc_05,
        npc_06,
        npc_07,
        npc_08,
        npc_09,
        npc_10,
        npc_11,
        npc_12,
        npc_13,
        npc_14,
        npc_15,
        UI_Dream_00,
        UI_Dream_01,
        UI_Dream_02,
        UI_Text_00,
        UI_Window_00,
        UI_Window_01,
        UI_Dialog_00,
        UI_Dialog_01,
        UI_Dialog_02,
        UI_Dialog_03,
    };
}
#endregion

#region Tag
public static class Tag
{
    public const string COMMON = "Common";
}
#endregion
