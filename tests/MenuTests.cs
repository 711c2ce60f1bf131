/*
 * Drives the main menu through host command lines and checks what it shows: picture groups and
 * tabs, submenus, the start-up shop, free and locked pictures, photo import with its busy overlay,
 * and settings. Tests that call Start twice boot again over the same Data folder, so the second
 * boot sees what the first saved. Results are read from Host.Dump text, GameObject.Find and the
 * game's static fields.
 */
using System.Linq;
using System.Text.RegularExpressions;
using cymerel;
using cymerel.ui.mainmenu;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void GroupsShowSizedPicturesLockTheThirdAndHighlightTheReleasedTab()
    {
        Start();
        var main = Host.Dump("main");
        Assert.Equal(2, main.Split('\n').Count(l => l.Contains("\"110*82\"")));
        Assert.Contains("\"90*67\"", main);
        Assert.Contains("\"75*56\"", main);
        Assert.Equal(2, main.Split('\n').Count(l => l.Trim() == "dollar"));
        // Two pictures carry a dollar line, each straight after a white 75*56 size label in the
        // dump.
        Assert.Equal(2, Regex.Matches(main, "\"75\\*56\" #FFFFFFFF\n *dollar").Count);

        Run("snap groups 1");
        var names = Host.Dump("grid");
        Assert.Contains("\"group1\" #808080FF", names);
        Assert.Contains("\"group2\" #FFFFFFFF", names);
    }

    [Fact]
    public void SubmenusSwitchItemsTitleTopButtonsAndBottomColours()
    {
        Start();
        Assert.True(Shown("btnShop"));
        Run("click btnImport");
        Assert.True(Shown("userpic"));
        Assert.False(Shown("main"));
        Assert.Equal("Import", Find<TextMeshProUGUI>("title").text);
        Assert.True(Shown("btnPick"));
        Assert.False(Shown("btnShop"));
        Assert.Equal(Find<MainMenuUI>("MainMenuUI(Clone)").buttonActive, Find<Image>("btnImport").color);
        Assert.Equal(Find<MainMenuUI>("MainMenuUI(Clone)").buttonPassive, Find<Image>("btnMain").color);

        Run("click btnAlbum");
        Assert.Equal("My Works", Find<TextMeshProUGUI>("title").text);
        Assert.True(Shown("album"));
        Assert.True(Shown("btnShop"));
        Assert.False(Shown("btnPick"));
    }

    [Fact]
    public void StartUpShopOpensOnTheFirstStartOnly()
    {
        Start(closeShop: false);
        Assert.True(Shown("ShopUI(Clone)"));
        // This boot uses the same Data folder as the first, so the state the first boot saved
        // keeps the shop closed.
        Start(closeShop: false);
        Assert.False(Shown("ShopUI(Clone)"));
    }

    [Fact]
    public void FreePictureOpensInTheMainSceneAndStitchesWithQ()
    {
        Start();
        Open(1);
        Assert.Equal("group1-p2", Field.pictureToStich.filename);
        Assert.Equal(8, Field.PictureSizeX);
        Assert.Empty(MNPopup.Open);

        Choose(1);
        // Holding Q for 0.1 s with the mouse over cell (3,2) stitches it in colour 1. pixels is
        // indexed [y, x], so [2,3] is that cell and its left neighbour [2,2] stays 0.
        Run("mouse " + ScreenOf(3, 2), "key Q 0.1");
        Assert.Equal(1, Field.pixels[2, 3].currentColor);
        Assert.Equal(0, Field.pixels[2, 2].currentColor);
        Assert.Equal(47, Field.Instance.CountUnstitchedCells());
        var screen = Host.Dump();
        Assert.Equal(48, Regex.Matches(screen, "^cell\\(Clone\\)", RegexOptions.Multiline).Count);
        // Positions are x and y times cellSize, 0.64 by these sums. The stitched cell (3,2) at
        // 1.92,1.28 loses its letter, while (2,2) at 1.28,1.28 still shows 1.
        Assert.Contains("at 1.92,1.28\n  letter \"\"", screen);
        Assert.Contains("at 1.28,1.28\n  letter \"1\"", screen);
    }

    [Fact]
    public void LockedPictureExplainsOnceThenPlaysTheVideoThenOpens()
    {
        Start(device: true);
        Run("click image 2");
        Assert.Single(MNPopup.Open);
        Run("popup Ok", "wait 0.5");
        Assert.Contains("[Ads] rewarded video shown", Printed());
        Assert.Equal("group1-p3", Field.pictureToStich.filename);

        Start(device: true);
        // The second boot reuses Data, so the explanation is not shown again and the picture opens
        // at once.
        Run("click image 2", "wait 0.5");
        Assert.Empty(MNPopup.Open);
        Assert.True(Shown("Field"));
    }

    [Fact]
    public void LockedPictureWithoutAVideoSaysItIsNotReady()
    {
        Start();
        // Without device: true no video is ready, so Ok brings a not-ready message, and that
        // message's Ok closes it without opening the field.
        Run("click image 2", "popup Ok");
        Assert.Contains("Video ads is not ready yet", Printed());
        Run("popup Ok", "wait 0.5");
        Assert.False(Shown("Field"));
    }

    [Fact]
    public void ImportScalesToTheLongerSideCountsColoursRotatesAndStitches()
    {
        Start();
        Run("click btnImport", "click btnPick");
        Assert.Equal("150 x 200", Find<TextMeshProUGUI>("size").text);
        // The size slider sets the longer side to 110: 200 becomes 110, and 150 becomes 150 * 110
        // / 200 = 82.5, shown as 82.
        Run("slide sizeSlider 2");
        Assert.Equal("82 x 110", Find<TextMeshProUGUI>("size").text);
        Assert.Equal(new Rect(0, 0, 82, 110), Find<Image>("target").sprite.rect);
        Assert.Equal("8", Find<TextMeshProUGUI>("colors").text);
        Run("slide colorsSlider 4");
        Assert.Equal("32", Find<TextMeshProUGUI>("colors").text);

        // After the -90 degree turn, the stitched picture swaps its sides to 110 wide and 82 high.
        Run("click btnRotate");
        Assert.Equal(-90, Find<Transform>("target").eulerAngles.z);
        Run("click btnStitch", "wait 0.2");
        Assert.Equal(32, Field.pictureToStich.colors);
        Assert.Equal((110, 82), (Field.PictureSizeX, Field.PictureSizeY));
        Assert.Equal(1, PlayerInfo.Inventory.Get("pickphotoleft"));
    }

    [Fact]
    public void PhotoImportShowsTheBusyOverlayWhileLoading()
    {
        var shown = new System.Collections.Generic.List<bool>();
        // Subscribing before Start catches both activations. The handler is removed before the
        // asserts so that the static event does not carry this list into later tests.
        Singleton<WorkInProgressGearUI>.OnActivated += shown.Add;
        Start(device: true);
        Run("photo " + Photo(400, 300), "click btnImport", "click btnPick");
        Singleton<WorkInProgressGearUI>.OnActivated -= shown.Add;
        Assert.Equal(new[] { true, false }, shown);
        Assert.False(Shown("instruction"));
        // 400 x 300 scales its longer side to 200, giving 200 x 150; the 300 x 400 photo below
        // gives 150 x 200.
        Assert.Equal("200 x 150", Find<TextMeshProUGUI>("size").text);
        Run("wait 0.1");
        Assert.False(Shown("BlackScreen"));

        Run("photo " + Photo(300, 400), "click btnPick");
        Assert.Equal("150 x 200", Find<TextMeshProUGUI>("size").text);
        Assert.Equal(new Rect(0, 0, 150, 200), Find<Image>("target").sprite.rect);
    }

    [Fact]
    public void FailedPhotoLoadClosesTheOverlayAndALaterPhotoLoads()
    {
        Start(device: true);
        var notAPicture = System.IO.Path.Combine(Data, "x.png");
        System.IO.File.WriteAllText(notAPicture, "not a picture");
        // Plain text under a .png name fails to decode, yet the overlay and black screen must be
        // gone 0.1 s later.
        Run("photo " + notAPicture, "click btnImport", "click btnPick", "wait 0.1");
        Assert.False(Shown("WorkInProgressGearUI(Clone)"));
        Assert.False(Shown("BlackScreen"));

        Run("photo " + Photo(400, 300), "click btnPick", "wait 0.1");
        Assert.Equal("200 x 150", Find<TextMeshProUGUI>("size").text);
        Assert.False(Shown("WorkInProgressGearUI(Clone)"));
        Assert.False(Shown("BlackScreen"));
    }

    [Fact]
    public void SettingsButtonOpensANewCopyBehindTheBlackScreen()
    {
        Start();
        Run("click btnSettings");
        Assert.True(Shown("BlackScreen"));
        Assert.Equal("SettingsUI(Clone)", GameObject.Find("Canvas UI").transform.GetChild(GameObject.Find("Canvas UI").transform.childCount - 1).name);
        Run("click btnSettings");
        // A second click adds another copy. GameObject.Find would return only one, so the Canvas
        // UI root's children are counted instead.
        Assert.Equal(2, PlayerLoop.Roots.Single(r => r.name == "Canvas UI").transform.Cast<Transform>().Count(t => t.name == "SettingsUI(Clone)"));
        Run("click btnBack", "click btnBack", "wait 0.1");
        Assert.False(Shown("BlackScreen"));
    }
}
