/*
 * Drives the shop from a new game's home menu through Run commands and checks its screens through
 * scene paths, Text labels and the state-machine log. The tests cover the category list, prices
 * from the store, visit tabs, item info, buying, the scroll position, new marks, locked visits and
 * the path taken when the store is not connected. Helpers build tap commands or read Text
 * components, and Shown counts a path that Host.Find cannot resolve as off screen. Some tests
 * change singletons, save data or a private field of the purchaser before the taps, so they rely
 * on each test starting its own Run.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ShopTests
    {
        /// <summary>
        /// The shop's top panel holds the category buttons and their new marks.
        /// </summary>
        const string Top = "MainMenu/Shop/SelectContentsUI/panel/";
        /// <summary>
        /// The item list is made at runtime under the common canvas.
        /// </summary>
        const string List = "Common/CommonCanvas/SelectItem(Clone)/";
        const string Info = "Common/CommonCanvas/AboutItem(Clone)/Window/";
        const string Dialogs = "Common/CommonCanvas/Dialog(Clone)/Window/";
        /// <summary>
        /// A whole tap command for the corner Back button, used both on item info and on the list.
        /// </summary>
        const string Back = "tap Common/CommonCanvas/Btn_Corner(Clone)/Btn_Back";

        /// <summary>A new game's home screen, then the shop from the home menu.</summary>
        static Run Shop(string savePath = null)
        {
            return new Run(savePath).Boot().Do("frames 300", "tap Logo/Canvas/UserPolicy/Footer/Button", "frames 300",
                "send Title/Canvas OnNewGame", "frames 120", "tap MainMenu/MainMenuSystem/Menu/Btn_Shop", "frames 10");
        }

        /// <summary>
        /// The digit is added after a literal 0: Category(3) taps Button03, so only 0 to 9 name a
        /// button.
        /// </summary>
        static string Category(int n) { return "tap " + Top + "Button0" + n; }
        /// <summary>
        /// Tab n is reached by a # suffix on the cloned header button's name.
        /// </summary>
        static string Tab(int n) { return "tap Common/CommonCanvas/OS_Footer_and_Header(Clone)/Header/Tab/LayoutGroup_Text/Null_Btn(Clone)#" + n; }
        /// <summary>
        /// Root of list item n, with a trailing slash so that child names can be added.
        /// </summary>
        static string Item(int n) { return List + "BannerList/Panel/item_" + n + "/"; }
        static string Press(string dialog, int button = 0) { return "tap " + Dialogs + "Dialog_" + dialog + "/Button" + button; }
        /// <summary>
        /// Fails on a path that is not found, so callers use it only on shown items.
        /// </summary>
        static string Text(string path) { return Host.Find(path).GetComponent<Text>().text; }
        static bool Shown(string path) { return Host.Find(path) != null; }

        [Fact]
        public void TheShopOpensFromTheHomeMenuOnItsFourCategoriesEachMarkedNew()
        {
            var run = Shop();
            // The shop state machine moves from Init to Top as the shop opens.
            Assert.Contains("[StateMachine][ShopSystem] Init -> Top", run.Log.ToString());
            // Button00 to Button03 each show their Image00 new mark.
            for (int i = 0; i < 4; i++) Assert.True(Shown(Top + "Button0" + i + "/Image00"));
        }

        [Fact]
        public void PickingACategoryWaitsForTheStoreThenListsItsItemsWithTheStorePrices()
        {
            // The store answers in the frame after the tap, within the tap's own frames; the waiting
            // dialog goes with the price fetch.
            var run = Shop().Do(Category(0));
            Assert.Contains("CheckTier -> EpisodeList", run.Log.ToString());
            Assert.False(Shown(Dialogs + "Dialog_dia_3000"));
            // The product list holds this category's two paid products in this order.
            Assert.Equal(new[] { "com.example.game.haruto_ep02", "com.example.game.haruto_fullpack" },
                Singleton<Purchase.Purchaser>.Ins.CurrentProductList.Select(p => p.ProductID));
            // By Order: the full pack on sale, the free first episode owned, the second for sale.
            Assert.Equal("フルパック", Text(Item(0) + "TitleText/Text"));
            Assert.Equal("¥480", Text(Item(0) + "Yen000Text/Text"));
            Assert.True(Shown(Item(0) + "SaleObj") && Shown(Item(0) + "PriceDownObj"));
            // The owned item shows its bought ribbon and has no price.
            Assert.True(Shown(Item(1) + "BuyRibbon") && !Shown(Item(1) + "Yen000Text"));
            Assert.Equal("¥480", Text(Item(2) + "Yen000Text/Text"));
            Assert.Equal("彼との物語の続き。", Text(Item(2) + "InfoText/Text"));
        }

        [Fact]
        public void TheVisitTabsListTheirOwnVisitsAndAnEmptyOneShowsTheLockedItem()
        {
            var run = Shop().Do(Category(1), "frames 5");
            // The extended visit is listed only once its visit has been played.
            Assert.True(Shown(List + "LockedItem"));
            run.Do(Tab(1), "frames 5");
            Assert.False(Shown(List + "LockedItem"));
            Assert.Equal("メモリアル面会 1", Text(Item(0) + "TitleText/Text"));
            // The memorial tab lists a single visit.
            Assert.False(Shown(Item(1)));
            run.Do(Tab(2), "frames 5");
            Assert.Equal("スペシャル面会 1", Text(Item(0) + "TitleText/Text"));
            Assert.Equal("¥480", Text(Item(0) + "Yen000Text/Text"));
            run.Do(Back, "frames 5");
            // Back leaves the visit list for the top panel.
            Assert.Contains("VisitationList -> Top", run.Log.ToString());
        }

        [Fact]
        public void BuyingAnItemEndsUnpaidAndItStaysUnboughtAfterARestart()
        {
            var run = Shop().Do(Category(0), "frames 5");
            // The free episode is owned: its tap does nothing.
            run.Do("tap " + Item(1) + "Button", "frames 5");
            // The owned item's tap opens no info panel.
            Assert.False(Shown(Info));
            run.Do("tap " + Item(2) + "Button", "frames 5");
            Assert.Equal("エピソード2", Text(Info + "Title"));
            Assert.Equal("彼との物語の続き。", Text(Info + "Info"));
            run.Do("tap " + Info + "Button/BuyButton", "frames 5");
            Assert.True(Shown(Dialogs + "Dialog_dia_0004"));
            Assert.True(Shown(Info + "Button/BuyButton"));
            // Buying ends in dia_0004; the info panel stays with its buy button, and the item is
            // not bought.
            Assert.False(Singleton<ShopItemMan>.Ins.IsBuy("shop1_ep02"));
            run.Do(Press("dia_0004"), Back, "frames 5");
            // Back from the info returns to the episode list.
            Assert.Contains("EpisodeInfo -> EpisodeList", run.Log.ToString());

            new Run(run.SavePath).Boot().Do("frames 300", "send Title/Canvas OnContinue", "frames 120",
                "tap MainMenu/MainMenuSystem/Menu/Btn_Shop", "frames 10", Category(0), "frames 5");
            Assert.Equal("¥480", Text(Item(2) + "Yen000Text/Text"));
            // After a restart with Continue, the item still shows its price and is still not
            // bought.
            Assert.False(Singleton<ShopItemMan>.Ins.IsBuy("shop1_ep02"));
        }

        [Fact]
        public void BackFromAnItemsInfoReturnsToTheListAtItsScrollPosition()
        {
            var run = Shop().Do(Category(3), "frames 5", "drag " + List + "BannerList 0 100", "frames 120");
            float position = Host.Find(List + "BannerList").GetComponent<ScrollRect>().verticalNormalizedPosition;
            // verticalNormalizedPosition is 1 at the top, so the drag plus 120 frames must have
            // moved the list.
            Assert.NotEqual(1f, position);
            run.Do("tap " + Item(0) + "Button", "frames 5", Back, "frames 5");
            // Opening and leaving the info restores the exact position.
            Assert.Equal(position, Host.Find(List + "BannerList").GetComponent<ScrollRect>().verticalNormalizedPosition);
        }

        [Fact]
        public void OpeningAnItemsInfoClearsItsNewMarkAndTheCategorysOnceNoneIsLeft()
        {
            // The phone list holds one call for sale: the free call and the call sold with a visit stay out.
            var run = Shop().Do(Category(3), "frames 5");
            Assert.Equal("朝の電話", Text(Item(0) + "TitleText/Text"));
            Assert.False(Shown(Item(1)));
            // The first item's new mark is on before its info is opened.
            Assert.True(Host.Find(Item(0) + "NewImage").GetComponent<Image>().enabled);
            run.Do("tap " + Item(0) + "Button", "frames 5", Back, "frames 5");
            // One visit to the info clears that item's mark.
            Assert.False(Host.Find(Item(0) + "NewImage").GetComponent<Image>().enabled);
            run.Do(Back, "frames 5");
            Assert.False(Shown(Top + "Button03/Image00"));
            // With no new item left, the phone category loses its mark, while the category beside
            // it keeps its own.
            Assert.True(Shown(Top + "Button02/Image00"));
        }

        [Fact]
        public void ALockedMemorialVisitAsksFirstAndOneWhoseTopicIsDoneOpensAtOnce()
        {
            var run = Shop().Do(Category(1), "frames 5", Tab(1), "frames 5", "tap " + Item(0) + "Button", "frames 5");
            // The locked memorial visit asks dia_1400 before any info opens.
            Assert.True(Shown(Dialogs + "Dialog_dia_1400"));
            run.Do(Press("dia_1400", 1), "frames 5");
            // Button 1 declines, and no info opens.
            Assert.False(Shown(Info));
            run.Do("tap " + Item(0) + "Button", "frames 5", Press("dia_1400", 0), "frames 5");
            // Button 0 goes on to the info.
            Assert.Equal("メモリアル面会 1", Text(Info + "Title"));
            // Back keeps the tab the item was picked from.
            run.Do(Back, "frames 5");
            Assert.Equal("メモリアル面会 1", Text(Item(0) + "TitleText/Text"));

            // Marks the topic complete in place, so the next tap skips the question.
            Singleton<TopicMan>.Ins.TopicFlags[4]["tp4001"] = TopicMan.TopicState.Complete;
            run.Do("tap " + Item(0) + "Button", "frames 5");
            Assert.False(Shown(Dialogs + "Dialog_dia_1400"));
            Assert.True(Shown(Info));
        }

        [Fact]
        public void WithTheStoreNotConnectedTheShopOffersToQuitOrGoOnWithTheFreeItemsOnly()
        {
            var run = Shop();
            // The store connection is gone (the stand-in store itself always connects).
            typeof(Purchase.Purchaser).GetField("_Controller", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Singleton<Purchase.Purchaser>.Ins, null);
            run.Do(Category(0), "frames 5");
            Assert.True(Shown(Dialogs + "Dialog_dia_4000"));
            // The not-connected dialog dia_4000 comes up, and dia_3000 does not.
            Assert.False(Shown(Dialogs + "Dialog_dia_3000"));
            run.Do(Press("dia_4000", 1), "frames 5");
            Assert.Equal("エピソード1", Text(Item(0) + "TitleText/Text"));
            // Button 1 goes on with the free first episode alone.
            Assert.False(Shown(Item(1)));

            run.Do(Back, "frames 5", Category(0), "frames 5", Press("dia_4000", 0));
            // Button 0 asks the game to quit.
            Assert.True(Host.QuitRequested);
        }

        [Fact]
        public void WithoutScenarioProgressOnlyOwnedItemsAreListedAndAnExtendedVisitComesWithItsVisit()
        {
            var run = Shop();
            var scenario = SaveDataManager.I.GetSaveData<Save.Scenario>();
            scenario.ScenarioID = string.Empty;
            // An empty scenario ID is written back through SetSaveData before the shop reads it.
            SaveDataManager.I.SetSaveData(scenario);
            run.Do(Category(0), "frames 5");
            Assert.Equal("エピソード1", Text(Item(0) + "TitleText/Text"));
            // Only the owned first episode is listed.
            Assert.False(Shown(Item(1)));
            run.Do(Back, "frames 5", Category(3), "frames 5");
            // The phone category has nothing to list and shows the locked item.
            Assert.True(Shown(List + "LockedItem"));

            var gallery = SaveDataManager.I.GetSaveData<Save.GalleryData>();
            gallery.GetCharacterInfo().VisitFlag["menkai1_ID_0101"] = true;
            SaveDataManager.I.SetSaveData(gallery);
            run.Do(Back, "frames 5", Category(1), "frames 5");
            // Once its visit is flagged as played, the extended visit appears in the visit
            // category.
            Assert.Equal("延長面会 1", Text(Item(0) + "TitleText/Text"));
        }
    }
}
