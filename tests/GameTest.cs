using System;
using System.IO;
using System.Linq;
using cymerel;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game through the host, as README's start does, in a fresh data folder, and keeps
/// what it prints.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string Data = Directory.CreateTempSubdirectory().FullName;
    private readonly TextWriter console = Console.Out;
    private readonly StringWriter output = new StringWriter();

    protected GameTest() => Console.SetOut(output);

    public void Dispose()
    {
        Console.SetOut(console);
        Debug.isDebugBuild = true;
        DynamicCell.SuperStichMode = 0;
        typeof(SubscriptionController).GetProperty("HasSubscription").SetValue(null, false);
    }

    /// <summary>What the game printed since the last call.</summary>
    protected string Printed()
    {
        var s = output.ToString();
        output.GetStringBuilder().Clear();
        return s;
    }

    /// <summary>Boots and lets the menu build; the start-up shop is closed.</summary>
    protected void Start(bool device = false, bool closeShop = true)
    {
        Host.Boot(device, Data);
        Run("wait 1");
        if (closeShop && Shown("ShopUI(Clone)")) Run("click btnClose");
    }

    protected static void Run(params string[] lines)
    {
        foreach (var line in lines) Host.Run(line);
    }

    protected static bool Shown(string name) => GameObject.Find(name) != null;

    protected static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

    /// <summary>Opens a picture of the main menu and waits for the camera to settle on it.</summary>
    protected static void Open(int index) => Run($"click image {index}", "wait 1");

    /// <summary>The screen point over the centre of a picture cell.</summary>
    protected static string ScreenOf(int x, int y)
    {
        var camera = Camera.main;
        float unit = 2 * camera.orthographicSize / Screen.height;
        var p = camera.transform.position;
        return $"{Screen.width / 2f + ((x + .5f) * Field.cellSize - p.x) / unit} {Screen.height / 2f + ((y + .5f) * Field.cellSize - p.y) / unit}";
    }

    protected static void Tap(int x, int y) => Run("touches " + ScreenOf(x, y), "lift");

    protected static void Choose(int color) => Run("click color" + Field.paletteLetters[color - 1]);

    /// <summary>A PNG photo of width x height with a different colour in every column.</summary>
    protected string Photo(int width, int height)
    {
        var texture = new Texture2D(width, height);
        texture.SetPixels32(Enumerable.Range(0, width * height).Select(i => new Color32((byte) (i % width * 255 / width), (byte) (i % 3 * 100), 50, 255)).ToArray());
        var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "photo.png");
        File.WriteAllBytes(path, texture.EncodeToPNG());
        return path;
    }
}
