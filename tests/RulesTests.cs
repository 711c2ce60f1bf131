/*
 * Unit checks on picture rules with no scene running: colour quantization with a colour count or a
 * fixed palette, picture resizing, scaling and rotation, inventory storage tied to the data
 * folder, and the shipped config. Each test builds small textures from the colour constants below
 * and asserts exact indices, sizes and values.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using cymerel;
using cymerel.ui.mainmenu;
using UnityEngine;
using Xunit;

public class RulesTests : GameTest
{
    /// <summary>
    /// Height is pixels.Length / width, so pass a multiple of width. Unity fills pixels row by row
    /// from the bottom left, so with width 2 the third colour lands at (0,1).
    /// </summary>
    private static Texture2D Texture(int width, params Color32[] pixels)
    {
        var texture = new Texture2D(width, pixels.Length / width);
        texture.SetPixels32(pixels);
        return texture;
    }

    private static readonly Color32 Red = new Color32(250, 0, 0, 255), DarkRed = new Color32(200, 0, 0, 255), Blue = new Color32(0, 0, 240, 255), Clear = new Color32(0, 0, 0, 0);

    [Fact]
    public void QuantizationKeepsAtMostTheAskedColoursAndSkipsClearPixels()
    {
        // Asks for two colours from Red, DarkRed, Blue and a clear pixel; IndexMap is read as [x,
        // y].
        var cq = new ColorQuantization(Texture(2, Red, DarkRed, Blue, Clear), 2, false, false);
        cq.BeginQuantization();
        // The clear pixel at (1,1) gets -1 and takes no palette slot.
        Assert.Equal(-1, cq.IndexMap[1, 1]);
        Assert.Equal(cq.IndexMap[0, 0], cq.IndexMap[1, 0]);
        Assert.NotEqual(cq.IndexMap[0, 0], cq.IndexMap[0, 1]);
        var blue = cq.IndexMap[0, 1];
        Assert.Equal(new[] { 0, 0, 240 }, new[] { cq.RGBMap[blue, 0], cq.RGBMap[blue, 1], cq.RGBMap[blue, 2] });
        // Red and DarkRed share one entry whose red is their mean: (250 + 200) / 2 = 225.
        Assert.Equal(225, cq.RGBMap[cq.IndexMap[0, 0], 0]);

        cq = new ColorQuantization(Texture(2, Red, Blue), 4, false, false);
        cq.BeginQuantization();
        // Four colours by three channels gives 12 entries even though only two colours exist.
        Assert.Equal(12, cq.RGBMap.Length);
        // The unused rows 2 and 3 are expected to stay zero.
        Assert.Equal(0, cq.RGBMap[2, 0] + cq.RGBMap[3, 2]);
        Assert.Equal(new[] { 0, 1 }, new[] { cq.IndexMap[0, 0], cq.IndexMap[1, 0] }.OrderBy(i => i));
        // 250 is 0xFA and 240 is 0xF0, packed as red, green, blue from the high byte down.
        Assert.Equal(0xFA00F0, ColorQuantization.ToRGBFrom8Bit(250, 0, 240));
    }

    [Fact]
    public void PaletteQuantizationMapsEachPixelToTheNearestPaletteColour()
    {
        var palette = new List<Color32> { Blue, new Color32(255, 255, 255, 255), Red };
        var cq = new ColorQuantization(Texture(3, DarkRed, new Color32(200, 200, 220, 255), Clear), palette, false);
        cq.BeginQuantization();
        // DarkRed matches Red at index 2, the pale grey matches white at index 1, and the clear
        // pixel gets -1.
        Assert.Equal(new[] { 2, 1, -1 }, new[] { cq.IndexMap[0, 0], cq.IndexMap[1, 0], cq.IndexMap[2, 0] });
        // Index 1 keeps the palette's own order, so its green is white's 255.
        Assert.Equal(255, cq.RGBMap[1, 1]);
    }

    [Fact]
    public void ResizesScaleTheLongerSideToTheTarget()
    {
        Assert.Equal(new Vector2Int(200, 150), PictureImportController.CalcResizes(new Texture2D(400, 300), 200));
        // 150 * 110 / 200 = 82.5 is expected as 82, so the shorter side is truncated.
        Assert.Equal(new Vector2Int(82, 110), PictureImportController.CalcResizes(new Texture2D(150, 200), 110));
        // Smaller pictures are scaled up as well as down.
        Assert.Equal(new Vector2Int(80, 80), PictureImportController.CalcResizes(new Texture2D(50, 50), 80));
        Assert.Equal(Vector2Int.zero, PictureImportController.CalcResizes(null, 80));
        var copy = PictureImportController.CreateScaledCopy(Texture(2, Red, Blue), 4);
        Assert.Equal((4, 2), (copy.width, copy.height));
        // The right half of the 4x2 copy is expected to hold the Blue of the source's right pixel.
        Assert.Equal(Blue, (Color32) copy.GetPixel(3, 1));
    }

    [Fact]
    public void RotateTurnsAQuarterClockwise()
    {
        var rotated = cymerel.Utility.Utility.Rotate(Texture(2, Red, Blue, DarkRed, Clear));
        // Pixels read from the bottom left: Red and Blue form the bottom row, DarkRed and Clear
        // the top; afterwards the bottom row is Blue and Clear, and the top row is Red and
        // DarkRed.
        Assert.Equal(new[] { Blue, Clear, Red, DarkRed }, rotated.GetPixels32());
    }

    [Fact]
    public void InventoryKeepsValuesPerDataFolderAndUnsetReadsZero()
    {
        Application.persistentDataPath = Data;
        Assert.Equal(0, PlayerInfo.Inventory.Get("coins"));
        PlayerInfo.Inventory.Set("coins", 5);
        PlayerInfo.Inventory.Add("coins", 2);
        // A fresh temp folder has no stored values, so the count reads 0 there.
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        Assert.Equal(0, PlayerInfo.Inventory.Get("coins"));
        Application.persistentDataPath = Data;
        // Returning to the first folder gives back 5 + 2.
        Assert.Equal(7, PlayerInfo.Inventory.Get("coins"));
    }

    [Fact]
    public void ConfigReadsTheShippedSettingsAndMissingFlagsAreFalse()
    {
        Assert.True(Config.GetBool("enable_ads"));
        Assert.False(Config.GetBool("no_such_flag"));
        Assert.Empty(Config.testDevices);
        // Only the fixed prefix of the reward ID is checked.
        Assert.StartsWith("ca-app-pub-0000000000000000/", Config.GetVideoRewardID());
    }
}
