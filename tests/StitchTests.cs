/*
 * Stitching tests that run the field scene: importing and quantizing a photo, right and wrong
 * stitches, dragging, finishing and saving a picture, resuming it, the preview and super-stitch
 * charges. Tap(x, y) hits the cell read as Field.pixels[y, x], and Choose selects a palette
 * colour; the later picture-0 tests rely on it being 8 by 6 cells.
 */
using System.IO;
using System.Linq;
using cymerel;
using cymerel.Scriptable;
using UnityEngine;
using Xunit;

public class StitchTests : GameTest
{
    [Fact]
    public void ImportedPhotoIsQuantizedAndStitchesRightWrongAndClearsMistakes()
    {
        Start(device: true);
        Run("photo " + Photo(40, 30), "click btnImport", "click btnPick", "slide sizeSlider 0", "click btnStitch", "wait 1");
        // The photo is expected to quantize to eight distinct palette colours.
        Assert.Equal(8, Field.WorkPalette.Rgba.Distinct().Count());

        int target = Field.pixels[0, 0].targetColor;
        Choose(target);
        Tap(0, 0);
        Assert.True(Field.pixels[0, 0].IsRightColorSet);
        // A right stitch makes that preview pixel fully opaque.
        Assert.Equal(255, ((Color32) Find<WorkInProgressPreviewImage>("preview").CurrentTexture.GetPixel(0, 0)).a);
        Assert.Equal(0, PlayerInfo.Inventory.Get("mistakes"));

        // This gives a colour in 1 to 8 other than the target; for example, target 8 gives 1 and
        // target 3 gives 4.
        int wrong = Field.pixels[1, 2].targetColor % 8 + 1;
        Choose(wrong);
        Tap(2, 1);
        Assert.Equal(wrong, Field.pixels[1, 2].currentColor);
        Assert.Equal(1, PlayerInfo.Inventory.Get("mistakes"));
        // The mistake cell at column 2, row 1 is returned as x = 2 * cellSize, y = cellSize, z =
        // -10.
        Assert.Equal(new Vector3(2 * Field.cellSize, Field.cellSize, -10), Field.GetMistakeCell());

        Run("click btnClearMistakes");
        Assert.Equal(0, PlayerInfo.Inventory.Get("mistakes"));
        // Clearing resets the wrong cell to 0, while the right stitch at (0,0) is kept.
        Assert.Equal(0, Field.pixels[1, 2].currentColor);
        Assert.Equal(target, Field.pixels[0, 0].currentColor);
    }

    [Fact]
    public void OneFrameDragAcrossARowStitchesEveryCell()
    {
        Start(device: true);
        Open(0);
        Choose(1);
        // One touch at each end of row 0 and then a lift cover all eight cells between them.
        Run("touches " + ScreenOf(0, 0), "touches " + ScreenOf(7, 0), "lift");
        Assert.All(Enumerable.Range(0, 8), x => Assert.Equal(1, Field.pixels[0, x].currentColor));
        // 8 * 6 = 48 cells, minus the 8 just stitched, leaves 40.
        Assert.Equal(40, Field.Instance.CountUnstitchedCells());
    }

    [Fact]
    public void FinishedPictureIsSavedSharedAndResumesFromMyWorks()
    {
        Start(device: true);
        Open(0);
        Choose(1);
        for (int y = 0; y < 6; y++)
            for (int x = 0; x < 8; x++)
                Tap(x, y);
        Assert.Contains("[Share] Cross Stitch Blitz", Printed());
        // Finishing writes a png, json and data file named after the picture.
        Assert.All(new[] { "png", "json", "data" }, e => Assert.True(File.Exists(Path.Combine(Data, "group1-p1." + e))));

        Start(device: true);
        Run("click btnAlbum");
        Assert.True(Shown("mywork"));
        Assert.True(Shown("pin"));
        Run("click image", "wait 0.2");
        Assert.True(Field.pictureToStich.wip);
        Assert.Equal(0, Field.Instance.CountUnstitchedCells());
        // On resume the picture is flagged as work in progress, has no unstitched cells and has 32
        // palette entries.
        Assert.Equal(32, Field.WorkPalette.Rgba.Count);
    }

    [Fact]
    public void SaveMarksClearPixelsWith255AndResumeKeepsThemClear()
    {
        Start();
        var texture = new Texture2D(3, 2);
        texture.SetPixels32(Enumerable.Repeat(new Color32(10, 20, 30, 255), 6).ToArray());
        // The pixel at (1,0) is made clear; the other five share one colour.
        texture.SetPixel(1, 0, new Color(0, 0, 0, 0));
        var picture = ScriptableObject.CreateInstance<PictureAsset>();
        picture.picture = texture;
        picture.filename = "clear";
        CoreManager.LoadMainScene(picture);
        Run("wait 0.2");
        Assert.Single(Field.WorkPalette.Rgba);
        // Six cells minus the clear one leaves 5 to stitch.
        Assert.Equal(5, Field.Instance.CountUnstitchedCells());
        Assert.DoesNotContain("at 0.64,0\n", Host.Dump());

        Field.Save();
        var data = File.ReadAllBytes(Path.Combine(Data, "clear.data"));
        // One byte pair per cell in row order; the second pair, for the clear pixel at (1,0),
        // carries 255 where the others carry 1.
        Assert.Equal(new byte[] { 0, 1, 0, 255, 0, 1, 0, 1, 0, 1, 0, 1 }, data);

        picture.wip = true;
        CoreManager.LoadMainScene(picture);
        Run("wait 0.2");
        // On resume, that same cell, read as [0, 1], is clear again, and the count is still 5.
        Assert.True(Field.pixels[0, 1].IsClear);
        Assert.Equal(5, Field.Instance.CountUnstitchedCells());
    }

    [Fact]
    public void PreviewShowsAndInverts()
    {
        Start();
        Open(0);
        Run("click btnPreview");
        // The first press sets the preview's alpha to 0, and the second sets it back to 1.
        Assert.Equal(0, Find<CanvasGroup>("preview").alpha);
        Run("click btnPreview");
        Assert.Equal(1, Find<CanvasGroup>("preview").alpha);
    }

    [Fact]
    public void EachColourChangeUsesOneSuperStitchChargeWhileAnyRemain()
    {
        Start();
        Open(0);
        DynamicCell.SuperStichMode = 2;
        Choose(3);
        // Picking a new colour uses one charge: 2 becomes 1.
        Assert.Equal(1, DynamicCell.SuperStichMode);
        Choose(3);
        // Picking the same colour again is no change and uses no charge.
        Assert.Equal(1, DynamicCell.SuperStichMode);
        Choose(4);
        Choose(5);
        // The charges run out at 0 and stay there, but colour 5 is still selected.
        Assert.Equal(0, DynamicCell.SuperStichMode);
        Assert.Equal(5, Field.CurrentColor);
    }
}
