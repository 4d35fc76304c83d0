// The debug screens and tools, the input observers, the fades and the pause.
using System.Linq;
using InputDetection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test boots a fresh Run on one scene, drives it with command strings and frame counts,
    /// and checks the screen text, the log, the loaded scene names or singleton state. Runs share
    /// static singletons such as FadeManager.Ins and PauseManager, so each test reads them only
    /// after its own Boot.
    /// </summary>
    public class DebugTests
    {
        /// <summary>An owner that updates an observer each frame, as the code asks of whoever holds one.</summary>
        class KeyOwner : MonoBehaviour
        {
            /// <summary>
            /// Created with the field so the test can take it straight from AddComponent and add
            /// listeners before any frame runs.
            /// </summary>
            public KeyCommandObserver Observer = new KeyCommandObserver();
            void Update() { Observer.Update(); }
        }

        class HoldOwner : MonoBehaviour
        {
            /// <summary>
            /// Set by the test after AddComponent; Update would throw on a null observer, so the
            /// test assigns it before it runs any frame.
            /// </summary>
            public HoldObserver Observer;
            void Update() { Observer.Update(); }
        }

        /// <summary>
        /// Ten key commands fed to Run.Do as one sequence. The observer test uses the whole array
        /// and also splits it with Take and Skip.
        /// </summary>
        static readonly string[] Konami = { "key UpArrow", "key UpArrow", "key DownArrow", "key DownArrow", "key LeftArrow", "key RightArrow", "key LeftArrow", "key RightArrow", "key B", "key A" };

        [Fact]
        public void AdventureMenuListsTheEventsOfASheetAfterACharacterIsChosenAndPlaysOne()
        {
            var run = new Run().Boot(SceneDefine.AdventureMenu).Do("frames 5");
            Assert.Contains("button: アオイ", run.Screen);

            // The character is chosen before the sheet; the sheet's grid and box then show that
            // character's first event ID.
            run.Do("gui ハルト", "frames 60", "gui VisitationEvent", "frames 1");
            Assert.Contains("現在選択中のキャラ：ハルト", run.Screen);
            Assert.Contains("grid*: adv1_visit_0001", run.Screen);
            Assert.Contains("box: adv1_visit_0001", run.Screen);

            run.Do("gui イベント再生", "frames 5");
            Assert.Contains("Adventure", Host.SceneNames);
            // After the event ends, Adventure is gone from the scene names while the menu's play
            // button is still on screen, so the menu scene stays loaded under the event.
            run.Do("gui イベント終了", "frames 5");
            Assert.DoesNotContain("Adventure", Host.SceneNames);
            Assert.Contains("button: イベント再生", run.Screen);
        }

        [Fact]
        public void NewVisitMenuStartsTheChosenVisitInSceneFive()
        {
            var run = new Run().Boot(SceneDefine.NewVisitMenu).Do("frames 5", "gui アオイ", "frames 1");
            Assert.Contains("grid: menkai2_ID_0004", run.Screen);

            // The visit is chosen in the grid before 面会開始; the 100 frames cover the change of
            // scene, which the log line and the screen's first line both confirm.
            run.Do("gui menkai2_ID_0004", "frames 1", "gui 面会開始", "frames 100");
            Assert.Contains("面会[menkai2_ID_0004]を開始", run.Log.ToString());
            Assert.StartsWith("Visitation", run.Screen);
        }

        [Fact]
        public void MonitorSceneSelecterLoadsTheDataAndRunsTheInitializer()
        {
            var run = new Run().Boot(SceneDefine.MonitoringTestMenu).Do("frames 5");
            Assert.Contains("button: ハルト編起動", run.Screen);

            run.Do("gui アオイ編起動", "frames 40");
            // The log line and a Rate of exactly 1 both show that the initializer's coroutine ran
            // to its end.
            Assert.Contains("[InGameInitializer][9]EndCorutine", run.Log.ToString());
            Assert.Equal(1f, Singleton<InGameInitializer>.Ins.Rate);
        }

        [Fact]
        public void DreamTestMenuClearsEveryStageAndLoadsTheDreamScene()
        {
            var run = new Run().Boot(Start.Builders.DreamTestMenuScene).Do("frames 5");
            Assert.Contains("button: ハルト", run.Screen);

            run.Do("gui ハルト", "frames 40");
            Assert.Contains("Dream", Host.SceneNames);
            var dream = Singleton<DreamMan>.Ins;
            // Checked first because Assert.All passes on an empty list and would then prove
            // nothing.
            Assert.NotEmpty(dream.TableDataList);
            Assert.All(dream.TableDataList, d => Assert.Equal(DreamMan.StageState.Cleared, dream.GetStageState(d.ID)));
        }

        [Fact]
        public void TouchTestLabelsTapHoldAndSwipeAndTheForeheadTestAndDevelopShowsTheFps()
        {
            var run = new Run().Boot(SceneDefine.NewVisitMenu).Do("frames 5", "tap TouchTest");
            Assert.Contains("label: Tap", run.Screen);
            // After this first tap the Develop label shows 30 fps, so 30 frames make one second in
            // the checks below.
            Assert.Contains("label: fps:30.0", run.Screen);
            run.Do("hold TouchTest 25");
            Assert.Contains("label: Hold", run.Screen);
            run.Do("drag TouchTest 100 0");
            Assert.Contains("label: Swipe", run.Screen);

            // A tap in the test's first second is not judged; a still device has no forehead's swing.
            run.Do("gui おでこテストスタート", "tap TouchTest");
            Assert.DoesNotContain("label: 指", run.Screen);
            // 40 frames at 30 fps are about 1.33 s, past the first second in which taps are not
            // judged.
            run.Do("frames 40", "tap TouchTest");
            Assert.Contains("label: 指", run.Screen);
        }

        [Fact]
        public void KeyCommandObserverFlipsOnItsSequenceAndAWrongKeyRestartsIt()
        {
            var run = new Run().Boot(SceneDefine.AdventureMenu);
            var observer = new GameObject("Owner").AddComponent<KeyOwner>().Observer;
            int toggled = 0, activated = 0, inactivated = 0;
            observer.AddListenerOnHoldDetected(() => toggled++);
            observer.AddListenerOnActivate(() => activated++);
            observer.AddListenerOnInactivate(() => inactivated++);
            // One full sequence gives (1, 0, 1): the observer flips once and fires its inactivate
            // listener, so it started active.
            run.Do("frames 1").Do(Konami);
            Assert.False(observer.IsActive);
            Assert.Equal((1, 0, 1), (toggled, activated, inactivated));

            // The third Up is wrong: what follows of the sequence no longer counts.
            run.Do("frames 1").Do(Konami.Take(3).ToArray()).Do("frames 1").Do(Konami.Skip(2).ToArray());
            // Take(3) and Skip(2) feed Up, Up, Down, Down, Down, then the rest: the fifth key is
            // Down where Left is due. IsActive is false here but true after the next full
            // sequence, and the totals below rise by one toggle only, so this attempt did not
            // flip.
            Assert.False(observer.IsActive);
            run.Do("frames 1").Do(Konami);
            Assert.True(observer.IsActive);
            // The second flip fires activate, so the flips alternate between inactivate and
            // activate.
            Assert.Equal((2, 1, 1), (toggled, activated, inactivated));
        }

        [Fact]
        public void HoldObserverFlipsOnlyWhenEveryPointIsHeldForTheTime()
        {
            var run = new Run().Boot(SceneDefine.AdventureMenu);
            var go = new GameObject("Owner");
            // The owner sits at (100, 100), so a pointer on it lands on the point that both
            // observers share.
            go.transform.position = new Vector3(100, 100, 0);
            var one = go.AddComponent<HoldOwner>();
            one.Observer = new HoldObserver(new[] { new Vector2(100, 100) }, 1f);
            var two = go.AddComponent<HoldOwner>();
            // Both observers share one GameObject and both run each frame; the second also needs a
            // point far from the owner.
            two.Observer = new HoldObserver(new[] { new Vector2(100, 100), new Vector2(700, 1200) }, 1f);
            int toggled = 0;
            one.Observer.AddListenerOnHoldDetected(() => toggled++);

            // IsActive is still true after this 20-frame hold and false after the 40-frame one.
            // With one toggle in all, only the longer hold flipped the observer, which started
            // active.
            run.Do("hold Owner 20");
            Assert.True(one.Observer.IsActive);
            run.Do("hold Owner 40");
            Assert.False(one.Observer.IsActive);
            Assert.Equal(1, toggled);
            // One finger covers one point only.
            Assert.True(two.Observer.IsActive);
        }

        [Fact]
        public void SwipeEventReportsTheDragDistanceAndVelocity()
        {
            var run = new Run().Boot(SceneDefine.AdventureMenu);
            var swipe = new GameObject("Swipe").AddComponent<SwipeEvent>();
            // Host.Drag moves in four steps of 360 / 4 = 90 px each; the Velocity expected below
            // equals one step.
            run.Do("drag Swipe 360 0");
            Assert.False(swipe.IsTouch);
            Assert.Equal(0.5f, swipe.DragDistance, 3);
            Assert.Equal(90f, swipe.Velocity, 3);
        }

        [Fact]
        public void TouchUIJumpsToThePointerOnTapAndFollowsItWhileSwiping()
        {
            var run = new Run().Boot(SceneDefine.NewVisitMenu).Do("frames 5", "gui 面会開始", "frames 100");
            var touch = Object.FindObjectOfType<TouchUI>();
            var animator = touch.GetComponent<Animator>();
            // Host.Pointer sets the pointer without sending events, so Tap is called directly and
            // reads that position.
            Host.Pointer(new Vector2(200, 300), TouchPhase.Began);
            touch.Tap();
            Assert.Equal(new Vector3(200, 300, 0), touch.transform.position);
            Assert.True(animator.GetBool("Tap"));
            touch.Success();
            Assert.True(animator.GetBool("Success"));

            touch.Swipe(true);
            // While swiping, the object follows the pointer on the next frame.
            Host.Pointer(new Vector2(400, 500), TouchPhase.Moved);
            run.Do("frames 1");
            Assert.Equal(new Vector3(400, 500, 0), touch.transform.position);
            touch.Swipe(false);
            // After Swipe(false), a new pointer position no longer moves it, and the Swipe
            // parameter is cleared.
            Host.Pointer(new Vector2(10, 10), TouchPhase.Moved);
            run.Do("frames 1");
            Assert.Equal(new Vector3(400, 500, 0), touch.transform.position);
            Assert.False(animator.GetBool("Swipe"));
        }

        [Fact]
        public void FadeTestsCommandsQueueTheirFadesOneAfterAnother()
        {
            // Both fades are queued at once. After 45 frames the black-out is still running (alpha
            // 0.4…); 50 frames later the white-in has taken over (alpha 0.9…); after 90 more the
            // queue is done and the RawImage is gone from the screen.
            var run = new Run().Boot(SceneDefine.MonitoringTestMenu).Do("frames 5", "send Common BlackOut", "send Common WhiteIn", "frames 45");
            var fade = FadeManager.Ins;
            Assert.Equal(FadeManager.Type.BlackOut, fade.FadeType);
            Assert.Contains("Common [RawImage RGBA(0.000, 0.000, 0.000, 0.4", run.Screen);
            run.Do("frames 50");
            Assert.Equal(FadeManager.Type.WhiteIn, fade.FadeType);
            Assert.Contains("Common [RawImage RGBA(1.000, 1.000, 1.000, 0.9", run.Screen);
            run.Do("frames 90");
            Assert.True(fade.IsTaskComplete);
            Assert.DoesNotContain("RawImage", run.Screen);
        }

        [Fact]
        public void AForcedFadeDropsTheQueueAndOnlyAnInFadeEndsTheCover()
        {
            var run = new Run().Boot(SceneDefine.MonitoringTestMenu).Do("frames 5");
            var fade = FadeManager.Ins;
            FadeManager.setWhiteOut(1f);
            // The forced black-out drops the queued white-out: after 40 frames the image is opaque
            // black and the task is complete, yet the cover stays active because an out-fade does
            // not end it.
            FadeManager.setBlackOut(0.5f, true);
            Assert.True(FadeManager.IsFade);
            Assert.True(fade.IsFadeActive);
            run.Do("frames 40");
            Assert.True(fade.IsTaskComplete);
            Assert.Equal(new Color(0, 0, 0, 1), fade.MyRawImage.color);
            Assert.True(fade.IsFadeActive);

            // A zero-second fade is at its end at once; a timed white-in then ends the cover.
            FadeManager.setWhiteOut(0f, true);
            Assert.False(FadeManager.IsFade);
            Assert.Equal(new Color(1, 1, 1, 1), fade.MyRawImage.color);
            FadeManager.setWhiteIn(0.5f);
            run.Do("frames 20");
            Assert.False(fade.IsFadeActive);
            // The white-in ends at alpha 0 and clears IsFadeActive, which the two out-fades before
            // it left set.
            Assert.Equal(0f, fade.MyRawImage.color.a);
        }

        [Fact]
        public void PauseStopsBehavioursAndAnimatorsButTheMarkedOnesAndResumeRestoresThem()
        {
            var run = new Run().Boot(SceneDefine.NewVisitMenu).Do("frames 5");
            var fps = Host.Find("Common").GetComponent<Develop>();
            var touch = Host.Find("TouchTest").GetComponent<TouchTest>();
            var animator = Host.Find("Common/CommonCanvas/Btn_Corner(Clone)/Btn_Log", true).GetComponent<Animator>();
            // Set to a speed other than 1 so the check after Resume shows the old speed is
            // restored, not reset.
            animator.speed = 1.5f;
            // The dialogs' raycaster, on an object marked NonPauseObject.
            var dialogs = Host.Find("Common/CommonCanvas/Dialog(Clone)").GetComponent<GraphicRaycaster>();
            Assert.Contains("Common\n  | box", run.Screen);

            PauseManager.Pause();
            // Pause is called twice, yet a single Resume below brings everything back.
            PauseManager.Pause();
            // The frame lets the screen text update; without it the Develop box would still be
            // listed.
            run.Do("frames 1");
            Assert.False(fps.enabled || touch.enabled);
            Assert.DoesNotContain("Common\n  | box", run.Screen);
            Assert.Equal(0f, animator.speed);
            // The marked dialog raycaster, SoundMan and PauseManager itself stay enabled.
            Assert.True(dialogs.enabled && SoundMan.Ins.enabled && PauseManager.Ins.enabled);

            PauseManager.Resume();
            // Checked with no frame between, so Resume restores at once.
            Assert.True(fps.enabled && touch.enabled);
            Assert.Equal(1.5f, animator.speed);
        }

        [Fact]
        public void TheSmallTestComponentsDoWhatTheirCodeSays()
        {
            var run = new Run().Boot(SceneDefine.AdventureMenu).Do("frames 5");
            var tools = new GameObject("Tools");
            var creater = tools.AddComponent<test_Creater>();
            creater.Prefab = Resources.Load<GameObject>("Prefabs/Test/TestDialog");
            creater.PrefabPath = "Prefabs/Test/TestDialog";
            // The four create buttons fill CreateDialogs in this order: index 2 comes from
            // Normal_AddScript and index 3 from Resource_AddScript.
            run.Do("send Tools OnButtonCreateNormal", "send Tools OnButtonCreateResource", "send Tools OnButtonCreateNormal_AddScript", "send Tools OnButtonCreateResource_AddScript", "frames 30");
            Assert.Equal(4, creater.CreateDialogs.Count);
            Assert.True(creater.CreateDialogs[3].GetComponentInChildren<Animator>().GetBool("OpenTrigger"));
            var pan = creater.CreateDialogs[2].GetComponent<test_AddScript>().pan;
            // A second of 30 degrees' orbit and 12 degrees' spin about up.
            Assert.Equal(42f, pan.transform.eulerAngles.y, 0);
            // The frame lets the destroyed clones leave the scene before GameObject.Find looks for
            // them.
            run.Do("send Tools OnButtonDeleteDialog", "frames 1");
            Assert.Empty(creater.CreateDialogs);
            Assert.Null(GameObject.Find("TestDialog(Clone)"));

            var animation = tools.AddComponent<Animation>();
            tools.AddComponent<AnimationTest>().AnimationAsset = Resources.Load<AnimationClip>("Anim/Test");
            // M plays the assigned clip and N stops it; the frame first gives AnimationTest its
            // start.
            run.Do("frames 1", "key M");
            Assert.True(animation.isPlaying);
            run.Do("key N");
            Assert.False(animation.isPlaying);

            var text = new GameObject("Label").AddComponent<UnityEngine.UI.Text>();
            text.font = Resources.Load<Font>("Fonts/NotoSansCJKtc-Regular");
            text.gameObject.AddComponent<CtcKeyText>().mKey = "ctc_cs_OBBLoadSystem_permission_text1";
            // One frame lets CtcKeyText write the text for its key into the Text.
            run.Do("frames 1");
            Assert.Equal("Storage permission", text.text);
            Assert.Equal("000000FF", ColorMan.GetStringHEX(ColorDefine.Define.fadeblack));
        }
    }
}
