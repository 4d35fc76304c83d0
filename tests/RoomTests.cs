/*
 * Drives the monitoring room through Run commands from a fresh new game and checks the results
 * through scene paths and the text of Run.Screen. The tests cover focus moving between the home
 * menu and the room, lights set by time of day, joints of placed items and props, motion-set
 * equipment, the event camera and the message timer. Every test builds its own Run, so each starts
 * on a new save folder. Part and Focus look objects up again on each call, so they see the scene
 * only as the frames already run have left it.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class RoomTests
    {
        /// <summary>
        /// Prefix of every room part; Part and the joint lookups append a child path to it, so it
        /// must keep its trailing slash.
        /// </summary>
        const string Room = "Monitoring/MonitoringRoom/";
        /// <summary>
        /// The corner button is made at runtime, hence the Clone suffix; tapping Home leaves the
        /// room for the main menu.
        /// </summary>
        const string Home = "Common/CommonCanvas/Btn_Corner(Clone)/Btn_Home";
        /// <summary>
        /// A whole harness command rather than a path: it goes to Run.Do as it is, while Home needs
        /// "tap " put before it.
        /// </summary>
        const string EnterRoom = "tap MainMenu/MainMenuSystem/Menu/Btn_Monitoring";

        /// <summary>A new game as the first character, at the home screen (Night).</summary>
        static Run NewGame()
        {
            // Boots, accepts the terms of use, then starts a new game by message; the frame waits
            // come between steps so each screen has time to appear before its button is tapped or
            // messaged.
            return new Run().Boot().Do("frames 300", "tap Logo/Canvas/UserPolicy/Footer/Button", "frames 300",
                "send Title/Canvas OnNewGame", "frames 400");
        }

        static Run InRoom()
        {
            // The tests assume the room has focus after these 30 frames.
            return NewGame().Do(EnterRoom, "frames 30");
        }

        static T Part<T>(string path) where T : Component
        {
            // Looks the part up on each call, so it reads the component as the frames already run
            // have left it; a path that is not found fails here.
            return Host.Find(Room + path).GetComponent<T>();
        }

        static bool Focus(string root)
        {
            // Focus is read from the root's SceneController, so only roots that carry one can be
            // checked this way.
            return Host.Find(root).GetComponent<SceneController>().IsFocus;
        }

        [Fact]
        public void HomeMenuEntersTheRoomAndHomeReturns()
        {
            var run = InRoom();
            // Both sides are checked, so a state where the two scenes share focus fails.
            Assert.True(Focus("Monitoring"));
            Assert.False(Focus("MainMenu"));
            // Screen lists shown objects by name, so Contains and DoesNotContain test whether a
            // node is on screen.
            Assert.Contains("MonitoringRoom", run.Screen);
            Assert.DoesNotContain("Btn_Monitoring", run.Screen);

            run.Do("tap " + Home, "frames 30");
            Assert.True(Focus("MainMenu"));
            Assert.False(Focus("Monitoring"));
            // Back on the main menu, the monitoring button is listed again with its Button tag.
            Assert.Contains("Btn_Monitoring [Button]", run.Screen);
        }

        [Fact]
        public void HomeFromTheRoomStartsTheVisitThatTheDayChangeRequested()
        {
            // Clock, then the first button of the fifth button set in the timer dialog (the step
            // the lighting test calls Rest), then the room and Home; the 120 frames leave time for
            // the requested visit to begin.
            var run = NewGame().Do("tap MainMenu/MainMenuSystem/Btn_Clock", "frames 30",
                "tap MainMenu/MainMenuSystem/TimerDialog/Window/ButtonSet_5/DialogButton01_1", "frames 90",
                EnterRoom, "frames 30", "tap " + Home, "frames 120");
            // The visit start is checked in the log the game printed, and the screen must then
            // begin with the Visitation root.
            Assert.Contains("面会[menkai1_ID_0001]を開始", run.Log.ToString());
            Assert.StartsWith("Visitation", run.Screen);
        }

        [Fact]
        public void LightsShowTheSlotOfTheTimeOfDayAndGoOffOutOfFocus()
        {
            var run = InRoom();
            // At Night the sun light is off and the room light is on.
            Assert.Contains("SunLight [Light off]", run.Screen);
            Assert.Contains("RoomLight [Light on 0.6]", run.Screen);

            run.Do("tap " + Home, "frames 30");
            // Leaving focus turns the room light off although the time of day has not changed.
            Assert.Contains("RoomLight [Light off]", run.Screen);

            // Rest: Night → next Morning.
            run.Do("tap MainMenu/MainMenuSystem/Btn_Clock", "frames 30",
                "tap MainMenu/MainMenuSystem/TimerDialog/Window/ButtonSet_5/DialogButton01_1", "frames 90",
                EnterRoom, "frames 30");
            // In the morning the slots swap: the sun light is on and the room light is off.
            Assert.Contains("SunLight [Light on 1]", run.Screen);
            Assert.Contains("RoomLight [Light off]", run.Screen);
        }

        [Fact]
        public void PlacedItemsAndPropsPinTheirJoint()
        {
            var run = InRoom();
            // MonitoringItemInfo1_ObjInfo: gds_0405_1 idles at (0.5, 0.8, 1.2), turned 90° about y.
            var j00 = Host.Find(Room + "gds_0405_1/null/_j00").transform;
            Assert.Equal(new Vector3(0.5f, 0.8f, 1.2f), j00.position);
            // Compared to three decimal places, since eulerAngles is worked out from a rotation
            // and comes back with rounding error.
            Assert.Equal(90f, j00.eulerAngles.y, 3);
            // A second placed item is pinned in the same way at its own position.
            Assert.Equal(new Vector3(-1f, 0f, 0.5f), Host.Find(Room + "gds_0306_1/null/_j00").transform.position);

            // The cheer prop jumps to the end of a stand-up and holds its joint at the store position
            // until that state has ended; SetState then plays the next state.
            run.Do("send " + Room + "Cheer CancelAnimation StandUpWindow", "frames 1");
            var cheer = Host.Find(Room + "Cheer/null/_j00").transform;
            // CancelAnimation leaves the cheer joint at the store position of the state's end.
            Assert.Equal(new Vector3(-0.6869f, 0f, 1.17606f), cheer.position);
            Assert.Equal(CheerController.State.StandUpWindow, Part<CheerController>("Cheer").CurrentState);
            run.Do("send " + Room + "Cheer SetState Use", "frames 1");
            // The state stays StandUpWindow until SetState moves it on.
            Assert.Equal(CheerController.State.Use, Part<CheerController>("Cheer").CurrentState);

            run.Do("send " + Room + "Door ResetState", "frames 1");
            var door = Host.Find(Room + "Door/null/_j00").transform;
            // ResetState puts the door's joint at its store position.
            Assert.Equal(new Vector3(-1.8516f, 0f, -0.56371f), door.position);
            run.Do("send " + Room + "Door SetState Active_In_To_Out", "frames 1");
            Assert.Equal(DoorController.State.Active_In_To_Out, Part<DoorController>("Door").CurrentState);
            door.position = Vector3.zero;
            run.Do("frames 1");
            // While a state plays, the joint is not pinned: a position set by hand is kept across
            // a frame.
            Assert.Equal(Vector3.zero, door.position);
        }

        [Fact]
        public void MotionSetItemsAppearUnderTheirJointsAndGoAtItsEnd()
        {
            var run = InRoom();
            // Equipment for the model is run by the EquipmentMan on the PL object.
            var equipment = Part<EquipmentMan>("PL");
            // Two items in one call: one under the model's joint _j010, and one placed item with
            // an empty joint name.
            equipment.StartEquipment(new KeyValuePair<string, string>("gds_0101_1", "_j010"),
                new KeyValuePair<string, string>("gds_0405_1", ""));
            run.Do("frames 1");
            // After one frame the hand item hangs under its joint; carriage returns are dropped so
            // the indented text matches on either line ending.
            Assert.Contains("_j010\n            gds_0101_1", run.Screen.Replace("\r", ""));
            var item = Host.Find(Room + "PL/hm001/null/_j010/gds_0101_1").GetComponent<EquipmentController>();
            // Made, but not yet flagged to show for the animation.
            Assert.False(item.IsVisibleAtAnimation);

            // 再生直後 (shown when played): the item shows when its motion plays.
            equipment.PlayEquipMotion("gds_0101_1", "_j010", "gds_0101_1_play");
            // PlayEquipMotion shows it at once, with no frame in between.
            Assert.True(item.IsVisible);
            // A swap of its parts halfway through the body motion.
            equipment.SetModelChange("gds_0101_1", "_j010", "hm001_km1000", 0.5f, "open", "closed");
            Part<Animator>("PL").Play("hm001_km1000");
            run.Do("frames 14");
            var parts = Room + "PL/hm001/null/_j010/gds_0101_1/";
            // After 14 frames the closed part has not been made yet.
            Assert.Null(Host.Find(parts + "closed"));
            run.Do("frames 2");
            Assert.False(Host.Find(parts + "closed").GetComponent<Renderer>().enabled);
            // Two frames later the closed part exists with its renderer off, and the open part's
            // renderer is on.
            Assert.True(Host.Find(parts + "open").GetComponent<Renderer>().enabled);

            // ワールドイベント, no joint: the placed item plays only once its event has started, and
            // its joint is free meanwhile.
            var placed = Part<Animator>("gds_0405_1");
            equipment.PlayEquipMotion("gds_0405_1", "", "hm001_km1113_gds_0405_1");
            // PlayEquipMotion alone does not start a placed item's motion; StartEquipOnEvent does.
            Assert.False(placed.GetCurrentAnimatorStateInfo(0).IsName("hm001_km1113_gds_0405_1"));
            equipment.StartEquipOnEvent("gds_0405_1", "", "hm001_km1113_gds_0405_1");
            Assert.True(placed.GetCurrentAnimatorStateInfo(0).IsName("hm001_km1113_gds_0405_1"));
            var j00 = Host.Find(Room + "gds_0405_1/null/_j00").transform;
            j00.position = Vector3.zero;
            run.Do("frames 1");
            // While the event plays, the placed item's joint is not pinned, so a position set by
            // hand holds.
            Assert.Equal(Vector3.zero, j00.position);

            // An animation event switches an item the model carries.
            run.Do("send " + Room + "PL/body OnPlay 2", "frames 1");
            // OnPlay with 2 puts ConstItem2 on screen.
            Assert.Contains("ConstItem2", run.Screen);

            run.Do("send " + Room + "PL MotionSetEnd", "frames 2");
            Assert.DoesNotContain("gds_0101_1", run.Screen);
            Assert.Empty(equipment.EquipmentList);
            Assert.Equal(new Vector3(0.5f, 0.8f, 1.2f), j00.position);
            // MotionSetEnd empties the list, removes the hand item, pins the placed joint back at
            // its idle position and returns its animator to DefalutState.
            Assert.True(placed.GetCurrentAnimatorStateInfo(0).IsName("DefalutState"));
        }

        [Fact]
        public void EventCameraAppliesAKnownPresetAndTheTimerGivesTheReplyType()
        {
            var run = InRoom();
            run.Do("send " + Room + "EventCamera SetCamera ev99", "frames 1");
            Assert.Contains("EventCamera [Camera off]", run.Screen);
            // Preset ev99 changes nothing: the event camera stays off and the main camera on.
            Assert.Contains("MainCamera [Camera on 60]", run.Screen);

            run.Do("send " + Room + "EventCamera SetCamera ev02", "frames 1");
            Assert.Contains("EventCamera [Camera on 40]", run.Screen);
            Assert.Contains("MainCamera [Camera off]", run.Screen);
            // A preset it knows swaps the cameras and sets the inner camera's local position.
            Assert.Equal(new Vector3(-0.8f, 1f, -1f), Host.Find(Room + "EventCamera/EventCamera").transform.localPosition);

            var timer = Singleton<MessageTimer>.Ins;
            timer.SetCount(0f);
            timer.IsMobileMotion = true;
            Assert.False(timer.IsWriting(false));
            run.Do("frames 1");
            // With the count at zero and mobile motion set, IsWriting turns true only once a frame
            // has run.
            Assert.True(timer.IsWriting(false));
            timer.MessageSendOK();
            Assert.Equal("Haruto", timer.ReplyType);
            // MessageSendOK ends the writing and leaves the reply type set to the first
            // character's name.
            Assert.False(timer.IsWriting(false));
        }

        [Fact]
        public void HandHeldItemsHideOutOfFocusAndAreMadeOnceAJoint()
        {
            var run = InRoom();
            var equipment = Part<EquipmentMan>("PL");
            var pair = new KeyValuePair<string, string>("gds_0102_1", "_j007");
            equipment.StartEquipment(pair);
            equipment.StartEquipment(pair);
            // Starting the same item on the same joint twice keeps one entry.
            Assert.Single(equipment.EquipmentList);

            // イベント制御: shown one frame after its event starts, hidden while the room is out of focus.
            equipment.StartEquipOnEvent("gds_0102_1", "_j007", "gds_0102_1_use");
            run.Do("frames 2");
            var item = equipment.EquipmentList[0];
            // Visible once the event has started and frames have run.
            Assert.True(item.IsVisible);
            run.Do("tap " + Home, "frames 30");
            // Going home hides the item that is still held.
            Assert.False(item.IsVisible);
        }
    }
}
