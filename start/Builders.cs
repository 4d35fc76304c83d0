// The host's part of the scenes and prefabs that are not written: for each build index of
// SceneDefine a builder makes the scene's root object(s) with the components the code implies, and
// the prefabs that the code loads by path and expects to carry the game's own components get
// theirs. Everything else grows on demand (placeholders).
using UnityEngine;

namespace Start
{
    public static class Builders
    {
        public static void Register()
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
                Host.Placeholder("SingletonCreater").AddComponent<SingletonCreater>();
            });
            Host.RegisterScene(SceneDefine.Title, "Title", () =>
            {
                SceneRoot(SceneMan.Scene.Title);
            });

            Host.RegisterPrefab("Prefabs/Common", root =>
            {
                root.tag = Tag.COMMON;
                root.AddComponent<SceneMan>();
                root.AddComponent<SingletonCreater>();
                root.AddComponent<FadeManager>();
                root.transform.Find("CommonCanvas").gameObject.AddComponent<UICommonCtrl>();
            });
            Host.RegisterPrefab("Prefabs/UI/Common/Dialog", root =>
            {
                root.AddComponent<Canvas>();
                root.AddComponent<UnityEngine.UI.GraphicRaycaster>();
                root.AddComponent<DialogSystem>();
            });
        }

        /// <summary>A scene's root, named after its SceneMan.Scene value, with its SceneController.</summary>
        static GameObject SceneRoot(SceneMan.Scene scene)
        {
            var root = Host.Placeholder(scene.ToString());
            root.AddComponent<SceneController>();
            return root;
        }
    }
}
