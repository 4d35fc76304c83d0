// The host's part of the scenes and prefabs that are not written: for each build index of
// SceneDefine a builder makes the scene's root object(s) with the components the code implies, and
// the prefabs that the code loads by path and expects to carry the game's own components get
// theirs, with the Inspector references the code needs. Everything else grows on demand
// (placeholders).
using System.Collections;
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

        /// <summary>The build index of the dream's debug menu (DreamTestMenu).</summary>
        public const int DreamTestMenuScene = 14;

        public static void Register()
        {
            RegisterScenes();
            RegisterPrefabs();
        }

        static void RegisterScenes()
        {
            Host.RegisterScene(SceneDefine.OBBLoad, "OBBLoad", () =>
            {
                var system = Host.Placeholder("OBBLoad").AddComponent<OBBLoadSystem>();
                // The logo's fade over its time, which the Inspector would give: in, held, out.
                SetField(system, "_animCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.25f, 1f), new Keyframe(0.75f, 1f), new Keyframe(1f, 0f)));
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
                // The animators' default states, which their controllers would give; the fade's
                // controller goes back to its default state when a fade has played.
                Child(canvas, "Fade").AddComponent<Animator>().Play("FadeDefault");
                Child(canvas, "Fade").AddComponent<BackToState>().State = "FadeDefault";
                Child(canvas, "TitleStart").AddComponent<Animator>().Play("TitleStartDefault");
                // The character carousel's slide curves, from rate 0 to 1.
                var scroll = Child(canvas, "CharaSelect").AddComponent<UITitleScroll>();
                var slide = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
                SetField(scroll, "_ArrowAnimCurve", slide);
                SetField(scroll, "_AfterDragAnimCurve", slide);
                // The profile panels wait hidden until openCharacterDetail shows them.
                Child(canvas, "CharaDetailHaruto").SetActive(false);
                Child(canvas, "CharaDetailAoi").SetActive(false);
                // The policy pages' texts are filled before the options hide themselves.
                Child(canvas, "Option").AddComponent<UITitleOptionPolicy>();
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

                MonitoringRoot();
            });

            // The room model, loaded before the main scene; RoomObject keeps it across that load.
            Host.RegisterScene(SceneDefine.LoadMonitoringHaruto, "LoadMonitoringHaruto", () => MonitoringRoom(null));
            Host.RegisterScene(SceneDefine.LoadMonitoringAoi, "LoadMonitoringAoi", () => MonitoringRoom(null));
            // The room's test scenes: the Monitoring root with the room already under it.
            Host.RegisterScene(SceneDefine.MonitoringTest_Aoi, "MonitoringTest_Aoi", () => MonitoringRoom(MonitoringRoot()));
            Host.RegisterScene(SceneDefine.MonitoringTest_Haruto, "MonitoringTest_Haruto", () => MonitoringRoom(MonitoringRoot()));

            Host.RegisterScene(SceneDefine.Adventure, "Adventure", () =>
            {
                SceneRoot(SceneMan.Scene.Adventure);
            });

            Host.RegisterScene(SceneDefine.Visitation, "Visitation", () =>
            {
                var root = SceneRoot(SceneMan.Scene.Visitation);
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
                // DreamCtrl finds the four screen controllers on its own object when it wakes.
                root.AddComponent<DreamCtrl>();
                // The game's touch area fills the screen, so a press on it is at the screen's centre.
                Child(root, "Game/TouchArea").transform.position = new Vector3(Screen.width / 2, Screen.height / 2, 0f);

                // The camera looks at the sleeping character's model, whose joints (placeholders)
                // stand at the model's origin.
                var camera = Host.Placeholder("DreamCamera");
                camera.transform.position = new Vector3(0f, 0f, -3f);
                camera.AddComponent<Camera>();
                camera.AddComponent<Animator>();
                camera.AddComponent<DreamCameraCtrl>();
                var model = Host.Placeholder("DreamModel");
                var pl = Child(model, "PL");
                pl.AddComponent<DreamAcceCtrl>();
                pl.AddComponent<DreamPLCtrl>();
                Child(model, "NearHitCollider").AddComponent<SphereCollider>();
                Child(model, "FarHitCollider").AddComponent<SphereCollider>();
                Child(model, "ColliderCtrl").AddComponent<DreamColliderCtrl>();
            });

            // DreamTestMenu's scene is not in SceneDefine: it follows the debug menus 9 to 13. The
            // scene holds the Common prefab, which the menu doesn't make itself.
            Host.RegisterScene(DreamTestMenuScene, "DreamTestMenu", () =>
            {
                Object.Instantiate(Resources.Load<GameObject>("Prefabs/Common")).name = "Common";
                Host.Placeholder("DreamTestMenu").AddComponent<DreamTestMenu>();
            });

            Host.RegisterScene(SceneDefine.AdventureMenu, "AdventureMenu", () =>
            {
                Host.Placeholder("AdventureMenu").AddComponent<AdventureMenu>();
            });

            Host.RegisterScene(SceneDefine.NewVisitMenu, "NewVisitMenu", () =>
            {
                Host.Placeholder("NewVisitMenu").AddComponent<NewVisitMenu>();
                // The visit's touch test: tap, hold and swipe as InputManager tells them.
                Host.Placeholder("TouchTest").AddComponent<TouchTest>();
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
                // Rolls back a cloud restore that stopped midway, before the save data is read.
                root.AddComponent<Preference.SaveDataValidityChecker>();
                root.AddComponent<SingletonCreater>();
                SetField(root.AddComponent<MainSystemCreater>(), "_MainSystemObject", Resources.Load<GameObject>(MainSystemPrefab));
                root.AddComponent<PauseManager>();
                root.AddComponent<FadeManager>();
                // The fade's Inspector test commands (send Common BlackOut, ...).
                root.AddComponent<FadeTest>();
                root.AddComponent<ColorMan>();
                // A development build's FPS box, over every scene, with its flag ticked.
                root.AddComponent<Develop>().IsShowFps = true;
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
                // The dialogs answer while the game is paused (a call's end dialog opens after its
                // Pause), so PauseManager leaves their raycaster running.
                root.AddComponent<NonPauseObject>();
            });
            Host.RegisterPrefab("Prefabs/UI/Common/BackLog", root =>
            {
                // Plain parts: the panel enables a CtcKeyText only where one is, so none may grow.
                var area = Plain(root, "TextArea");
                area.AddComponent<ScrollRect>();
                Plain(area, "Text").AddComponent<Text>();
                root.AddComponent<BackLogManager>();
            });
            Host.RegisterPrefab("Prefabs/UI/Common/SelectItem", root =>
            {
                // The banner template's parts, which its Inspector references name; each text sits
                // in its own box.
                var banner = Child(root, "BannerList/Panel/Banner");
                var parts = banner.AddComponent<UIShopItemBanner>();
                foreach (var f in typeof(UIShopItemBanner).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                {
                    if (!f.IsDefined(typeof(SerializeField), false)) continue;
                    var part = Child(banner, f.Name.TrimStart('_') + (f.FieldType == typeof(Text) ? "/Text" : ""));
                    f.SetValue(parts, f.FieldType == typeof(GameObject) ? part : part.GetComponent(f.FieldType));
                }
                root.AddComponent<UIShopItemList>();
            });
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

            // The next-episode trailers (EpNext{character}{episode}), with their Start clip's part.
            for (int chara = 0; chara < 2; chara++)
                for (int episode = 0; episode < 10; episode++)
                    Host.RegisterPrefab("Prefabs/UI/EpNext/EpNext" + chara + episode, root => root.AddComponent<TrailerStart>());
            Host.RegisterPrefab("Prefabs/UI/UIMap", root => root.AddComponent<UIMapSystem>());
            Host.RegisterPrefab("Prefabs/GiftSystem", root => root.AddComponent<GiftSystem>());
            Host.RegisterPrefab("Prefabs/Gallery", root => root.AddComponent<GallerySystem>());
            // A still cell shows its lock icon only when it is locked (StillItem.SetBlank).
            Host.RegisterPrefab("Prefabs/UI/StillPanelUI", root => Child(root, "StillList/Panel/ListPanel00/StillItem/LockIcon").SetActive(false));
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

        /// <summary>The Monitoring scene's root, which takes the room model in.</summary>
        static GameObject MonitoringRoot()
        {
            var monitoring = SceneRoot(SceneMan.Scene.Monitoring);
            monitoring.AddComponent<MonitoringSystem>();
            monitoring.AddComponent<MonitoringExcelData>();
            return monitoring;
        }

        /// <summary>
        /// The monitoring room model: RoomObject first (it hides the room until it is taken in), its
        /// lights for the three times of day, the placed items named after their table rows, the
        /// cheer and door props, the player with its joints and event receivers, and the cameras.
        /// </summary>
        static void MonitoringRoom(GameObject parent)
        {
            var room = Host.Placeholder("MonitoringRoom");
            if (parent != null) room.transform.SetParent(parent.transform, false);
            room.AddComponent<RoomObject>();
            room.AddComponent<ItemMotionInfo>();
            room.AddComponent<LightController>();
            RoomLight(room, "SunLight", true, 1.0f, true, 1.2f, false, 0f);
            RoomLight(room, "RoomLight", false, 0f, false, 0f, true, 0.6f);
            foreach (var name in new[] { "gds_0405_1", "gds_0306_1", "Cheer", "Door" })
            {
                var prop = Child(room, name);
                prop.AddComponent<Animator>();
                Child(prop, "null/_j00");
            }
            Child(room, "gds_0405_1").AddComponent<InstallationItem>();
            Child(room, "gds_0306_1").AddComponent<InstallationItem>();
            Child(room, "Cheer").AddComponent<CheerController>();
            Child(room, "Door").AddComponent<DoorController>();

            var player = Child(room, "PL");
            player.AddComponent<Animator>();
            player.AddComponent<AnimatorGroup>();
            // Joints are plain: EquipmentMan asks a joint for the item before making it.
            var joints = Child(player, "hm001/null");
            Plain(joints, "_j010");
            Plain(joints, "_j007");
            player.AddComponent<ModelJointData>();
            player.AddComponent<MonitorPlayerController>();
            player.AddComponent<EquipmentMan>();
            var body = Child(player, "body");
            body.AddComponent<EquipEventReceiver>();
            SetField(body.AddComponent<EventSeReceiver>(), "isMonitoring", true);

            var eventCamera = Child(room, "EventCamera");
            Child(eventCamera, "EventCamera").AddComponent<Camera>().enabled = false;
            eventCamera.AddComponent<EventCamera>();
            var main = Child(room, "MainCamera");
            main.AddComponent<Camera>();
            main.AddComponent<CameraChanger>();
        }

        /// <summary>A room light with its morning, daytime and night settings (on or off, intensity).</summary>
        static void RoomLight(GameObject room, string name, bool morning, float morningIntensity, bool daytime, float daytimeIntensity, bool night, float nightIntensity)
        {
            var go = Child(room, name);
            go.AddComponent<Light>();
            var data = go.AddComponent<LightData>();
            data.Morning = new LightData.LightSetting { Enable = morning, Intensity = morningIntensity, Range = 10f, Color = Color.white };
            data.Daytime = new LightData.LightSetting { Enable = daytime, Intensity = daytimeIntensity, Range = 10f, Color = Color.white };
            data.Night = new LightData.LightSetting { Enable = night, Intensity = nightIntensity, Range = 10f, Color = Color.white };
        }

        /// <summary>
        /// An animator controller's transition back to <see cref="State"/> once another state has
        /// played to its end (the controllers are not written).
        /// </summary>
        class BackToState : MonoBehaviour
        {
            public string State;

            void Update()
            {
                var animator = GetComponent<Animator>();
                if (!animator.IsName(State) && animator.IsEndState()) animator.Play(State);
            }
        }

        /// <summary>
        /// What a trailer's Start clip does, which its controller would play: once Button00 sets
        /// the Start trigger, the clip plays for its time and then makes Button01 pressable.
        /// </summary>
        class TrailerStart : MonoBehaviour
        {
            IEnumerator Start()
            {
                var animator = GetComponent<Animator>();
                while (!animator.GetBool("Start")) yield return null;
                animator.Play("Start");
                while (!animator.IsEndState()) yield return null;
                transform.Find("Button01").GetComponent<Button>().interactable = true;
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
