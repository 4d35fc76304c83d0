/*
 * Runs the title scene and its character select screen. Awake sets up the back buttons and caches
 * UI parts, and Start binds the canvas to the depth clear camera, starts the title audio and
 * restores the last chosen character. New game, continue and episode load pass through the same
 * gates first. If hosted content is still downloading, a loading dialog runs a download phase and
 * then a resource load before the stored Transition resumes the chosen path. Continue may also
 * fetch store data for the next episode and offer it for sale. Update polls each of these
 * flag-driven stages every frame, and StartNewGame or StartGameContinue changes the scene.
 */
#define	DEFINE_RELEASE


using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// タイトルシーン
public class TitleSystem : UIMonoBehaviour, IEventSystemHandler, ISceneEventHandler
{
   //----------------------------------------
   // 変数
   //----------------------------------------
   private static TitleSystem _Instance = null ;
   /// <summary>
   /// Text written into the title screen's version label by updateVersionText.
   /// </summary>
   private string Version = string.Empty ;
    /// <summary>
    /// Awake sets this to 2, and updateCharaSelect shows the arrows and page control only while it
    /// is above zero.
    /// </summary>
    private int CharacterNum = 1;
   // キャラ選択用
   [SerializeField]
   private UIDef.Chara SelectedCharacter = UIDef.Chara.Haruto;

   /// <summary>
   /// Set once a scene change has been requested, so later taps on new game, continue or episode
   /// load are ignored; this class never clears it.
   /// </summary>
   private bool IsPushedStartOrContinue = false;

   private Button _newGameBtn = null;
   private Button _continueBtn = null;
   private Text _headerText = null;
   private Animator _titleStartAnim = null;
   private Animator _charaSelectAnim = null;
   private Animator _fadeAnimator = null;

   private TitleButton _titleBtn = null;
   private TitleButton _harutoBtn = null;
   private TitleButton _aoiBtn = null;

   private UITitleScroll _Scroll = null ;

   /// <summary>
   /// True while UpdateHostingDownload polls the download; cleared when the download completes or
   /// stalls.
   /// </summary>
   private bool _IsHostingDownload = false ;
   /// <summary>
   /// Last download progress seen; a frame with exactly the same value counts toward a stall.
   /// </summary>
   private float _TmpProgressTime = 0.0F ;
   /// <summary>
   /// True from download completion until LoadData finishes; it drives UpdateResourceLoad.
   /// </summary>
   private bool _IsResourceLoading = false ;
   /// <summary>
   /// True while the store data for the next episode is being fetched; polled by UpdateTierCheck.
   /// </summary>
   private bool isUpdateTierCheck = false ;
   /// <summary>
   /// Shop data for the episode after the saved one, kept for the continue dialog and the shop
   /// screens.
   /// </summary>
   private ShopItemMan.Data _NextEpisodeShopItemData = null ;
   /// <summary>
   /// _IsEndLoad and _LoadRate are written by the LoadData coroutine and read each frame by
   /// UpdateResourceLoad.
   /// </summary>
   private bool _IsEndLoad = false ;
   private float _LoadRate = 0.0F ;
   /// <summary>
   /// Handler to resume after the download and resource load; NAN means nothing is pending.
   /// </summary>
   private Transition _TransTo = Transition.NAN ;
   /// <summary>
   /// Advanced only on frames where download progress did not change; when it runs out the download
   /// is treated as failed.
   /// </summary>
   private GameTimer _FailuerTimer = new GameTimer( 10.0F, false ) ;
   /// <summary>
   /// Minimum wait before a download can be treated as finished, even if the purchaser already
   /// reports no downloads.
   /// </summary>
   private GameTimer _Timer = new GameTimer( 1.0F, false ) ;
   /// <summary>
   /// Limits how long the store data fetch may take before the game continues without an offer.
   /// </summary>
   private GameTimer _TierTimer = new GameTimer( 3.0F, false ) ;

   //----------------------------------------
   // 関数
   //----------------------------------------
   // インスタンス取得
   private void Awake()
   {
      // Registered so the static Refresh can reach this scene's scroll.
      _Instance = this ;
      // バージョン
      Version = "Version 3.00.01" ; // 2018/09/21

      // The select screen's back button returns to the title top. Like every TitleButton, it
      // ignores taps until SetUseAndroidBackButton(true).
      _titleBtn = new TitleButton() ;
      _titleBtn.Init( gameObject, "CharaSelect/UI/Btn_Back" ) ;
      _titleBtn.AddTapAction( BackTitleTop ) ;

      // The back buttons of both detail panels close the open detail and play the tap sound.
      _harutoBtn = new TitleButton() ;
      _harutoBtn.Init( gameObject, "CharaDetailHaruto/Detail/Btn_Back" ) ;
      _harutoBtn.AddTapAction( () => {
         closeCharacterDetail() ;
         // タップ音を出す。
         SoundMan.RequestSE( SoundDefine.SEList.UI_MENUBEEP );
         } ) ;

      _aoiBtn = new TitleButton() ;
      _aoiBtn.Init( gameObject, "CharaDetailAoi/Detail/Btn_Back" ) ;
      _aoiBtn.AddTapAction( () => {
         closeCharacterDetail() ;
         // タップ音を出す。
         SoundMan.RequestSE( SoundDefine.SEList.UI_MENUBEEP );
         } ) ;

      _titleStartAnim = this.GetDeepChildComponent<Animator>("TitleStart");
      _charaSelectAnim = getCharaSelAnim();
      _fadeAnimator    = this.GetDeepChildComponent<Animator>("Fade");
      _newGameBtn      = this.GetDeepChildComponent<Button>("CharaSelect/UI/ButtonNewGame");
      _continueBtn     = this.GetDeepChildComponent<Button>("CharaSelect/UI/ButtonContinue");
      _headerText      = this.GetDeepChildComponent<Text>("CharaSelect/Header/HeaderText");
       CharacterNum = 2;

      _Scroll = this.GetDeepChildComponent<UITitleScroll>("CharaSelect");

      // Without the creator, Awake stops after caching the UI and the main system is not created.
      if( MainSystemCreater.Ins == null ) {
         Debug.LogError("TitleSystem.cs: MainSystemCreater not found");
         return;
      }

      MainSystemCreater.Ins.CreateMainSystem() ;
   }


   // 初期化
   private void Start()
   {
      // Requires /Common/DepthClearCamera to exist, since its Camera is read straight away.
      GameObject dcCam = GameObject.Find( "/Common/DepthClearCamera" ) ;
      Camera cam = dcCam.GetComponent<Camera>() ;
      Canvas canvas = GetComponent<Canvas>() ;
      Debug.Log( cam ) ;
      Debug.Log( canvas ) ;
      canvas.worldCamera = cam ;

       SoundMan.RequestBGM(SoundDefine.BGMList.BGM_TITLE_CM025);
       SoundMan.RequestBGM( SoundDefine.BGMList.BGM_TITLE_Voice );

      updateVersionText() ;
      // Must run after Awake has cached _Scroll, because it positions the scroll on the saved
      // character.
      LoadCharaNo(); // 別のシーンから戻った時用

      SceneStart();

      // キャラクター情報詳細欄表示の更新。
      TitleCharaDetail charaDetailHaruto = this.GetDeepChildComponent<TitleCharaDetail>("CharaDetailHaruto");
      charaDetailHaruto.Setup(UIDef.Chara.Haruto);

      TitleCharaDetail charaDetailAoi = this.GetDeepChildComponent<TitleCharaDetail>("CharaDetailAoi");
      charaDetailAoi.Setup(UIDef.Chara.Aoi);
   }

   private void OnDestroy()
   {
      if( _Instance == this ) {
         _Instance = null ;
      }
   }

   public static void Refresh()
   {
      if( _Instance == null ) {
         Debug.LogError( "TitleSystem Refresh : Instance Is Not Exist!!" ) ;
         return ;
      }

      // Forwards to the scroll of the live title scene; logs an error if no title scene exists.
      _Instance._Scroll.Refresh() ;
   }

   private void UpdateDownloading()
   {
      // Once the launch flag is set it stays latched here; only the start handlers clear it.
      if( UIMan.IsDownloadInLaunching ) return ;

      UIMan.IsDownloadInLaunching = NativePlugin.HostingDownloader.IsDownloadingContents ;
      if( UIMan.IsDownloadInLaunching ) {
         Debug.Log( "[UIMan.IsDownloadInLaunching]" + UIMan.IsDownloadInLaunching ) ;
      }
   }

   private void Update()
   {
      // Tier check, back keys and the two load stages are polled every frame, each returning early
      // while its own flag is off.
      UpdateTierCheck() ;

      _titleBtn.CheckAndroidBackButton() ;
      _harutoBtn.CheckAndroidBackButton() ;
      _aoiBtn.CheckAndroidBackButton() ;

      CheckBackTopAndroid() ;
      UpdateHostingDownload() ;
      UpdateResourceLoad() ;

      // The scroll is the source of truth: SelectedCharacter is overwritten from it every frame.
      SelectedCharacter = _Scroll.SelectChara ;
      // Scroll taps are blocked while a character detail panel is open.
      _Scroll.SetCanTap( _IsOpenDetail == false ) ;
   }

   // シーンスタート。
   public void SceneStart()
   {
      // Corner button actions left over from another scene are cleared on entry.
      CornerButton.Ins.ClearAction() ;
      // 初回起動フラグの取得
      Save.SystemData saveSys = SaveDataManager.I.GetSaveData<Save.SystemData>() ;
      // The rest runs only on the first launch. It sets and saves the flag, then shows dialog
      // "dia_1002" if startup has already ended.
      if( saveSys.IsEndFirstTimeStartup == true ) return;

      // 初回起動フラグをＯＮに
      saveSys.IsEndFirstTimeStartup = true;
      SaveDataManager.I.SetSaveData( saveSys );
      SaveDataManager.I.Save<Save.SystemData>( string.Empty ) ;

      if( UIMan.IsEndStartup == false ) return;
      CreateInfoAoiDialog();
   }

   public void SceneEnd()
   {
      // Deletes the scene through the nearest SceneController among the parents, if there is one.
      SceneController scl = GetComponentInParent<SceneController>() ;
      if( scl != null ) {
         scl.SceneDelete() ;
      }
   }


   /// <summary>
   /// Episodes before stopMinEpisode always pass. For example, OnContinue passes EP2, so a save in
   /// EP1 continues unchecked, while EP2 or later needs IsBuyEpisode true. Otherwise it shows the
   /// given dialog with no button actions and returns false.
   /// </summary>
   public static bool CheckTheEpisodeIsBuy( UIDef.Chara nowChara, UIDef.Episode episode, string dialog, UIDef.Episode stopMinEpisode )
   {
      Debug.Log( "TitleSystem CheckTheEpisodeIsBuy : check --- " + nowChara + " > " + episode ) ;
      if( episode < stopMinEpisode ) return true ;

      bool isBuy = ShopItemMan.Ins.IsBuyEpisode( nowChara, episode ) ;
      if( isBuy == false ) {
         Debug.Log( "TitleSystem CheckTheEpisodeIsBuy : Did Not Buy " + episode ) ;
         DialogSystem.Ins.CreateDialog( dialog, new DialogSystem.ButtonEvents() ) ;
         return false ;
      }

      return true ;
   }

   /// <summary>
   /// Ignored while a detail panel is open. It scrolls left, and the selection is then taken from
   /// the scroll in Update.
   /// </summary>
   public void setSelectedCharacterHaruto
   (
   )
   {
      if( _IsOpenDetail ) return;

      SoundMan.RequestSE( SoundDefine.SEList.UI_MENUBEEP );
      SelectedCharacter = UIDef.Chara.Haruto;
      _Scroll.PushLeftArrow() ;
   }

   /// <summary>
   /// Same as the Haruto variant, but it scrolls right.
   /// </summary>
   public void setSelectedCharacterAoi
   (
   )
   {
      if( _IsOpenDetail ) return;

      SoundMan.RequestSE( SoundDefine.SEList.UI_MENUBEEP );
      SelectedCharacter = UIDef.Chara.Aoi;
      _Scroll.PushRightArrow() ;
   }

    //---------------------
    // キャラ詳細
    //---------------------
    private bool _IsOpenDetail = false ;
    /// <summary>
    /// Ignored while the scroll moves; otherwise the open flag is set before the panel opens.
    /// </summary>
    public void openCharacterDetail() {
        if( _Scroll.IsScroll ) return ;

        _IsOpenDetail = true ;

        _Scroll.SetCanTap( _IsOpenDetail == false ) ;

        GameObject chara = getCharacterDetailGameObject();
        if ( chara == null ) {
            return;

        }

        // キャラクター詳細参照はこのタイミングで行うので
        // そのまえにキャラクターオブジェクトを全て表示する。
        chara.SetActive( true );

        // ここでオープンを呼ぶ。
        Animator anim = chara.GetComponent<Animator>();
        // If the In state is already playing, it returns before the buttons are disabled again.
        if ( anim.IsName( "CharaDetailIn" ) ) return ;
        anim.Play( "CharaDetailIn" );

        // New game and continue stay disabled until closeCharacterDetail re-enables them.
        _newGameBtn.enabled = false;
        _continueBtn.enabled = false ;

        SoundMan.RequestSE( SoundDefine.SEList.UI_MENUBEEP );

        // The Android back key passes from the select screen's button to the open panel's button.
        SetTitleCornerButton( false ) ;
    }

    /// <summary>
    /// Plays the out animation, re-enables the start buttons, stops any playing voice and gives the
    /// back key back to the select screen.
    /// </summary>
    public void closeCharacterDetail() {
        _IsOpenDetail = false ;

        GameObject chara = getCharacterDetailGameObject();
        if ( chara == null ) return ;

        Animator anim = chara.GetComponent<Animator>();
        anim.Play( "CharaDetailOut" );

        _newGameBtn.enabled = true;
        _continueBtn.enabled = true ;

        if( SoundMan.Ins.IsPlayVoice ) {
            SoundMan.StopVoice() ;
        }

        SetTitleCornerButton( true ) ;
    }

    /// <summary>
    /// ニューゲーム。
    /// </summary>
    public void OnNewGame() {
        // New game is accepted only when the scroll is idle, the fade is in its default state and
        // no start has been requested.
        if( _Scroll.IsScroll ) return ;
        SelectedCharacter = _Scroll.SelectChara ;

        if ( _fadeAnimator.IsName( "FadeDefault" ) == false ) 
            return;

        if( this.IsPushedStartOrContinue == true ) return;

        SoundMan.RequestSE( SoundDefine.SEList.UI_MENUBEEP );

        // If content is downloading, whether reported natively or latched at launch, the latch is
        // cleared and the download dialog runs with NewGame pending. Otherwise it proceeds at
        // once.
        if( NativePlugin.HostingDownloader.IsDownloadingContents || UIMan.IsDownloadInLaunching ) {
            Debug.Log( "[TitleSystem]" + NativePlugin.HostingDownloader.IsDownloadingContents + " " + UIMan.IsDownloadInLaunching ) ;
            UIMan.IsDownloadInLaunching = false ;
            CreateDialogHostingDownload( Transition.NewGame ) ;
        } else {
            ToDialogOrNewGame() ;
        }
    }

    /// <summary>
    /// If the selected character has a save, a two-button dialog appears: the first button starts a
    /// new game and the second does nothing. Without a save, a new game starts directly.
    /// </summary>
    private void ToDialogOrNewGame()
    {
        if( IsHaveSaveData ) {
            CreateNewGameDialog() ;
            return ;
        }

        StartNewGame() ;
    }

    /// <summary>
    /// Reads per-character save flags kept in UIMan for whichever character is currently selected.
    /// </summary>
    private bool IsHaveSaveData {
        get
        {
            if( SelectedCharacter == UIDef.Chara.Haruto && UIMan.IsHaveSaveData_Haruto == true ) {
                return true ;
            }
            if( SelectedCharacter == UIDef.Chara.Aoi && UIMan.IsHaveSaveData_Aoi == true ) {
                return true ;
            }

            return false ;
         }
    }

    // 続きから。
    public void OnContinue() {
        if( _Scroll.IsScroll ) return ;
        SelectedCharacter = _Scroll.SelectChara ;

        if ( _fadeAnimator.IsName( "FadeDefault" ) == false ) 
            return ;

        if( this.IsPushedStartOrContinue == true ) return ;
        SoundMan.RequestSE( SoundDefine.SEList.UI_MENUBEEP );

        // キャラが買われているか確認
        Save.SystemData saveSys = SaveDataManager.I.GetSaveData<Save.SystemData>() ;
        // The episode comes from the scenario ID saved for the selected character.
        UIDef.Episode episode = UIDef.ToEpisode( saveSys.ScenarioData( SelectedCharacter ).ScenarioID ) ;

        if( CheckTheEpisodeIsBuy( SelectedCharacter, episode, "dia_8024", UIDef.Episode.EP2 ) == false ) return ;

        // Same download gate as new game, with Continue as the pending transition.
        if( NativePlugin.HostingDownloader.IsDownloadingContents || UIMan.IsDownloadInLaunching ) {
            Debug.Log( "[TitleSystem]" + NativePlugin.HostingDownloader.IsDownloadingContents + " " + UIMan.IsDownloadInLaunching ) ;
            UIMan.IsDownloadInLaunching = false ;
            CreateDialogHostingDownload( Transition.Continue ) ;
        }
        else {
            ToWaitModeOrStartGameContinue() ;
        }
    }

    /// <summary>
    /// The dialog's first button opens the option panel and plays TitleStartOption on the title
    /// animator.
    /// </summary>
    void CreateDeletePurchaseDataDialog()
    {
        DialogSystem.ButtonEvents buttonsDeleteCheck = new DialogSystem.ButtonEvents();
        buttonsDeleteCheck.button0event   = () => {
            UITitleOption option = this.GetDeepChildComponent<UITitleOption>( "Option" ) ;
            option.Open() ;

            Animator titleAnim = this.GetDeepChildComponent<Animator>( "TitleStart" );
            titleAnim.Play("TitleStartOption");
            };

        //購入データを初期化した時にログイン情報も消えないように!
        DialogSystem.Ins.CreateDialog("dia_6000", buttonsDeleteCheck);

    }


   private void ToWaitModeOrStartGameContinue()
   {
      // In waiting mode the character is saved as current and shop initialization is triggered.
      // The tier check then decides between a sale offer and continuing.
      if( UIMan.IsWaitngMode( SelectedCharacter ) == true ) {
         SwitchChara( SelectedCharacter ) ;
         ShopItemMan.Ins.OnTriggerInitialize() ;
         CreateTierCheckDialog() ;
      } else {
         StartGameContinue() ;
      }
   }

   // エピソード再生
   public void OnEpisodeLoad()
   {
      // Unlike new game and continue, episode load is also blocked while a detail panel is open.
      if( _IsOpenDetail == true ) return ;
      if( _Scroll.IsScroll ) return ;

      // フェード表示してる場合は無視。
      if ( _fadeAnimator.IsName( "FadeDefault" ) == false ) 
         return;

      if( IsPushedStartOrContinue == true ) return;

      SoundMan.RequestSE( SoundDefine.SEList.UI_MENUBEEP );

      if( NativePlugin.HostingDownloader.IsDownloadingContents || UIMan.IsDownloadInLaunching ) {
         Debug.Log( "[TitleSystem]" + NativePlugin.HostingDownloader.IsDownloadingContents + " " + UIMan.IsDownloadInLaunching ) ;
         UIMan.IsDownloadInLaunching = false ;
         CreateDialogHostingDownload( Transition.EpisodeLoad ) ;
      }
      else {
         ToDialogOrEpisodeLoad() ;
      }
   }

   private void CreateNoBackUpDialog()
   {
      DialogSystem.Ins.CreateDialog( "dia_5000", new DialogSystem.ButtonEvents() ) ;
   }

   private void ToDialogOrEpisodeLoad()
   {
      // Without any backup for the scrolled character, dialog "dia_5000" is shown. Otherwise the
      // load list opens, and its callback continues the game.
      if( Singleton<SaveDataManager>.Ins.IsExistAnyBackUp( _Scroll.SelectChara ) == false ) {
         CreateNoBackUpDialog() ;
         return ;
      }

      UITitleEpisodeLoadList list = this.GetDeepChildComponent<UITitleEpisodeLoadList>( "EpLoadList" ) ;
      list.Open( _Scroll.SelectChara, () => {
         StartGameContinue() ;
      } ) ;
   }

   private void CreateDialogHostingDownload( Transition transTo )
   {
      // Records the transition, opens the loading dialog and starts all downloads. Both timers
      // restart so that stall and minimum-time counting begin fresh.
      _TransTo = transTo ;
      DialogSystem.Ins.CreateDialog( "dia_3000" ) ;
      DialogSystem.Ins.OpenLoadingDialog( true ) ;
      Singleton<Purchase.Purchaser>.Ins.BeginAllDownLoad() ;
      _IsHostingDownload = true ;
      _FailuerTimer.ResetTime() ;
      _Timer.ResetTime() ;
   }

   private void UpdateHostingDownload()
   {
      if( _IsHostingDownload == false ) return ;

      // The minimum-time timer advances by 1 every polled frame.
      _Timer.Update( 1 ) ;

      //-----------------------------
      // Progress
      //-----------------------------
      float downloadProgress = NativePlugin.HostingDownloader.GetDownloadProgress() ;

      // プログレスの早さを4/5に調整する
      DialogSystem.Ins.SetProgress( downloadProgress * 0.8F ) ;

      // The download fills 0 to 0.8 of the bar (progress 0.5 shows 0.4), and UpdateResourceLoad
      // fills the rest. Exact equality with the last reading counts a stall frame; any change
      // restarts the failure timer.
      if( _TmpProgressTime == downloadProgress ) {
         _FailuerTimer.Update( 1 ) ;
      }
      else {
         _TmpProgressTime = downloadProgress ;
         _FailuerTimer.ResetTime() ;
      }

      //-----------------------------
      // End
      //-----------------------------
      if( Singleton<Purchase.Purchaser>.Ins.IsAllDownloading == false && _Timer.IsTimeUp() ) {
         // Completion needs both the purchaser reporting no downloads and the minimum timer
         // expired. The loading dialog stays open while LoadData runs.
         _IsHostingDownload = false ;
         _IsResourceLoading = true ;
         StartCoroutine( LoadData() ) ;
         return ;
      }

      //-----------------------------
      // Failuer
      //-----------------------------
      if( _FailuerTimer.IsTimeUp() ) {
         // Checked only when not complete. On a stall it closes the dialog, stops polling and
         // shows "dia_0004". _TransTo stays set until a later handler overwrites it.
         DialogSystem.Ins.CloseLoadingDialog() ;
         _IsHostingDownload = false ;
         CreateReDownload() ;
      }
   }

   private void CreateReDownload()
   {
      DialogSystem.Ins.CreateDialog( "dia_0004", new DialogSystem.ButtonEvents() ) ;
   }

   private void UpdateResourceLoad()
   {
      if( _IsResourceLoading == false ) return ;

      // Maps the load rate 0 to 1 onto 0.8 to 1.0; for example, a rate of 0.5 shows 0.9.
      DialogSystem.Ins.SetProgress( 0.8F + _LoadRate * 0.2F ) ;

      if( _IsEndLoad == true ) {
         _IsResourceLoading = false ;
         DialogSystem.Ins.CloseLoadingDialog() ;
         // Resumes the handler's path after its download gate, so purchase checks in OnContinue
         // are not repeated.
         switch( _TransTo ) {
            case Transition.NAN        : Debug.LogError( "TitleSystem UpdateResourceLoad : Transition Has Not Been Set !!" ) ; break ;
            case Transition.NewGame    : ToDialogOrNewGame() ; break ;
            case Transition.Continue   : ToWaitModeOrStartGameContinue() ; break ;
            case Transition.EpisodeLoad: ToDialogOrEpisodeLoad() ; break ;
            default  : Debug.LogError( "TitleSystem UpdateResourceLoad : Transition Errort !!" ) ; break ;
         }
         // Reset so the same transition is not replayed. _IsEndLoad stays true until LoadData
         // starts again.
         _TransTo = Transition.NAN ;
      }
   }

   private void CreateTierCheckDialog()
   {
      Save.SystemData saveSys = SaveDataManager.I.GetSaveData<Save.SystemData>() ;
      UIDef.Episode saveEpisode = UIDef.ToEpisode( saveSys.ScenarioData( SelectedCharacter ).ScenarioID ) ;
      // The next episode is the saved one plus one. If it is already bought, the game continues
      // without an offer.
      UIDef.Episode nextEpisode = saveEpisode + 1 ;

      bool isSaveEpisodeBuy = ShopItemMan.Ins.IsBuyEpisode( nextEpisode ) ;
      if( isSaveEpisodeBuy == true ) {
         StartGameContinue() ;
         return ;
      }

      DialogSystem.Ins.CreateDialog( "dia_3000" ) ;
      DialogSystem.Ins.OpenLoadingDialog( false ) ;
      ShopItemMan.Data nextEpisodeShopItemData = ShopItemMan.Ins.GetData( nextEpisode ) ;
      List<string> productList = new List<string>{ nextEpisodeShopItemData.ProductID } ;
      // When the next episode is EP2, the full pack product is also requested, so the shop can
      // offer either.
      if( nextEpisode == UIDef.Episode.EP2 ) {
         ShopItemMan.Data fullPackData = ShopItemMan.Ins.GetFullPackData() ;
         productList.Add( fullPackData.ProductID ) ;
      }
      // Starts fetching store data for the listed products and arms UpdateTierCheck with a fresh
      // timeout.
      Singleton<Purchase.Purchaser>.Ins.StartTierDownload( productList ) ;
      _NextEpisodeShopItemData = nextEpisodeShopItemData ;
      isUpdateTierCheck = true ;
      _TierTimer.ResetTime() ;
   }

   private void UpdateTierCheck()
   {
      if( isUpdateTierCheck == false ) return ;

      // Success leads to the offer decision. A timeout or failure closes the dialog and continues
      // the game without an offer.
      if( Singleton<Purchase.Purchaser>.Ins.IsTierDownloadEnd() == true ) {
         isUpdateTierCheck = false ;
         DialogSystem.Ins.CloseLoadingDialog() ;
         CreateDialogOrContinue() ;
      }
      else
      if( _TierTimer.Update( 1 ) == true || Singleton<Purchase.Purchaser>.Ins.IsTireFailuer() ) {
         isUpdateTierCheck = false ;
         DialogSystem.Ins.CloseLoadingDialog() ;
         StartGameContinue() ;
      }
   }

   private void CreateDialogOrContinue()
   {
      // The offer appears only if the store returned the next episode's product.
      bool isExist = Singleton<Purchase.Purchaser>.Ins.IsExistProductID( _NextEpisodeShopItemData.ProductID ) ;
      if( isExist == true ) {
         CreateContinueDialog() ;
      }
      else {
         StartGameContinue() ;
      }
   }

   private void CreateShopListOrShopInfo()
   {
      bool isFullPack = false ;
      string fullPackShopCode = ShopItemMan.Ins.GetFullPackData().ProductID ;
      // Full pack detection runs only when more than one product was fetched. It compares the last
      // dot-separated part of each store ID with the full pack ProductID; for example, "x.y.z" is
      // compared as "z".
      if( Singleton<Purchase.Purchaser>.Ins.CurrentProductList.Count > 1 ) {
         foreach( var product in Singleton<Purchase.Purchaser>.Ins.CurrentProductList ) {
            string productCode = product.ProductID.Split( new char[]{'.'} ).Last() ;
            if( productCode == fullPackShopCode ) {
               isFullPack = true ;
               break ;
            }
         }
      }

      if( isFullPack == true ) {
         CreateShopList() ;
      }
      else {
         CreateShopInfo( _NextEpisodeShopItemData, false ) ;
      }
   }

   private void CreateContinueDialog()
   {
      DialogSystem.ButtonEvents buttonsContinue = new DialogSystem.ButtonEvents() ;
      // Button 0 re-checks the product and opens the shop, or continues if the product is gone.
      // Button 1 continues. Button 2 does nothing, which leaves the player on the title screen.
      buttonsContinue.button0event = () => {
         if( Singleton<Purchase.Purchaser>.Ins.IsExistProductID( _NextEpisodeShopItemData.ProductID ) ) {
            CreateShopListOrShopInfo() ;
         }
         else {
            StartGameContinue();
         }
      };
      buttonsContinue.button1event = () => {
         StartGameContinue();
      };
      buttonsContinue.button2event = () => {
      };
      DialogSystem.Ins.CreateDialog( "dia_1001", buttonsContinue );
   }

   private void CreateShopList()
   {
      // Lists every item that shares the next episode's EtcID. Picking one closes the list, opens
      // its info page with a way back to the list and clears its new flag.
      UIShopItemList.Open() ;
      ShopItemMan.Ins.CheckAndSetHave() ;

      Action<ShopItemMan.Data> ok = ( data ) => {
         CloseShopList() ;
         CreateShopInfo( data, true ) ;
         ShopItemMan.Ins.ClearNew( data.ID ) ;
      } ;
      List<UIShopItemBanner.Data> bannerDataList = ShopItemMan.Ins.GetDataListFromEtcID( _NextEpisodeShopItemData.EtcID ).Select( ( d ) => UIShopItemBanner.Data.Convert( d, ok ) ).ToList() ;
      UIShopItemList.UpdateItemList( bannerDataList, UIDef.ContentType.Episode ) ;
      UISabotStatusBar.OpenOnlyHeader( localization.GetInstance().getKey("ctc_cs_TitleSystem_epBuy_text") ) ;
      UISabotStatusBar.Header.OpenCategoryNameAndOneTab( localization.GetInstance().getKey("ctc_mainmenu_menu_shop"), localization.GetInstance().getKey("ctc_cs_TitleSystem_epBuy_text") ) ;
      Action back = () => {
         CloseShopList() ;
         CreateContinueDialog() ;
      } ;
      // The corner back action leaves the list and reopens the continue dialog.
      CornerButton.Ins.SetAction( back, null, null, null ) ;
   }

   private void CloseShopList()
   {
      UIShopItemList.Close() ;
      UISabotStatusBar.Close() ;
      // Cleared here so the corner back action set by CreateShopList does not outlive the list.
      CornerButton.Ins.ClearAction() ;
   }

   private void CreateShopInfo( ShopItemMan.Data data, bool isReturnShopList )
   {
      // Back returns to whichever screen opened the page; buy closes the page and continues the
      // game.
      Action back = () => {
         CloseShopInfo() ;
         if( isReturnShopList == true ) {
            CreateShopList() ;
         }
         else {
            CreateContinueDialog() ;
         }
      } ;
      Action buy = () => {
         CloseShopInfo() ;
         StartGameContinue() ;
      } ;
      UIShopInfo.OpenShopNoCheckTier( data, buy, back ) ;
      UISabotStatusBar.OpenOnlyHeader( localization.GetInstance().getKey("ctc_cs_TitleSystem_epBuy_text") ) ;
   }

   private void CloseShopInfo()
   {
      UIShopInfo.Close() ;
      UISabotStatusBar.Close() ;
      CornerButton.Ins.ClearAction() ;
   }

   private void StartNewGame()
   {
      // Both start methods reset character resources, request the title BGM, save the character
      // and change to MainMenu. They differ only in the start state.
      CharaResourceManager.ResetResource();
      InitMainGame();
      SwitchChara( SelectedCharacter ) ;
      SceneMan.Change( SceneMan.Scene.MainMenu,false,SysDef.InGameStartState.NEW_GAME ) ;

      // Set after the scene change is requested, so further start taps are ignored.
      IsPushedStartOrContinue = true;
   }

   private void StartGameContinue()
   {
      CharaResourceManager.ResetResource();
      InitMainGame();
      SwitchChara( SelectedCharacter ) ;
      SceneMan.Change( SceneMan.Scene.MainMenu,false,SysDef.InGameStartState.CONTINUE ) ;

      IsPushedStartOrContinue = true;
   }

   GameObject getCharacterDetailGameObject() {
      // Only the two known characters have panels. The path is built from the enum name, for
      // example Aoi gives "CharaDetailAoi", which matches the paths in Awake.
      if ( SelectedCharacter != UIDef.Chara.Haruto  && 
		  SelectedCharacter != UIDef.Chara.Aoi ) {
         return null;
      }

      string pathName = "CharaDetail" + SelectedCharacter.ToString("G");
      GameObject chara = this.GetDeepChildObject(pathName);
      return chara;
   }

   private void InitMainGame()
   {
      // Only requests the title BGM before the scene change.
      SoundMan.RequestBGM( SoundDefine.BGMList.BGM_TITLE_CM025 ) ;
   }

   public void updateVersionText
   (
   )
   {
      string pathName = "/Title/Canvas/TitleStart/UI/Version";
      // Absolute scene path; does nothing if the label is absent.
      GameObject contitionObj = GameObject.Find( pathName );
      if( contitionObj == null ) return;
      Text titleText = contitionObj.GetComponent<Text>();
      titleText.text = Version;
   }

   public void SetActiveFromPath
   (
   string  path,
   bool    value
   )
   {
      // GameObject.Find returns only active objects, so this can hide an object but cannot show
      // one that is already inactive.
      GameObject obj = GameObject.Find( path );
      if ( obj == null ) return;
      obj.SetActive( value );
   }

   public void updateCharaSelect()
   {
      // With CharacterNum set to 2 in Awake, the arrows and page control are shown. Any open
      // detail panel is closed as well.
      bool value = ( CharacterNum > 0 ) ;
      string pathR = "/Title/Canvas/CharaSelect/UI/ButtonR";
      string pathL = "/Title/Canvas/CharaSelect/UI/ButtonL";
      string pathPageControl = "/Title/Canvas/CharaSelect/PageControl";
      SetActiveFromPath( pathR, value ) ;
      SetActiveFromPath( pathL, value ) ;
      SetActiveFromPath( pathPageControl, value ) ;
      closeCharacterDetail() ;
   }

   public void PushTitleTop
   ()
   {
      // フェード中なら無視する。
      if ( _fadeAnimator.IsName( "FadeDefault" ) == false ) 
         return;

      Animator anim = this.GetDeepChildComponent<Animator>("Fade");
      anim.Play("FadeTitle2Charasel");
      anim = this.GetDeepChildComponent<Animator>("TitleStart");
      anim.Play("TitleStartOut");
      _headerText.text = localization.GetInstance().getKey("ctc_cs_TitleSystem_header") ;
      updateCharaSelect();
      SoundMan.RequestSE( SoundDefine.SEList.UI_OK ) ;
   }

   static Animator getCharaSelAnim
      (
      )
   {
      // Requires /Title/Canvas/CharaSelect to exist when called from Awake.
      GameObject obj = GameObject.Find( "/Title/Canvas/CharaSelect" ) ;
      return obj.GetComponent<Animator>() ;
   }

   void CreateNewGameDialog
   (
   )
   {
      DialogSystem.ButtonEvents buttonsContinue = new DialogSystem.ButtonEvents();
      // The first button starts a new game and the second does nothing.
      buttonsContinue.button0event = () =>
      {
         StartNewGame();
      };
      buttonsContinue.button1event = () =>
      {
      };
      DialogSystem.Ins.CreateDialog( "dia_1000", buttonsContinue );
   }

   void CreateInfoAoiDialog
   (
   )
   {
      DialogSystem.Ins.CreateDialog( "dia_1002" );
   }

   void SwitchChara
   (
   UIDef.Chara character
   )
   {
      Save.SystemData saveSys = SaveDataManager.I.GetSaveData<Save.SystemData>();
      // Saves only when the stored number differs, so repeated calls with the same character do
      // not write again. MainSystem and the save are updated together.
      if ( saveSys == null ||
           saveSys.CharacterNoNow != ((int)character) ) {
         MainSystem.Ins.CharacterNoNow = ( int )character ;
         saveSys.CharacterNoNow = (int)character;
         SaveDataManager.I.SetSaveData( saveSys );
         SaveDataManager.I.Save<Save.SystemData>( string.Empty ) ;
      }
   }

   void LoadCharaNo() {
      Save.SystemData saveSys = SaveDataManager.I.GetSaveData<Save.SystemData>() ;
      // The saved number is cast straight to the enum and used to position the scroll.
      MainSystem.Ins.CharacterNoNow = saveSys.CharacterNoNow ;
      SelectedCharacter = (UIDef.Chara)MainSystem.Ins.CharacterNoNow;
      _Scroll.SetChara( SelectedCharacter ) ;
   }

   private void SetTitleCornerButton( bool flag )
   {
      // Exactly one button owns the back key. With flag true it is the select screen's button;
      // otherwise it is the back button of the selected character's detail panel.
      _titleBtn.SetUseAndroidBackButton( flag ) ;
      if( SelectedCharacter == UIDef.Chara.Aoi ) {
         _aoiBtn.SetUseAndroidBackButton( !flag ) ;
      } else {
         _harutoBtn.SetUseAndroidBackButton( !flag ) ;
      }
   }

   // タイトルトップに戻る。
   void BackTitleTop
   (
   )
   {
      // フェード処理中は無効
      if (_fadeAnimator.IsName("FadeDefault") == false ) 
         return;

      // Back handling is turned off before the fade back to the title, so repeated presses are not
      // handled twice.
      _titleBtn.SetUseAndroidBackButton( false ) ;
      _fadeAnimator.Play("FadeCharasel2Title");

      SoundMan.RequestSE( SoundDefine.SEList.UI_MENUBEEP );
   }

   // Androidバックキー入力ハンドル
   private void CheckBackTopAndroid()
   {
      // Only on the title top's in and default states: Escape quits the application when no dialog
      // is active.
      if( _titleStartAnim.IsName( "TitleStartIn" ) == false &&
          _titleStartAnim.IsName( "TitleStartDefault" ) == false ) return ;
      
      DialogController diagController = DialogSystem.Ins.GetLatestDialogController() as DialogController ;
      if( diagController == null || diagController.isActive == false ) {
         if ( Input.GetKeyDown ( KeyCode.Escape ) ) {
            Application.Quit();
         }
      }
   }

   IEnumerator LoadData()
   {
      // Runs three loaders one after another, each worth a third of the rate. For example, UINpc
      // at 0.5 gives 0.33 + 0.165 = 0.495. Each "yield return 0" waits one frame.
      AB.AssetMediator.ResetResourceList() ;
      _IsEndLoad = false ;
      _LoadRate = 0.0F ;
      ResourceManager.StartLoad() ;
      while( ResourceManager.IsEndLoad == false ) {
         _LoadRate = 0.33F * ResourceManager.LoadRate ;
         yield return 0 ;
      }
      UINpcResourceManager.StartLoad() ;
      while( UINpcResourceManager.IsEndLoad == false ) {
         _LoadRate = 0.33F + 0.33F * UINpcResourceManager.LoadRate ;
         yield return 0 ;
      }
      AnimationLoader.StartLoad() ;
      while( AnimationLoader.IsEndLoad == false ) {
         _LoadRate = 0.66F + 0.33F * AnimationLoader.LoadRate ;
         yield return 0 ;
      }

      // Forced to 1 because the three thirds only add up to 0.99.
      _LoadRate = 1.0F ;
      _IsEndLoad = true ;
   }

   /// <summary>
   /// Pairs a UI button with the Android back key. Both paths run the same action, and both are
   /// gated by _isUseAndroidBackBtn.
   /// </summary>
   private class TitleButton
   {
      private Button _button ;
      private bool _isUseAndroidBackBtn ;
      private Action _tapAction ;

      public TitleButton()
      {}

      public void Init( GameObject obj, string path )
      {
         _button = obj.GetDeepChildComponent<Button>( path ) ;
         _isUseAndroidBackBtn = false ;
      }

      public void AddTapAction( Action action )
      {
         // Only the latest action is kept, but every call adds one more listener that invokes it.
         _tapAction = action ;
         _button.onClick.AddListener( () => {
            if( _isUseAndroidBackBtn == false ) return ;
            _tapAction() ;
         } ) ;
      }

      public void CheckAndroidBackButton()
      {
         // The key is ignored during a scene change, during a fade, or while a dialog is active.
         if( _isUseAndroidBackBtn == false ) return ;
         if( SceneMan.Ins.IsSceneChange == true ) return ;
         if( FadeManager.Ins.IsFadeActive == true ) return ;

         var diagController = DialogSystem.Ins.GetLatestDialogController() as DialogController ;
         if( diagController != null && diagController.isActive == true ) return ;
         if( Input.GetKeyDown ( KeyCode.Escape ) ) {
            _tapAction() ;
         }
      }

      public void SetUseAndroidBackButton( bool value )
      {
         _isUseAndroidBackBtn = value ;
      }
   }

   private enum Transition
   {
      /// <summary>
      /// NAN means no transition is pending; UpdateResourceLoad logs an error if it finds this
      /// state.
      /// </summary>
      NAN= -1,
      NewGame,
      Continue,
      EpisodeLoad,
   }
}
