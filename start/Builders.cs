// The host's part of the scenes and prefabs that are not written: for each build index of
// SceneDefine a builder makes the scene's root object(s) with the components the code implies, and
// the prefabs that the code loads by path and expects to carry the game's own components get
// theirs, with the Inspector references the code needs. Everything else grows on demand
// (placeholders).
using System.Reflection;
using Message;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace Start
{
    public static class Builders
    {
        /// <summary>The prefab that MainSystemCreater instantiates: the game-state managers.</summary>
        public const string MainSystemPrefab = "Prefabs/MainSystem";

        /// <summary>The title options' button panel for Android.</summary>
        public const string TitleOptionButtonsPrefab = "Prefabs/UI/Title/OptionButtons_Android";

        public static void Register()
        {
            RegisterScenes();
            RegisterPrefabs();
        }

        static void RegisterScenes()
        {
            Host.RegisterScene(SceneDefine.OBBLoad, "OBBLoad", () =>
            {
                Host.Placeholder("OBBLoad").AddComponent<OBBLoadSystem>();
            });

            Host.RegisterScene(SceneDefine.Logo, "Logo", () =>
            {
                var root = SceneRoot(SceneMan.Scene.Logo);
                root.AddComponent<LogoManager>();
                root.AddComponent<RestoreModule>();
            });

            Host.RegisterScene(SceneDefine.Title, "Title", () =>
            {
                var root = SceneRoot(SceneMan.Scene.Title);
                var canvas = Child(root, "Canvas");
                canvas.AddComponent<Canvas>();
                // The animators' default states, which their controllers would give.
                Child(canvas, "Fade").AddComponent<Animator>().Play("FadeDefault");
                Child(canvas, "TitleStart").AddComponent<Animator>().Play("TitleStartDefault");
                Child(canvas, "CharaSelect");
                var option = Child(canvas, "Option").AddComponent<UITitleOption>();
                SetField(option, "_ButtonsPrefabForAndroid", Resources.Load<GameObject>(TitleOptionButtonsPrefab));
                SetField(option, "_SettingPrefab", Resources.Load<GameObject>("Prefabs/UI/SettingsUI_Multi"));
                canvas.AddComponent<TitleSystem>();
            });

            Host.RegisterScene(SceneDefine.MainMenu, "MainMenu", () =>
            {
                var root = SceneRoot(SceneMan.Scene.MainMenu);
                root.AddComponent<CanvasScaler>();
                root.AddComponent<SABOT_OS>();
                Child(root, "MainMenuSystem").AddComponent<MainMenuSystem>();
                Child(root, "StillController").AddComponent<StillController>();

                var monitoring = SceneRoot(SceneMan.Scene.Monitoring);
                monitoring.AddComponent<MonitoringSystem>();
                monitoring.AddComponent<MonitoringExcelData>();
            });

            Host.RegisterScene(SceneDefine.Adventure, "Adventure", () =>
            {
                SceneRoot(SceneMan.Scene.Adventure);
            });

            Host.RegisterScene(SceneDefine.Visitation, "Visitation", () =>
            {
                var root = SceneRoot(SceneMan.Scene.Visitation);
                // A plain object: PauseManager pauses what is not marked NonPauseObject, and a
                // placeholder would grow that mark.
                Plain(root, "VisitController").AddComponent<VisitController>();
                var touch = Plain(root, "TouchUI");
                touch.AddComponent<RectTransform>();
                touch.AddComponent<Animator>();
                touch.AddComponent<TouchUI>();
                Plain(root, "LookTarget");
                Child(root, "PauseMenu").AddComponent<VisitationPauseControll>();
            });

            Host.RegisterScene(SceneDefine.Dream, "Dream", () =>
            {
                var root = SceneRoot(SceneMan.Scene.Dream);
                root.AddComponent<DreamMenuCtrl>();
                root.AddComponent<DreamGameCtrl>();
                root.AddComponent<DreamResultCtrl>();
                root.AddComponent<DreamTutorialCtrl>();
                root.AddComponent<DreamCtrl>();
            });

            Host.RegisterScene(SceneDefine.AdventureMenu, "AdventureMenu", () =>
            {
                Host.Placeholder("AdventureMenu").AddComponent<AdventureMenu>();
            });

            Host.RegisterScene(SceneDefine.NewVisitMenu, "NewVisitMenu", () =>
            {
                Host.Placeholder("NewVisitMenu").AddComponent<NewVisitMenu>();
            });

            Host.RegisterScene(SceneDefine.MonitoringTestMenu, "MonitoringTestMenu", () =>
            {
                Host.Placeholder("MonitorSceneSelecter").AddComponent<MonitorSceneSelecter>();
            });
        }

        static void RegisterPrefabs()
        {
            Host.RegisterPrefab("Prefabs/Common", root =>
            {
                root.tag = Tag.COMMON;
                root.AddComponent<SceneMan>();
                root.AddComponent<SingletonCreater>();
                SetField(root.AddComponent<MainSystemCreater>(), "_MainSystemObject", Resources.Load<GameObject>(MainSystemPrefab));
                root.AddComponent<PauseManager>();
                root.AddComponent<FadeManager>();
                root.AddComponent<ColorMan>();
                root.AddComponent<AudioClipPool>();
                var sound = root.AddComponent<SoundMan>();
                var mixer = new AudioMixer();
                SetField(sound, "mixer", mixer);
                SetField(sound, "amgBGM", mixer.FindMatchingGroups("BGM")[0]);
                SetField(sound, "amgSE", mixer.FindMatchingGroups("SE")[0]);
                SetField(sound, "amgVoice", mixer.FindMatchingGroups("Voice")[0]);
                root.AddComponent<VoiceSync>();
                root.AddComponent<ResourceManager>();
                root.AddComponent<UINpcResourceManager>();
                root.AddComponent<CharaResourceManager>();
                root.AddComponent<InputManager>();
                Child(root, "DepthClearCamera").AddComponent<Camera>();
                var canvas = Child(root, "CommonCanvas");
                canvas.AddComponent<UICommonCtrl>();
                // The loading screen waits hidden until a scene change shows it.
                Child(canvas, "Loading").AddComponent<Loading>();
                Child(canvas, "Loading").SetActive(false);
            });

            Host.RegisterPrefab(MainSystemPrefab, root =>
            {
                // The game-state managers, made afresh each time the title (re)creates them;
                // initialized in this order once save data is ready (InGameInitializer).
                root.AddComponent<PlayerMan>();
                root.AddComponent<TextReplace>();
                root.AddComponent<ScenarioMan>();
                root.AddComponent<AdventureMan>();
                root.AddComponent<VisitTableMan>();
                root.AddComponent<GalleryVisitMan>();
                root.AddComponent<TutorialMan>();
                root.AddComponent<TutorialController>();
                root.AddComponent<TopicMan>();
                root.AddComponent<TopicTextMan>();
                root.AddComponent<TopicLogMan>();
                root.AddComponent<MessageTimer>();
                root.AddComponent<ItemMan>();
                root.AddComponent<StillMan>();
                root.AddComponent<TelephoneTableMan>();
                root.AddComponent<TelephoneEventMan>();
                root.AddComponent<TitleCharaInfoMan>();
                root.AddComponent<DreamMan>();
                root.AddComponent<MonitorQuestMan>();
                root.AddComponent<MonitoringGiftList>();
                root.AddComponent<MonitorPresentMan>();
                root.AddComponent<VisitMan>();
            });

            Host.RegisterPrefab("Prefabs/UI/Common/Dialog", root =>
            {
                root.AddComponent<Canvas>();
                root.AddComponent<GraphicRaycaster>();
                root.AddComponent<DialogSystem>();
            });
            Host.RegisterPrefab("Prefabs/UI/Common/BackLog", root => root.AddComponent<BackLogManager>());
            Host.RegisterPrefab("Prefabs/UI/Common/SelectItem", root => root.AddComponent<UIShopItemList>());
            Host.RegisterPrefab("Prefabs/UI/Common/OS_Footer_and_Header", root => root.AddComponent<UISabotStatusBar>());
            Host.RegisterPrefab("Prefabs/UI/Common/Btn_Corner", root => root.AddComponent<CornerButton>());
            Host.RegisterPrefab("Prefabs/UI/Common/AboutItem", root =>
            {
                // The info parts count their children, which placeholders can't grow.
                Children(Child(root, "Window/Banner"), 10);
                Children(Child(root, "Window/Episode"), 2);
                var icons = Children(Child(root, "Window/CategoryIcon"), 5);
                for (int i = 0; i < 2; i++) Child(icons[i], "Text").AddComponent<Text>();
                root.AddComponent<UIShopInfo>();
            });

            Host.RegisterPrefab("Prefabs/UI/UIMap", root => root.AddComponent<UIMapSystem>());
            Host.RegisterPrefab("Prefabs/GiftSystem", root => root.AddComponent<GiftSystem>());
            Host.RegisterPrefab("Prefabs/Gallery", root => root.AddComponent<GallerySystem>());
            Host.RegisterPrefab("Prefabs/Shop", root => root.AddComponent<ShopSystem>());
            Host.RegisterPrefab("Prefabs/Setting", root =>
            {
                SetField(root.AddComponent<SettingSystem>(), "Prefab_SettingUI", Resources.Load<GameObject>("Prefabs/UI/SettingsUI_Multi"));
            });
            Host.RegisterPrefab("Prefabs/UI/SettingsUI_Multi", root => root.AddComponent<SettingUI>());
            Host.RegisterPrefab("Prefabs/Message", root =>
            {
                // The timeline's node templates: the code looks them up by their abstract base.
                var board = Child(root, "MesSystem/TimeLine/MessageBoard");
                Child(board, "t_MSG_MyPanel").AddComponent<MessageNodePLMessage>();
                Child(board, "t_MSG_NPCPanel").AddComponent<MessageNodeHisMessage>();
                Child(board, "t_MSG_NPCWritingPanel").AddComponent<MessageNodeHisWritingMessage>();
                Child(board, "t_MSG_MyPhoto").AddComponent<MessageNodePLPhoto>();
                Child(board, "t_MSG_EndLine").AddComponent<MessageNodeEndLine>();
                Child(board, "t_MSG_Clear").AddComponent<MessageNodeQuestClear>();
                Child(board, "t_MSG_Padding").AddComponent<MessageNodePadding>();
                root.AddComponent<MessageEventController>();
                root.AddComponent<MessageSystem>();
            });
            foreach (var model in new[] { "V_hm001", "V_hm002", "V_hm011", "V_hm012" })
            {
                Host.RegisterPrefab("Prefabs/Visit/" + model, root =>
                {
                    // The costume parts that CostumeChange shows and hides, under the node of the
                    // model's character (V_hm0x1 Haruto, V_hm0x2 Aoi).
                    string chara = CostumeChange._Chara[model[6] - '1'];
                    foreach (var part in CostumeChange.Obj_Parts) Child(root, chara + "/" + part);
                    // The forehead's touch collider, in front of the visit camera.
                    var forehead = Plain(root, VisitController.DAC_ForeHead);
                    forehead.AddComponent<SphereCollider>().radius = 0.2f;
                    forehead.transform.localPosition = new Vector3(0f, 0f, 1f);
                    root.AddComponent<Animator>();
                    root.AddComponent<AnimatorGroup>();
                    root.AddComponent<ModelJointData>();
                    root.AddComponent<CostumeChange>();
                    root.AddComponent<PlayerController>();
                    root.AddComponent<LipController>();
                    Child(root, "FacialTexBlend").AddComponent<TextureBlendController>();
                    Child(root, "BodyTexBlend").AddComponent<TextureBlendController>();
                });
            }
        }

        /// <summary>A scene's root, named after its SceneMan.Scene value, with its SceneController.</summary>
        static GameObject SceneRoot(SceneMan.Scene scene)
        {
            var root = Host.Placeholder(scene.ToString());
            root.AddComponent<SceneController>();
            return root;
        }

        /// <summary>The child at a path below a placeholder (made when missing).</summary>
        static GameObject Child(GameObject parent, string path)
        {
            return parent.transform.Find(path).gameObject;
        }

        /// <summary>A plain child (not a placeholder): it grows nothing.</summary>
        static GameObject Plain(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>Numbered children 0..count-1, for parts that count their children.</summary>
        static GameObject[] Children(GameObject parent, int count)
        {
            var list = new GameObject[count];
            for (int i = 0; i < count; i++) list[i] = Child(parent, i.ToString());
            return list;
        }

        /// <summary>Sets a serialized field, as a scene's Inspector does.</summary>
        static void SetField(object target, string name, object value)
        {
            var f = target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            f.SetValue(target, value);
        }
    }
}
