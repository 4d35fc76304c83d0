/*
 * Runs every screen change as a state machine driven by a coroutine, one state step per frame:
 * fade out, unload the old scene and its controllers, prepare save data, load resources, load the
 * next scene, then fade in. Progress moves through fixed bands on the loading screen: 0–0.2
 * unload, 0.2–0.4 data, 0.4–0.6 resources and 0.6–1.0 scene. Scene controllers register here as
 * their scenes come up. The controller whose scene matches the requested target becomes current.
 * Starting a new game or continuing first prepares save data. It then calls Change again, which
 * re-enters the running machine at DataLoad.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// シーンマネージャー
/// </summary>
public class SceneMan : Singleton<SceneMan>
{
    /// <summary>
    /// シーン
    /// </summary>
    public enum Scene
    {
        /// <summary>
        /// Marks "no pending target" for _nextScene and "no scene yet" for _CurrentScene, which is
        /// the case at boot.
        /// </summary>
        _InVaild = 0,

        Logo,           // ロゴ
        Title,          // タイトル
        Licence,        // ライセンス
        Adventure,      // アドベンチャー
        MainMenu,       // メニュー
        Monitoring,     // 監視
        Visitation,     // 訪問操作
        Dream,          // 夢
    };

    /// <summary>
    /// 状態
    /// </summary>
    enum State
    {
        None,
        FadeOut,
        SceneUnload,    //  シーンアンロード
        DataLoad,       //  データロード
        ResourceLoad,   //  リソースロード
        SceneLoad,      //  シーンロード
        FadeIn,

        /// <summary>
        /// These four values are never given callbacks in Awake; the first-boot animation runs
        /// inside the ordinary states instead.
        /// </summary>
        SabotFadeOut,       // SABOT起動アニメーション処理
        SabotSceneUnload,   // SABOT起動アニメーション処理
        SabotSceneLoad,     // SABOT起動アニメーション処理
        SabotFadeIn,        // SABOT起動アニメーション処理
    };

    StateMachine<State> _stateMachine = new StateMachine<State>();

    /// <summary>
    /// Counts up in Update while IsSceneChange is true, and is logged when FadeIn ends.
    /// </summary>
    float _LoadingTime;

    [SerializeField]
    [Header("シーン遷移時のフェード時間")]
    private float FadeTime = 0.5f;

    [SerializeField]
    [Header("ロード画面制御スクリプト")]
    Loading _LoadingController;

    [Header("SABOT_OS初回起動ロード画面")]
    [SerializeField]
    Animator _animator;

    /// <summary>
    /// Checked and destroyed at the start of FadeIn after an ending.
    /// </summary>
    GameObject EDWhitePanel;

    List<SceneController> _SceneCtrlList = new List<SceneController>();

    SceneController _CurrentCtrl = null;

    Scene _CurrentScene;

    /// <summary>
    /// Build index of the model scene that LoadModelScene loads.
    /// </summary>
    int _loadModelScene = -1;   // ロード中に読むモデルのシーン番号
    /// <summary>
    /// Progress of the model scene load, from 0 to 1, used only in the MainMenu progress formula.
    /// </summary>
    float _loadModelProgress;
    /// <summary>
    /// Set when the model scene has reached 0.9. When the target is MainMenu, SceneLoad waits for
    /// this flag.
    /// </summary>
    bool _isEndLoad;
    /// <summary>
    /// Target of the running transition. AddCtrl resets it to _InVaild once that scene's controller
    /// registers.
    /// </summary>
    Scene _nextScene;
    AsyncOperation _operation;

    /// <summary>
    /// True for Monitoring transitions, which only swap active controllers because MainMenu and
    /// Monitoring share build index 3.
    /// </summary>
    bool _isNotFade;
    /// <summary>
    /// True when leaving Adventure or Visitation: FadeOut starts no black-out and waits only for
    /// any running fade to finish.
    /// </summary>
    bool _isNotFadeOut;
    /// <summary>
    /// True when entering Adventure or Visitation: SceneLoad skips FadeIn and goes straight to
    /// None.
    /// </summary>
    bool _isNotFadeIn;

    /// <summary>
    /// SABOT_OS初回起動中
    /// </summary>
    bool _isFirstSabot;

    /// <summary>
    /// Set by SetEndingAfter. It hides the loading screen and switches fade-in to white. It is
    /// cleared when FadeIn ends.
    /// </summary>
    bool _isEndingAfter;

    /// <summary>
    /// NONE for a plain screen change; otherwise NEW_GAME or a continue, which makes DataLoad
    /// prepare save data.
    /// </summary>
    SysDef.InGameStartState _InGameStartState;

    /// <summary>
    /// Written by the LoadData coroutine and polled by the ResourceLoad update.
    /// </summary>
    bool _IsResourceLoadEnd = false;
    float _ResourceLoadRate = 0;

    /// <summary>
    /// シーン遷移中チェック
    /// </summary>
    public bool IsSceneChange
    {
        get;
        private set;
    }

    /// <summary>
    /// 現在のシーン
    /// </summary>
    public Scene CurrentScene
    {
        get { return _CurrentScene; }
    }

    /// <summary>
    /// シーン遷移
    /// </summary>
    public static void Change(Scene scene, bool isFirstSabot = false, SysDef.InGameStartState inGameStartState = SysDef.InGameStartState.NONE)
    {
        // Static entry point; everything else in a transition runs on the single SceneMan
        // instance.
        Singleton<SceneMan>.Ins.StartChange(scene, isFirstSabot, inGameStartState);
    }

    /// <summary>
    /// シーンコントローラーを登録
    /// </summary>
    public static void AddController(SceneController ctrl)
    {
        // Controllers may register before or after SceneMan exists; without an instance the call
        // does nothing.
        if (Singleton<SceneMan>.Ins == null)
        {
            return;
        }
        Singleton<SceneMan>.Ins.AddCtrl(ctrl);
    }

    /// <summary>
    /// シーンコントローラーを登録解除
    /// </summary>
    public static void RemController(SceneController con)
    {
        if (con == null)
        {
            return;
        }
        if (Singleton<SceneMan>.Ins == null)
        {
            return;
        }
        if (Singleton<SceneMan>.Ins._SceneCtrlList == null)
        {
            return;
        }
        if (!Singleton<SceneMan>.Ins._SceneCtrlList.Contains(con))
        {
            return;
        }
        Singleton<SceneMan>.Ins._SceneCtrlList.Remove(con);
    }

    /// <summary>
    /// エンディング後の遷移に設定
    /// </summary>
    public static void SetEndingAfter()
    {
        if (Singleton<SceneMan>.Ins == null)
        {
            return;
        }
        // Read in SceneUnload and FadeIn for the next transition, then reset when that FadeIn
        // ends.
        Singleton<SceneMan>.Ins._isEndingAfter = true;
    }

    void Awake()
    {
        // このスクリプトのインスタンスが他のも残っていたら削除
        CheckInstance();

        // 破棄しない
        DontDestroyOnLoad(gameObject);

        // Callbacks for all seven used states must be registered before the first SetState.
        _stateMachine.SetStateMachineName(this);

        SetupStateNone();
        SetupStateFadeOut();
        SetupStateSceneUnload();
        SetupStateDataLoad();
        SetupStateResourceLoad();
        SetupStateSceneLoad();
        SetupStateFadeIn();

        // Entering None also clears IsSceneChange.
        _stateMachine.SetState(State.None);
    }

    // Use this for initialization
    void Start()
    {
        // Collects controllers of scenes that were already loaded before this object started.
        CheckControllers();

        // These lookups overwrite any references assigned in the inspector.
        _animator = this.GetDeepChildComponent<Animator>("CommonCanvas/SABOTStartUp");
        _LoadingController = this.GetDeepChildComponent<Loading>("CommonCanvas/Loading");
        // The first-boot animation stays hidden until a transition with isFirstSabot shows it.
        _animator.Stop();
        _animator.gameObject.SetActive(false);
    }


    // Update is called once per frame
    void Update()
    {
        if (IsSceneChange)
        {
            _LoadingTime += Time.deltaTime;
        }
    }

    /// <summary>
    /// 時間帯が変わった際に通知を受け取る
    /// </summary>
    /// <param name="zone"></param>
    public void TimeChange(MainSystem.TimeZone zone)
    {
        foreach (var scene in _SceneCtrlList)
        {
            // Each registered controller receives the new time zone, in list order.
            scene.TimeChange(zone);
        }
    }

    /// <summary>
    /// 各シーンのインスタンスを検索
    /// </summary>
    void CheckControllers()
    {
        _SceneCtrlList.Clear();

        // 各クラスのインスタンスを検索
        SceneController[] ctrls = FindObjectsOfType<SceneController>();
        foreach (var con in ctrls)
        {
            // FindObjectsOfType returns each object once; the check keeps the list free of
            // duplicates all the same.
            if (_SceneCtrlList.Contains(con))
            {
                continue;
            }
            _SceneCtrlList.Add(con);
        }
    }

    /// <summary>
    /// シーン遷移処理を開始
    /// </summary>
    /// <param name="scene"></param>
    void StartChange(Scene scene, bool isFirstSabot, SysDef.InGameStartState inGameStartState)
    {
        // シーンによってフレームレートを変化
        if (scene == Scene.Dream)
        {
            Application.targetFrameRate = 60;
        }
        else if (scene == Scene.Visitation)
        {
            Application.targetFrameRate = 60;
        }
        else if (scene == Scene.Monitoring)
        {
            Application.targetFrameRate = 60;
        }
        else
        {
            Application.targetFrameRate = 30;
        }

        // シナリオ割り込み
        if (
                scene == Scene.MainMenu
            &&  _CurrentScene != Scene.Monitoring
            &&  (!isFirstSabot)
            &&  inGameStartState == SysDef.InGameStartState.NONE
        )
        {
            bool isScenario = false;

            // A scenario waiting to run cancels the change outright, even during a tutorial.
            if (Singleton<ScenarioMan>.Ins.CheckNextScenarioInWaitMode())
            {
                return;
            }

            if (!TutorialController.isActive)
            {
            if (Singleton<ScenarioMan>.Ins.CheckCommandProc())
            {
                Debug.Log("シナリオコマンド発生");
                isScenario = true;
            }
            else if (!Singleton<VisitTableMan>.Ins.IsNowRequestVisit() && Singleton<ScenarioMan>.Ins.CheckReserveAutoEvent())
            {
                Debug.Log("シナリオ自動イベント発生");
                    isScenario = true;
            }
            }

            if (isScenario == true)
            {
                return;
            }
        }

        _nextScene = scene;

        // Example: Monitoring to MainMenu sets _isNotFade, because both share build index 3.
        // MainMenu to Adventure sets only _isNotFadeIn.
        _isNotFade
            = _nextScene == Scene.Monitoring
            || (_CurrentScene == Scene.Monitoring && _nextScene == Scene.MainMenu);

        _isNotFadeOut
            = _CurrentScene == Scene.Adventure
           || _CurrentScene == Scene.Visitation;

        _isNotFadeIn
            = _nextScene == Scene.Adventure
            || _nextScene == Scene.Visitation;


        _isFirstSabot = isFirstSabot;
        _InGameStartState = inGameStartState;

        // IsTitleLoad is true between DataLoad start and SceneLoad start. A Change made then, such
        // as from SceneChangeFromNewGame, redirects the machine that is already running. Starting
        // a second coroutine would make two loops drive it.
        if (UIMan.IsTitleLoad)
        {
            _stateMachine.SetState(State.DataLoad);
        }
        else
        {
            StartCoroutine(SceneChange());
        }
    }


    /// <summary>
    /// レベル取得
    /// </summary>
    /// <param name="scene"></param>
    /// <returns></returns>
    int GetSceneLevel(Scene scene)
    {
        // Returns the Unity build index of each scene. The -1 returned for _InVaild and Licence
        // reaches UnloadScene and LoadSceneAsync unchanged.
        switch (scene)
        {
            //ビルドの設定で、順番を入れ替えているなら以下を入れ替える
            case Scene._InVaild: return -1;
            case Scene.Logo: return 1;
            case Scene.Title: return 2;
            case Scene.Licence: return -1;
            case Scene.Adventure: return 4;
            // MainMenu and Monitoring live in the same build scene.
            case Scene.MainMenu: return 3;
            case Scene.Monitoring: return 3;
            case Scene.Visitation: return 5;
            case Scene.Dream: return 6;
            default: return -1;
        }

    }

    /// <summary>
    /// シーンマネージャーに自シーンのコントローラーを登録
    /// </summary>
    /// <param name="ctrl"></param>
    void AddCtrl(SceneController ctrl)
    {
        // A controller registering twice is ignored, so the current scene cannot be switched again
        // by a repeat call.
        if (_SceneCtrlList.Contains(ctrl))
        {
            return;
        }

        _SceneCtrlList.Add(ctrl);

        // A newly loaded target scene takes over as current and is activated. This is how
        // _CurrentScene follows a finished load.
        if (_nextScene != Scene._InVaild
            && ctrl.Scene == Singleton<SceneMan>.Ins._nextScene)
        {
            _CurrentCtrl = ctrl;
            _CurrentScene = ctrl.Scene;
            _CurrentCtrl.SceneActive(true);
            _nextScene = Scene._InVaild;
        }
        else if (_CurrentCtrl == null && ctrl.Scene != Scene.Monitoring)
        {
            _CurrentCtrl = ctrl;
            _CurrentScene = ctrl.Scene;
            _CurrentCtrl.SceneActive(true);
            _nextScene = Scene._InVaild;
        }
    }

    /// <summary>
    /// シーン変更処理
    /// </summary>
    /// <returns></returns>
    IEnumerator SceneChange()
    {
        // The yield gives the FadeOut start callback one frame before the first update.
        _stateMachine.SetState(State.FadeOut);
        yield return null;

        // One state update per frame until some state sets None; that ends the transition.
        while (_stateMachine.CurrentState != State.None)
        {
            _stateMachine.UpdateState();
            yield return null;
        }
    }

    void SetupStateNone()
    {
        // Entering None ends the transition as seen from outside through IsSceneChange.
        System.Action StartFunc = () =>
        {
            IsSceneChange = false;
        };
        System.Action UpdateFunc = () =>
        {
        };
        System.Action EndFunc = () =>
        {
        };

        _stateMachine.Add(State.None, StartFunc, UpdateFunc, EndFunc);
    }

    void SetupStateFadeOut()
    {
        System.Action StartFunc = () =>
        {
            // On first boot the start-up animation replaces the black fade.
            if (_isFirstSabot)
            {
                _animator.gameObject.SetActive(true);
                _animator.Play("SABOTStartUp00");

                _LoadingTime = 0f;
                IsSceneChange = true;

                Debug.Log("SABOT_OS初回起動時の特殊処理 フェードアウト");

            }
            else if (_isNotFade)
            {
                // A Monitoring swap activates one controller and deactivates the other. It then
                // ends at once without unloading or loading.
                if (_nextScene == Scene.MainMenu)
                {
                    // Find returns null if the controller is absent, so this expects both MainMenu
                    // and Monitoring controllers to be registered.
                    _SceneCtrlList.Find((e) => e.Scene == Scene.MainMenu).SceneActive(true);
                    _SceneCtrlList.Find((e) => e.Scene == Scene.Monitoring).SceneActive(false);
                }
                else
                {
                    _SceneCtrlList.Find((e) => e.Scene == Scene.MainMenu).SceneActive(false);
                    _SceneCtrlList.Find((e) => e.Scene == Scene.Monitoring).SceneActive(true);
                }
                // Entering None here means SceneChange stops after this frame.
                _CurrentScene = _nextScene;
                _stateMachine.SetState(State.None);
            }
            else
            {
                _LoadingTime = 0f;

                Debug.Log("Currentname " + _CurrentScene.ToString() + " / name " + _nextScene.ToString());
                IsSceneChange = true;

                if (!_isNotFadeOut)
                {
                    Debug.Log("シーン遷移処理 フェードアウト");
                    // With no current scene, as on the first transition, the screen blacks out
                    // instantly with time 0.
                    if (_CurrentScene == Scene._InVaild)
                    {
                        FadeManager.setBlackOut(0);
                    }
                    else
                    {
                        FadeManager.setBlackOut(FadeTime);
                    }
                }
            }
        };

        System.Action UpdateFunc = () =>
        {
            if (_isFirstSabot)
            {
                // Waits for the first animation clip to finish instead of a fade.
                if (_animator.IsEndAnimation("SABOTStartUp00"))
                {
                    _stateMachine.SetState(State.SceneUnload);
                }
            }
            else if (!FadeManager.IsFade)
            {
                _stateMachine.SetState(State.SceneUnload);
            }

        };

        System.Action EndFunc = () =>
        {
            Debug.Log("シーン遷移処理 フェードアウト完了");
        };

        _stateMachine.Add(State.FadeOut, StartFunc, UpdateFunc, EndFunc);
    }

    void SetupStateSceneUnload()
    {
        System.Action StartFunc = () =>
        {
            // The first-boot path plays sound 219 and the next clip and leaves the loading screen
            // off. The progress writes below still run.
            if (_isFirstSabot)
            {
                SoundMan.RequestSE(219);
                _animator.Play("SABOTStartUp01");
            }
            else
            {
                _LoadingController.isActive = true;
                _LoadingController.progress = 0f;

                // After an ending the loading screen is shown and then hidden within the same
                // callback, so it never appears.
                if (_isEndingAfter)
                {
                    _LoadingController.isActive = false;
                }
            }
        };

        System.Action UpdateFunc = () =>
        {
            _LoadingController.progress = 0.1f;

            // Every controller, including the current one, is popped and told to delete itself.
            // The list is empty afterwards and is refilled by AddCtrl as new scenes register.
            while (!_SceneCtrlList.isEmpty())
            {
                var ctrl = _SceneCtrlList.pop_front();

                ctrl.SceneDelete();
            }

            // The current scene is unloaded by its build index. Unused assets are released and a
            // garbage collection runs, all in this one frame.
            SceneManager.UnloadScene(GetSceneLevel(_CurrentScene));
            Resources.UnloadUnusedAssets();
            System.GC.Collect();

            _LoadingController.progress = 0.2f;
            _stateMachine.SetState(State.DataLoad);

        };

        System.Action EndFunc = () =>
        {
        };

        _stateMachine.Add(State.SceneUnload, StartFunc, UpdateFunc, EndFunc);
    }

    void SetupStateDataLoad()
    {
        System.Action StartFunc = () =>
        {
            // Set for the whole loading phase so that a Change made from within the load joins
            // this transition.
            UIMan.IsTitleLoad = true;
            // Only a new game or a continue prepares data; a plain change goes straight to
            // ResourceLoad.
            if (_InGameStartState != SysDef.InGameStartState.NONE)
            {
                // データロード
                if (_InGameStartState == SysDef.InGameStartState.NEW_GAME)
                {
                    // 新規データ作成
                    SaveDataManager.RefleshAllSaveData(false, true);
                }
                else
                {
                    // SaveDataのみ初期化
                    SaveDataManager.I.FinishInit();
                }

                Singleton<InGameInitializer>.Ins.Initialize();
            }
            // コンティニューでない
            else
            {
                _stateMachine.SetState(State.ResourceLoad);
            }
        };
        System.Action UpdateFunc = () =>
        {

            // 現在のロード率を割合に応じて計算
            int rateCount = 1;
            float rate = Singleton<InGameInitializer>.Ins.Rate;
            if (_InGameStartState == SysDef.InGameStartState.NEW_GAME)
            {
                rate += Singleton<SaveDataManager>.Ins.InitRate;
                rateCount++;
            }
            rate /= rateCount;
            float norm = 0.2f + 0.2f * rate;
            _LoadingController.progress = norm;

            // Leaves only when the averaged rate reaches 1, so both parts must be done for a new
            // game.
            if (rate >= 1f)
            {
                _stateMachine.SetState(State.ResourceLoad);
            }
        };
        System.Action EndFunc = () =>
        {
        };

        _stateMachine.Add(State.DataLoad, StartFunc, UpdateFunc, EndFunc);
    }

    void SetupStateResourceLoad()
    {
        State state = State.ResourceLoad;
        System.Action StartFunc = () =>
        {
            _IsResourceLoadEnd = false;
            StartCoroutine(LoadData());
        };
        System.Action UpdateFunc = () =>
        {
            // Maps the 0–1 resource rate onto 0.4–0.6. Example: rate 0.375 shows 0.475.
            _LoadingController.progress = 0.4f + _ResourceLoadRate * 0.2f;

            if (_IsResourceLoadEnd)
            {
                // コンティニューでない
                if (_InGameStartState == SysDef.InGameStartState.NONE)
                {
                    _stateMachine.SetState(State.SceneLoad);
                }
                else
                {
                    // 新規ゲーム
                    if (_InGameStartState == SysDef.InGameStartState.NEW_GAME)
                    {
                        // 新規で始まる
                        SceneChangeFromNewGame();
                    }
                    else
                    {
                        // 続きから始める
                        SceneChangeFromContinue();
                    }
                }
            }
        };
        System.Action EndFunc = () =>
        {
        };

        _stateMachine.Add(state, StartFunc, UpdateFunc, EndFunc);
    }

    /// <summary>
    /// 新規データからシーン遷移する
    /// </summary>
    void SceneChangeFromNewGame()
    {
        // シナリオ割り込み
        if (!Singleton<ScenarioMan>.Ins.CheckCommandProc())
        {
            SceneMan.Change(SceneMan.Scene.MainMenu, false, SysDef.InGameStartState.NONE);
        }
    }

    /// <summary>
    /// セーブデータからシーン遷移する
    /// </summary>
    void SceneChangeFromContinue()
    {
        Debug.Log(StringExtensions.Orange("[SceneMan]")+ "[SceneChangeFromContinue][Start]");
        var tututorialData = SaveDataManager.I.GetSaveData<Save.Tutorial>();
        Debug.Log(StringExtensions.Orange("[SceneMan]") + "[SceneChangeFromContinue][0]");
        // A save that has finished the tutorial marks it finished before the scenario resumes.
        if (tututorialData.IsTutorialEnd)
        {
            Singleton<TutorialMan>.Ins.FinishedTutorial();
        }
        Debug.Log(StringExtensions.Orange("[SceneMan]") + "[SceneChangeFromContinue][1]");
        // The scenario that was in progress when the game was saved is resumed before choosing the
        // next screen.
        string scenarioId = Singleton<ScenarioMan>.Ins.InProgressID;
        Debug.Log(StringExtensions.Orange("[SceneMan]") + "[SceneChangeFromContinue][2]");
        Singleton<ScenarioMan>.Ins.ProgressScenario(scenarioId);
        Debug.Log(StringExtensions.Orange("[SceneMan]") + "[SceneChangeFromContinue][3]");

        // A reserved trailer sends the game to Visitation instead of MainMenu.
        if (!Singleton<ScenarioMan>.Ins.IsReserveTrailer)
        {
            SceneMan.Change(SceneMan.Scene.MainMenu, false, SysDef.InGameStartState.NONE);
        }
        else
        {
            SceneMan.Change(SceneMan.Scene.Visitation, false, SysDef.InGameStartState.NONE);
        }
    }

    /// <summary>
    /// データのロードを行う
    /// </summary>
    IEnumerator LoadData()
    {
        // After an episode download the asset list is reset before loading.
        if (UIMan.IsEndDownloadEpisode)
        {
            AB.AssetMediator.ResetResourceList();
            UIMan.IsEndDownloadEpisode = false;
        }

        _IsResourceLoadEnd = false;
        _ResourceLoadRate = 0;
        // 必須リソース
        // UI画像など
        if (!ResourceManager.IsEndLoad)
        {
            ResourceManager.StartLoad();
            while (!ResourceManager.IsEndLoad)
            {
                _ResourceLoadRate = ResourceManager.LoadRate * 0.25f;
                yield return 0;
            }
        }

        // Character, NPC and animation data are loaded only once a scene has been current. The
        // first transition from boot loads only the common resources.
        if (_CurrentScene != Scene._InVaild)
        {
            // キャラリソース
            if (!CharaResourceManager.IsEndLoad)
            {
                CharaResourceManager.StartLoad(MainSystem.CurrentChara);
                while (!CharaResourceManager.IsEndLoad)
                {
                    _ResourceLoadRate = 0.25f + CharaResourceManager.ProgressRate * 0.25f;
                    yield return 0;
                }
            }

            // UIキャラリソース
            if (!UINpcResourceManager.IsEndLoad)
            {
                UINpcResourceManager.StartLoad();
                while (!UINpcResourceManager.IsEndLoad)
                {
                    _ResourceLoadRate = 0.5f + UINpcResourceManager.LoadRate * 0.25f;
                    yield return 0;
                }
            }

            // キャラモーション
            if (!AnimationLoader.IsEndLoad)
            {
                AnimationLoader.StartLoad();
                while (!AnimationLoader.IsEndLoad)
                {
                    _ResourceLoadRate = 0.75f + AnimationLoader.LoadRate * 0.25f;
                    yield return 0;
                }
            }
        }
        // Set even when every loader was skipped, so ResourceLoad moves on in the next update.
        _ResourceLoadRate = 1f;

        _IsResourceLoadEnd = true;
    }

    /// <summary>
    /// アニメーションをロードする対象のシーンか
    /// </summary>
    bool IsAnimationLoadScene
    {
        get
        {
            if (_isFirstSabot)
            {
                return false;
            }
            if (_nextScene == Scene.Dream)
            {
                return true;
            }
            if (_nextScene == Scene.Visitation)
            {
                return true;
            }
            if (_nextScene == Scene.MainMenu && _CurrentScene != Scene.Monitoring)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// The target scene is loaded with activation held back. AsyncOperation.progress then stops at
    /// 0.9 until allowSceneActivation becomes true in the end callback.
    /// </summary>
    void SetupStateSceneLoad()
    {
        System.Action StartFunc = () =>
        {
            UIMan.IsTitleLoad = false;

            // メインメニューに遷移する場合のみモデルのロードを開始する
            if (_nextScene == Scene.MainMenu && _CurrentScene != Scene.Monitoring)
            {
                StartLoadModel(7);
            }

            int level = GetSceneLevel(_nextScene);

            // A -1 level is only logged; the load below still starts with it.
            if (level == -1)
            {
                Debug.LogError("シーン遷移に失敗しました。" + _nextScene);
                IsSceneChange = false;
            }

            _LoadingController.progress = 0.6f;

            Debug.Log("SceneCreate : " + _nextScene + " " + level);

            _operation = SceneManager.LoadSceneAsync(level);
            _operation.allowSceneActivation = false;
        };

        System.Action UpdateFunc = () =>
        {
            // On first boot the scene must be ready and the second clip must be finished before
            // fade-in.
            if (_isFirstSabot)
            {
                if (_animator.IsEndAnimation("SABOTStartUp01") && _operation.progress >= 0.9f)
                {
                    _stateMachine.SetState(State.FadeIn);
                }
            }
            else
            {
                Debug.Log(" _LoadingScript.progress " + _LoadingController.progress);
                if (_nextScene == Scene.MainMenu && !_isFirstSabot)
                {
                    // Scene and model load each add up to 0.15. Example: op 0.9 with the model
                    // done gives 0.6 + 0.135 + 0.15 = 0.885.
                    _LoadingController.progress = 0.6f + 0.15f * _operation.progress + 0.15f * _loadModelProgress;
                    if (_operation.progress >= 0.9f && _isEndLoad == true)
                    {
                        State state = _isNotFadeIn ? State.None : State.FadeIn;
                        _stateMachine.SetState(state);
                    }
                }
                else
                {
                    // Example: op progress 0.9 shows 0.6 + 0.27 = 0.87 just before leaving.
                    _LoadingController.progress = 0.6f + 0.3f * _operation.progress;
                    if (_operation.progress >= 0.9f)
                    {
                        State state = _isNotFadeIn ? State.None : State.FadeIn;
                        _stateMachine.SetState(state);
                    }
                }
            }
        };

        System.Action EndFunc = () =>
        {
            // Letting the scene activate here means its controller registers through AddCtrl after
            // the loading screen is hidden.
            Debug.Log(" _LoadingScript.progress : End");
            _operation.allowSceneActivation = true;
            _LoadingController.progress = 0.9f;
            _LoadingController.progress = 1f;
            _LoadingController.isActive = false;

        };

        _stateMachine.Add(State.SceneLoad, StartFunc, UpdateFunc, EndFunc);
    }

    void SetupStateFadeIn()
    {
        System.Action StartFunc = () =>
        {
            // First boot plays the last clip with sound 220. After an ending the fade is white;
            // otherwise it is black.
            if (_isFirstSabot)
            {
                SoundMan.RequestSE(220);
                _animator.Play("SABOTStartUp02");
                Debug.Log("SABOT_OS初回起動時の特殊処理 フェードイン");
            }
            else if (_isEndingAfter)
            {
                if (EDWhitePanel != null)
                {
                    Destroy(EDWhitePanel);
                }

                Debug.Log("ED時の白フタ処理 フェードイン");
                FadeManager.setWhiteIn(FadeTime);
            }
            else
            {
                Debug.Log("シーン遷移処理 フェードイン");
                FadeManager.setBlackIn(FadeTime);
            }
        };

        System.Action UpdateFunc = () =>
        {
            if (_isFirstSabot)
            {
                // The animator is hidden again only after the last clip has finished. It stays
                // hidden until the next first-boot transition.
                if (_animator.IsEndAnimation("SABOTStartUp02"))
                {
                    _animator.Stop();
                    _animator.gameObject.SetActive(false);

                    _stateMachine.SetState(State.None);
                }
            }
            else
            {
                if (!FadeManager.IsFade)
                {
                    _stateMachine.SetState(State.None);
                }
            }
        };

        System.Action EndFunc = () =>
        {
            Debug.Log("所要ロード時間 : "+ _LoadingTime.ToString("0.000") + " sec");

            // The ending flag affects only one transition.
            if (_isEndingAfter)
            {
                _isEndingAfter = false;
            }
        };

        _stateMachine.Add(State.FadeIn, StartFunc, UpdateFunc, EndFunc);
    }


    /// <summary>
    /// モデルのロード処理を開始する
    /// </summary>
    /// <param name="loadScene"></param>
    void StartLoadModel(int loadScene)
    {
        _loadModelScene = loadScene + Singleton<MainSystem>.Ins.CharacterNoNow;
        StartCoroutine(LoadModelScene());
    }

    /// <summary>
    /// シーンのロード処理
    /// </summary>
    /// <returns></returns>
    IEnumerator LoadModelScene()
    {
        _isEndLoad = false;
        _loadModelProgress = 0f;

        AsyncOperation ope = SceneManager.LoadSceneAsync(_loadModelScene);
        ope.allowSceneActivation = false;
        // Activation is held until loading reaches 0.9, so progress can be reported meanwhile. It
        // is then allowed and the coroutine ends at once, without waiting for activation.
        while (ope.progress < 0.9f)
        {
            _loadModelProgress = ope.progress;
            yield return null;
        }

        ope.allowSceneActivation = true;
        _isEndLoad = true;
        _loadModelProgress = 1f;
    }
}
