/*
 * Drives the whole game through the player's commands and checks the results on scene objects,
 * PlayerPrefs, the engine log and the page texture. Most tests start with Player.Start on the
 * test's own folder. Those that must act between building and starting the main scene use Boot
 * instead, then run frames or seconds themselves. Tests that tap the page first call DrawArt, so
 * the picture is a known square of lines with a half transparent strip, and the texel positions in
 * the assertions refer to that art.
 */
using System;
using System.IO;
using System.Linq;
using Soomla.Store;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// One test for each thing the game does, driven through the start with the player's commands.
    /// </summary>
    public class JobTests : GameTest
    {
        /// <summary>
        /// Items are the panel's direct children in hierarchy order, so index 0 is the first
        /// picture listed.
        /// </summary>
        static GameObject[] Items(string panel)
        {
            return Find(panel).transform.Cast<Transform>().Select(t => t.gameObject).ToArray();
        }

        /// <summary>
        /// An item counts as locked while its lock image is itself active, whatever the state of
        /// its parents.
        /// </summary>
        static bool Locked(GameObject item)
        {
            return item.transform.FindChild("Panel/LockImage").gameObject.activeSelf;
        }

        static Texture2D Thumb(GameObject item)
        {
            return item.transform.FindChild("Panel/Image").GetComponent<Image>().sprite.texture;
        }

        static Color History(int slot)
        {
            return Find("History" + slot).transform.FindChild("Color").GetComponent<Image>().color;
        }

        /// <summary>
        /// Images are stored as Base64 text under the key. LoadImage replaces the 1 by 1 size with
        /// the stored image's own size.
        /// </summary>
        static Texture2D Saved(string key)
        {
            var tex = new Texture2D(1, 1);
            tex.LoadImage(Convert.FromBase64String(PlayerPrefs.GetString(key)));
            return tex;
        }

        [Fact]
        public void StartShowsTheSplashThenTheMainSceneWithStoreAndAnalytics()
        {
            // Prices are static and survive earlier tests, so clearing them makes the price
            // assertion depend on this start alone.
            TALTADORInAppPurchase.ProductsPrices.Clear();
            Scenes.Register();
            EngineHost.Start(m_Folder, "splash");
            // Six frames are one short of the seven after which Boot finds the main scene built,
            // so Library must not exist yet. Two more frames reach the started main scene, with
            // prices and analytics.
            EngineHost.RunFrames(6);
            Assert.DoesNotContain(EngineHost.Objects, o => o.name == "Library");
            EngineHost.RunFrames(2);
            Assert.Equal("$2.99", TALTADORInAppPurchase.ProductsPrices["unlock.all.packs"]);
            Assert.True(Logged("StartSession"));
            Do("quit");
            Assert.True(EngineHost.QuitRequested);
            Assert.True(Logged("StopSession"));
        }

        [Fact]
        public void FirstLaunchMakesEveryThumbnailBehindTheWaitingScreenAndTheSecondNone()
        {
            Boot();
            // After Boot and 20 frames the first launch is still making thumbnails behind the
            // waiting screen, and one more second lets it finish.
            EngineHost.RunFrames(20);
            Assert.True(Active("WaitingScreen"));
            EngineHost.RunSeconds(1);
            Assert.False(Active("WaitingScreen"));
            Assert.True(Find("Leaf5").activeSelf);
            // Thumbnails are stored under the collection and picture names plus _Thumb, at 256
            // pixels.
            Assert.Equal(256, Saved("Standard_S1_Thumb").height);
            Assert.Equal(256, Saved("Christmas_C6_Thumb").width);
            // Booting again on the same folder finds the thumbnails already stored, so the waiting
            // screen does not show.
            Boot();
            EngineHost.RunFrames(20);
            Assert.False(Active("WaitingScreen"));
        }

        [Fact]
        public void CollectionsListSixThumbnailsLockedOutsideStandard()
        {
            Player.Start(m_Folder);
            Do("click Robots");
            // All six Robots items must be locked and already carry 256-wide thumbnails.
            Assert.Equal(6, Items("PreviewScrollPanel").Count(item => Locked(item) && Thumb(item).width == 256));
            Do("back", "click Standard");
            Assert.Equal(new[] { "S1", "S2", "S3", "S4", "S5", "S6" }, Items("PreviewScrollPanel").Where(item => !Locked(item)).Select(item => item.name));
        }

        [Fact]
        public void OpeningAPictureEditsItAndALockedOneOffersItsPrices()
        {
            Player.Start(m_Folder);
            // The size is changed beforehand so the check after opening shows that the picture
            // resets the camera to 5.
            Camera.main.orthographicSize = 3;
            Do("click Standard", "click S1");
            Assert.True(Active("PaintingPanel"));
            Assert.False(Active("MainUI"));
            Assert.Equal(5, Camera.main.orthographicSize);
            Assert.Equal(512, Get<Renderer>("Page").material.mainTexture.width);
            Assert.True(Logged("StartColoring, S1"));
            // A locked Robots picture opens the purchase panel instead of the page, showing the
            // pack price and the all-packs price.
            Do("click Home", "back", "click Robots", "click R1");
            Assert.True(Active("PurchaseImagePanel"));
            Assert.False(Active("PaintingPanel"));
            Assert.Equal("$0.99", Get<Text>("UnlockGroupPrice").text);
            Assert.Equal("$2.99", Get<Text>("UnlockAllGroupsPrice").text);
        }

        [Fact]
        public void TapFillsTheShapeInsideTheLinesAndUndoGivesItBack()
        {
            DrawArt("Standard", "S1");
            Player.Start(m_Folder);
            // The tap at (400, 640) lands inside the square. Red is the colour in use at start:
            // the palette test shows red in slot 2 once blue is picked.
            Do("click Standard", "click S1", "tap 400 640");
            Assert.Equal(new Color32(255, 0, 0, 255), Page(256, 256));
            // The square's left line covers columns 128 to 131, so texel 129 stays black. Texel
            // (256, 50) is outside the square and keeps alpha 0.
            Assert.Equal(new Color32(0, 0, 0, 255), Page(129, 256));
            Assert.Equal(0, Page(256, 50).a);
            Do("click Undo");
            Assert.Equal(0, Page(256, 256).a);
        }

        [Fact]
        public void TapsOnLinesBandsHalfTransparentPixelsOrUnderAPanelFillNothing()
        {
            DrawArt("Standard", "S1");
            Player.Start(m_Folder);
            Do("click Standard", "click S1");
            // Each tap matches one case of the test's name: a line, the half transparent strip,
            // the page under the open colour panel, and, zoomed in by 2, the screen's edge bands.
            // None may paint red.
            Do("tap 210 640", "tap 61 640", "click ColorsButton", "tap 400 640", "click ColorsButton", "pinch 2", "tap 400 50", "tap 400 1200");
            var tex = (Texture2D)Get<Renderer>("Page").material.mainTexture;
            Assert.DoesNotContain(tex.GetPixels32(), c => c.r == 255);
            // With the same zoom, this tap reaches the page outside the square. That area fills,
            // as texel (256, 76) shows, since it is transparent and right of the strip.
            Do("tap 400 100");
            Assert.Equal(255, Page(256, 76).r);
        }

        [Fact]
        public void PaletteColourFillsAndHistoryShiftsOrSwaps()
        {
            DrawArt("Standard", "S1");
            Player.Start(m_Folder);
            Do("click Standard", "click S1", "click ColorsButton", "click Blue");
            // Picking a colour closes the panel and pushes blue into slot 1, shifting red and
            // green down one slot each.
            Assert.False(Active("ColorsPanel"));
            Assert.Equal(new Color(0, 0, 1), History(1));
            Assert.Equal(Color.red, History(2));
            Assert.Equal(new Color(0, 1, 0), History(3));
            Do("tap 400 640");
            Assert.Equal(new Color32(0, 0, 255, 255), Page(256, 256));
            // Choosing slot 3 swaps it with slot 1 instead of shifting, so green and blue trade
            // places and red keeps slot 2. The tap then fills below the square, as texel (256, 29)
            // shows.
            Do("click History3", "tap 400 300");
            Assert.Equal(new Color(0, 1, 0), History(1));
            Assert.Equal(Color.red, History(2));
            Assert.Equal(new Color(0, 0, 1), History(3));
            Assert.Equal(new Color32(0, 255, 0, 255), Page(256, 29));
        }

        [Fact]
        public void PinchZoomsWithinItsBoundsAndNotUnderAPanel()
        {
            Player.Start(m_Folder);
            Do("click Standard", "click S1", "pinch 2");
            // The asserted sizes fit division by the pinch factor within bounds of 1 and 5. 5 / 2
            // = 2.5; 2.5 / 10 = 0.25 is raised to 1; 1 / 0.1 = 10 is cut to 5.
            Assert.Equal(2.5f, Camera.main.orthographicSize);
            Do("pinch 10");
            Assert.Equal(1f, Camera.main.orthographicSize);
            // The camera is moved off centre before zooming fully out, to check that reaching the
            // full size brings x back to 0.
            Camera.main.transform.position = new Vector3(1, 1, -10);
            Do("pinch 0.1");
            Assert.Equal(5f, Camera.main.orthographicSize);
            Assert.Equal(0f, Camera.main.transform.position.x);
            // With the colour panel open the pinch is ignored and the size stays 5.
            Do("click ColorsButton", "pinch 2");
            Assert.Equal(5f, Camera.main.orthographicSize);
        }

        [Fact]
        public void ResetAsksAndGivesTheArtBack()
        {
            DrawArt("Standard", "S1");
            Player.Start(m_Folder);
            Do("click Standard", "click S1", "tap 400 640", "click Reset");
            Assert.True(Active("ResetPanel"));
            // Answering no only closes the prompt, so the red fill stays; yes gives back the art's
            // transparent pixels.
            Do("click ResetNo");
            Assert.False(Active("ResetPanel"));
            Assert.Equal(255, Page(256, 256).r);
            Do("click Reset", "click ResetYes");
            Assert.False(Active("ResetPanel"));
            Assert.Equal(0, Page(256, 256).a);
        }

        [Fact]
        public void LeavingSavesThePictureAndItsThumbnailWhichReopenAfterARestart()
        {
            DrawArt("Standard", "S1");
            Player.Start(m_Folder);
            // Going back saves the edit: a Modified flag of 1, the full picture under Standard_S1,
            // and a new thumbnail in which texel 256 of the page becomes 128.
            Do("click Standard", "click S1", "tap 400 640", "back");
            Assert.True(Active("MainUI"));
            Assert.Equal(1, PlayerPrefs.GetInt("Standard_S1_Modified"));
            Assert.Equal(255, Pixel(Saved("Standard_S1"), 256, 256).r);
            Assert.Equal(255, Pixel(Thumb(Items("PreviewScrollPanel")[0]), 128, 128).r);
            // Starting again on the same folder must reopen the picture with its saved fill.
            Player.Start(m_Folder);
            Do("click Standard", "click S1");
            Assert.Equal(255, Page(256, 256).r);
        }

        [Fact]
        public void MyWorkListsSavedPicturesAndEditsThemInPlace()
        {
            DrawArt("Standard", "S1");
            Player.Start(m_Folder);
            Do("click Standard", "click S1", "tap 400 640", "click Home", "click MyWorkToggle");
            var item = Items("MyWorkScrollPanel").Single();
            // The single listed item's sprite is named after its Modified key.
            Assert.Equal("Standard_S1_Modified", item.transform.FindChild("Panel/Image").GetComponent<Image>().sprite.name);
            Do("click S1");
            Assert.Equal(255, Page(256, 256).r);
            Do("tap 400 300", "click Home");
            // Going Home from a picture opened through My Work saves it too. Page row 29 maps to
            // row 14 of the half-size thumbnail, as 29 / 2 = 14.5.
            Assert.Equal(255, Pixel(Saved("Standard_S1"), 256, 29).r);
            Assert.Equal(255, Pixel(Thumb(Items("MyWorkScrollPanel").Single()), 128, 14).r);
        }

        [Fact]
        public void ShareWritesAnOpaqueJpegAndSendsIt()
        {
            Player.Start(m_Folder);
            byte[] shared = null;
            System.Action<string> read = path => shared = File.ReadAllBytes(path);
            // The share event is static, so the handler is removed in finally to keep it from
            // reaching later tests even if a command throws.
            TALTADORFillHandler.OnShareFile += read;
            try
            {
                Do("click Standard", "click S1", "click Share");
            }
            finally
            {
                TALTADORFillHandler.OnShareFile -= read;
            }
            var jpg = new Texture2D(1, 1);
            Assert.True(jpg.LoadImage(shared));
            // The shared JPEG must come out white enough at (10, 10) for red and blue to exceed
            // 250, a bound that allows for JPEG's loss.
            Assert.True(Pixel(jpg, 10, 10).b > 250 && Pixel(jpg, 10, 10).r > 250);
            Assert.True(Logged("startActivity"));
            Assert.True(Logged("ShareImage, S1"));
        }

        [Fact]
        public void UnpaidPurchasesReachTheStoreAndUnlockNothing()
        {
            Player.Start(m_Folder);
            Do("click Robots", "click R1", "click BuyPack", "click R1", "click BuyAll", "click RemoveAds");
            Do("back", "click Standard", "click S1", "click ColorsButton", "click Lock2", "click BuyPalette");
            // Three purchases from the Robots purchase panel and the palette purchase make four
            // store requests, each logged as unpaid.
            Assert.Equal(4, EngineHost.Log.Count(line => line.Contains("nothing was paid")));
            Assert.Equal(0, PlayerPrefs.GetInt("R1_Unlocked") + PlayerPrefs.GetInt("NoAds") + PlayerPrefs.GetInt("colors.palette"));
            // The palette lock stays in place as well.
            Assert.True(Find("Lock2").activeSelf);
        }

        [Theory]
        [InlineData("robots.pack", "click Robots|click R1|click BuyPack", "R6_Unlocked", "M1_Unlocked")]
        [InlineData("unlock.all.packs", "click Robots|click R1|click BuyAll", "C6_Unlocked", "colors.palette")]
        [InlineData("colors.palette", "click Standard|click S1|click ColorsButton|click Lock3|click BuyPalette", "colors.palette", "R1_Unlocked")]
        [InlineData("Remove.Ads", "click RemoveAds", "NoAds", "R1_Unlocked")]
        public void PaidPurchaseIsFulfilled(string product, string commands, string unlocked, string untouched)
        {
            Player.Start(m_Folder);
            // Marking the product paid before the commands lets its purchase succeed. The command
            // string is split on |, so the first row runs three commands.
            SoomlaStore.MarkPaid(product);
            Do(commands.Split('|'));
            // Fulfilment stores 99 under the product's key, while a key of a product not bought
            // stays 0. Only the palette purchase hides Lock2, even when it was bought through
            // Lock3.
            Assert.Equal(99, PlayerPrefs.GetInt(unlocked));
            Assert.Equal(0, PlayerPrefs.GetInt(untouched));
            Assert.Equal(product != "colors.palette", Find("Lock2").activeSelf);
        }

        [Fact]
        public void RestoreGivesBackEveryOwnedProduct()
        {
            Boot();
            // Boot stops before the main scene starts, so these products are already owned when it
            // starts and restores them. M1 belongs to no owned pack and stays locked.
            SoomlaStore.MarkPaid("colors.palette");
            SoomlaStore.MarkPaid("robots.pack");
            SoomlaStore.MarkPaid("christmas.pack");
            EngineHost.RunSeconds(1);
            Assert.Equal(99, PlayerPrefs.GetInt("colors.palette"));
            Assert.Equal(99, PlayerPrefs.GetInt("R1_Unlocked"));
            Assert.Equal(99, PlayerPrefs.GetInt("C6_Unlocked"));
            Assert.Equal(0, PlayerPrefs.GetInt("M1_Unlocked"));
            Assert.False(Find("Lock3").activeSelf);
        }

        [Fact]
        public void RewardedVideoUnlocksAPictureOrOnePaletteForGood()
        {
            Player.Start(m_Folder);
            Do("click Robots", "click R1", "click WatchVideo");
            // The video unlocks only the picture it was offered for, and the next item stays
            // locked.
            Assert.False(Locked(Items("PreviewScrollPanel")[0]));
            Assert.True(Locked(Items("PreviewScrollPanel")[1]));
            Assert.True(Logged("UnlockImageWithVideo, R1"));
            Do("click R1", "click ColorsButton", "click Lock2", "click WatchVideoPalette");
            Assert.True(Active("PaintingPanel"));
            Assert.True(Logged("UnlockPaletteWithVideo, ColorPanelHolder2"));
            // After a restart Lock2 stays off while Lock3 stays on, so the video stored one
            // palette only.
            Player.Start(m_Folder);
            Assert.False(Find("Lock2").activeSelf);
            Assert.True(Find("Lock3").activeSelf);
        }

        [Fact]
        public void BackClosesTheTopmostLayerThenTogglesTheExitPrompt()
        {
            Player.Start(m_Folder);
            // Back with nothing open shows the exit prompt, and back again hides it.
            Do("back");
            Assert.True(Active("ExitPanel"));
            Do("back", "click InfoToggle", "click MoreApps");
            Assert.False(Active("ExitPanel"));
            Assert.True(Active("InfoPanel") && !Active("CollectionsPanel"));
            Assert.True(Logged("OpenURL: https://"));
            // Back from Info returns to the Library tab and its collections.
            Do("back");
            Assert.True(Get<Toggle>("LibraryToggle").isOn && Active("CollectionsPanel") && !Active("InfoPanel"));
            Do("click MyWorkToggle");
            Assert.True(Active("MyWorkPanel") && !Active("CollectionsPanel"));
            // Back leaves My Work so that Robots can be opened. Back on the purchase panel then
            // returns to the preview list.
            Do("back", "click Robots", "click R1", "back");
            Assert.True(Active("PreviewPanel") && !Active("PurchaseImagePanel") && !Active("MyWorkPanel"));
            Do("back");
            Assert.True(Active("CollectionsPanel") && !Active("PreviewPanel"));
            // Back closes the colour panel before it closes the page.
            Do("click Standard", "click S1", "click ColorsButton", "back");
            Assert.True(Active("PaintingPanel") && !Active("ColorsPanel"));
            Do("back");
            Assert.True(Active("PreviewPanel") && !Active("PaintingPanel"));
            // From the previews, back returns to the collections, back again opens the exit
            // prompt, and yes quits.
            Do("back", "back", "click ExitYes");
            Assert.True(EngineHost.QuitRequested);
        }

        [Fact]
        public void CatalogueVersionIsStoredAndUnreadableXmlKeepsIt()
        {
            Player.Start(m_Folder);
            Assert.Equal("1.2", PlayerPrefs.GetString("XMLVersionNumber"));
            string bad = Path.Combine(m_Folder, "bad.xml");
            // The XML is cut off inside an element, so it cannot be read.
            File.WriteAllText(bad, "<TALTADORImageGroups><VersionNumber>2");
            Boot();
            // The link is set after Boot, before the main scene starts, so the downloader reads
            // this file.
            Get<TALTADORDownloader>("Downloader").XmlLink = bad;
            EngineHost.RunSeconds(1);
            Assert.True(Logged("error in XML document"));
            // The version stored by the first start is kept.
            Assert.Equal("1.2", PlayerPrefs.GetString("XMLVersionNumber"));
        }

        [Fact]
        public void InHouseAdShowsAnotherAppsPortraitImageAndOpensItsLink()
        {
            Player.Start(m_Folder);
            var tex = Get<Image>("AdImage").sprite.texture;
            Assert.True(tex.height > tex.width && tex.height != 6);
            Do("click AdImage");
            // A click hides the ad and opens the other app's store page.
            Assert.False(Active("AdImage"));
            Assert.True(Logged("OpenURL: https://play.google.com/store/apps/details?id=com.example.p"));
        }

        [Fact]
        public void AdListOfThisAppAloneShowsNoAdAndAWideScreenTheLandscapeImage()
        {
            string own = Path.Combine(m_Folder, "own.xml");
            // The test folder is only made once the engine starts, so it is created here to hold
            // the ad list first.
            Directory.CreateDirectory(m_Folder);
            File.WriteAllText(own, "<TALTADORInHouseAdXmlData><m_Ads><TALTADORInHouseAdData><AppName>" + Scenes.AppName + "</AppName><ImageURLPortrait>server/ad2_portrait.png</ImageURLPortrait></TALTADORInHouseAdData></m_Ads></TALTADORInHouseAdXmlData>");
            Boot();
            Get<TALTADORInHouseAd>("InHouseAd").XmlURL = own;
            EngineHost.RunSeconds(1);
            // With only this app in the list there is nothing to advertise, so the ad stays
            // hidden.
            Assert.False(Find("AdImage").activeSelf);
            Boot();
            // The second boot keeps the default ad list, and a screen wider than it is tall makes
            // it pick the landscape image.
            EngineHost.SetScreen(1280, 800);
            EngineHost.RunSeconds(1);
            var tex = Get<Image>("AdImage").sprite.texture;
            Assert.True(tex.width > tex.height);
        }

        [Fact]
        public void CollectionsCarouselSnapsToTheNextPageAndBack()
        {
            Player.Start(m_Folder);
            Do("drag CollectionsPanel -300", "wait 1");
            // A 300 drag to the left snaps one page on, to 0.2; the assertions compare to 2
            // decimals.
            Assert.Equal(0.2f, Get<ScrollRect>("CollectionsPanel").horizontalNormalizedPosition, 2);
            Do("drag CollectionsPanel 300", "wait 1");
            Assert.Equal(0f, Get<ScrollRect>("CollectionsPanel").horizontalNormalizedPosition, 2);
            // A drag far past the end stops at the last page, 1.
            Do("drag CollectionsPanel -4400", "wait 1");
            Assert.Equal(1f, Get<ScrollRect>("CollectionsPanel").horizontalNormalizedPosition, 2);
        }
    }
}
