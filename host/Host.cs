// The start: plays the Unity engine's part. It registers the prefabs, builds the two scenes from
// code with the serialized fields the scripts read, lets CoreManager start the game, then reads one
// command a line and runs frames at 30 per second. Art is blank placeholder textures.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using cymerel;
using cymerel.Scriptable;
using cymerel.ui;
using cymerel.ui.mainmenu;
using Kakera;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Host
{
    public static void Main(string[] args)
    {
        int data = Array.IndexOf(args, "--data");
        // The argument right after --data is the data folder; without --data it is a cymerel
        // folder under the local application data folder.
        Boot(args.Contains("--device"), data >= 0 ? args[data + 1] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "cymerel"));
        for (string line; (line = Console.ReadLine()) != null;)
        {
            try
            {
                // Run returns false only for quit, which ends the session; a command that throws
                // is printed below, and reading goes on with the next line.
                if (!Run(line)) return;
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception: " + e);
            }
        }
    }

    /// <summary>Starts the game anew: --device runs it as on a phone, data is persistentDataPath.</summary>
    public static void Boot(bool device, string data)
    {
        PlayerLoop.Reset();
        Application.isMobilePlatform = device;
        // CreateDirectory also succeeds when the folder exists and returns its full path, so a
        // relative --data stays valid. PlayerInfo.Inventory and CoreManager.AlbumsPath read this
        // path.
        Application.persistentDataPath = Directory.CreateDirectory(data).FullName;
        var picture = ScriptableObject.CreateInstance<PictureAsset>();
        picture.picture = Blank("default", 150, 200);
        // One 64x64 white sprite with its pivot at the lower-left corner serves as the group icon
        // and as both of Field's cell sprites.
        var sprite = Sprite.Create(Blank("sprite", 64, 64), new Rect(0, 0, 64, 64), Vector2.zero);
        // Made here because the menu scene's settings button stores a reference to it; Screens
        // adds its SettingsUI component afterwards.
        var settings = Prefab("SettingsUI");
        BuildMenu(picture, sprite);
        Screens(settings);
        var gear = Prefab("WorkInProgressGearUI");
        gear.AddComponent<WorkInProgressGearUI>();
        Child("gear", gear).AddComponent<RotateTransform>();
        var cell = Prefab("cell");
        cell.AddComponent<DynamicCell>();
        cell.AddComponent<SpriteRenderer>();
        // The letter must be the cell's first child, because DynamicCell.Init reads it through
        // GetChild(0).
        Child("letter", cell).AddComponent<TextMeshPro>();
        var factory = ScriptableObject.CreateInstance<Factory>();
        factory.prefabCell = cell;

        // Keyed by the names LoadScene is given: scene_menu below, and scene_main from
        // CoreManager.LoadMainScene.
        SceneManager.Scenes["scene_menu"] = () =>
        {
            // CoreManager keeps its object across loads through EnsureOneCopy, so scene_main
            // builds no Core. Its Start calls Singleton<MainMenuUI>.Activate, which instantiates
            // the MainMenuUI prefab registered in BuildMenu.
            var core = Root("Core");
            core.AddComponent<CoreManager>();
            core.AddComponent<AdsManager>();
            core.AddComponent<AnalyticsController>();
            var canvas = Root("Canvas UI");
            canvas.AddComponent<Canvas>();
            canvas.AddComponent<BlackScreenHolder>();
            Child("banner", canvas).AddComponent<AdsBannerPlace>();
            // FacebookManager.Instance creates an object holding the component if none is found in
            // the scene.
            Btn("btnFacebook", canvas, () => FacebookManager.Instance.Connect()).gameObject.AddComponent<FBConnectCheck>();
            Set(Btn("btnSettings", canvas).gameObject.AddComponent<UICaller>(), "prefab", settings);
            Activate(core, canvas);
        };
        SceneManager.Scenes["scene_main"] = () =>
        {
            var camera = Root("Main Camera");
            // The camera sits at z -10, in front of the cells, which DynamicCell places at z 0.
            camera.transform.position = new Vector3(0, 0, -10);
            camera.AddComponent<Camera>();
            camera.AddComponent<CameraController>();
            var field = Root("Field");
            // The one blank sprite serves as both CellSprite, shown on unstitched cells, and
            // PixelSprite, shown on stitched ones, as DynamicCell.Draw picks them.
            Set(field.AddComponent<Field>(), "_factory", factory, "defaultPicture", picture, "CellSprite", sprite, "PixelSprite", sprite);
            var canvas = Root("Canvas");
            var preview = Child("preview", canvas);
            Set(preview.AddComponent<WorkInProgressPreviewImage>(), "cg", preview.AddComponent<CanvasGroup>(), "image", preview.AddComponent<Image>());
            Child("banner", canvas).AddComponent<AdsBannerPlace>();
            Btn("btnPreview", canvas, () => WorkInProgressPreviewImage.Instance.Inverse());
            Btn("btnClearMistakes", canvas, () => Field.Instance.ClearAllMistakes());
            Btn("btnFindMistake", canvas, () => CameraController.Instance.MoveTo(Field.GetMistakeCell()));
            Btn("btnZoomIn", canvas, () => CameraController.ZoomIn(-1));
            Btn("btnZoomOut", canvas, () => CameraController.ZoomIn(1));
            for (int i = 0; i < Field.paletteLetters.Length; i++)
            {
                // Colour numbers start at 1, because 0 means no colour: DynamicCell ignores clicks
                // while CurrentColor is 0 or below and looks up the palette at CurrentColor - 1.
                // The copy gives each button its own value; capturing i itself would give every
                // button the value i has after the loop ends.
                int color = i + 1;
                Btn("color" + Field.paletteLetters[i], canvas, () => Field.CurrentColor = color);
            }

            Activate(camera, field, canvas);
        };
        SceneManager.LoadScene("scene_menu");
        // One frame is run so the game has started before the first command is read.
        PlayerLoop.Frame();
    }

    private static void BuildMenu(PictureAsset picture, Sprite sprite)
    {
        var menu = Prefab("MainMenuUI");
        var ui = menu.AddComponent<MainMenuUI>();
        var submenus = Child("submenus", menu);
        var main = Child("main", submenus);
        var snap = Child("groups", main).AddComponent<ScrollSnap>();
        var group = Child("group", main);
        var pictures = Child("pictures", group);
        Set(group.AddComponent<PicturesGroupListUI>(), "content", pictures.transform, "previewTemplate", Preview("picture", pictures), "scroll", group.AddComponent<ScrollRect>());

        var userpic = Child("userpic", submenus);
        Set(userpic.AddComponent<PictureImportController>(), "textSize", Text("size", userpic), "sizeSlider", Child("sizeSlider", userpic).AddComponent<Slider>(),
            "textColors", Text("colors", userpic), "colorsSlider", Child("colorsSlider", userpic).AddComponent<Slider>(), "imagePicker", userpic.AddComponent<Unimgpicker>(),
            "targetImage", Child("target", userpic).AddComponent<Image>(), "defaultPicture", picture, "instructionText", Child("instruction", userpic));
        Btn("btnRotate", userpic, () => Object.FindObjectOfType<PictureImportController>().RotateImage());
        Btn("btnStitch", userpic, () => Object.FindObjectOfType<PictureImportController>().Stitch());

        var album = Child("album", submenus);
        Set(album.AddComponent<AlbumController>(), "prefabPicture", Preview("work", album), "contenTransform", Child("works", album).transform, "_scrollRect", album.AddComponent<ScrollRect>());

        var names = Child("groupNames", main);
        names.GetComponent<RectTransform>().rect = new Rect(0, 0, 1080, 100);
        var grid = Child("grid", names);
        grid.GetComponent<RectTransform>().rect = new Rect(0, 0, 600, 100);
        var name = Text("groupName", grid);
        Child("line", name.gameObject).AddComponent<Image>();
        Child("icon", name.gameObject).AddComponent<Image>();
        var groupNames = names.AddComponent<GroupNamesList>();
        Set(groupNames, "tmpText", name, "_scrollSnap", snap, "ActiveText", new Color(1, 1, 1, 1), "NonActiveText", new Color(0.5f, 0.5f, 0.5f, 1),
            "ActiveLine", new Color(1, 0.5f, 0, 1), "NonActiveLine", new Color(0, 0, 0, 0));

        // Each bottom button is tagged with its submenu and gets an Image.
        foreach (var (button, submenu) in new[] { ("btnMain", MainMenuUI.Submenu.main), ("btnImport", MainMenuUI.Submenu.userpic), ("btnAlbum", MainMenuUI.Submenu.album) })
        {
            var b = Btn(button, menu).gameObject;
            b.AddComponent<Image>();
            b.AddComponent<MenuBottomButton>().submenu = submenu;
        }

        Text("title", menu).gameObject.AddComponent<StartMenuTitleText>();
        var pick = Btn("btnPick", menu, () => Object.FindObjectOfType<PictureImportController>().PickPhoto()).gameObject;
        // Pick lists only the userpic submenu, and Shop lists main and album.
        pick.AddComponent<MainMenuTopButton>().validSubMenus = new() { MainMenuUI.Submenu.userpic };
        var shop = Btn("btnShop", menu, () => ShopUI.Activate()).gameObject;
        shop.AddComponent<MainMenuTopButton>().validSubMenus = new() { MainMenuUI.Submenu.main, MainMenuUI.Submenu.album };

        var ranks = ScriptableObject.CreateInstance<RanksListAsset>();
        for (int r = 1; r <= 2; r++)
        {
            var rank = ScriptableObject.CreateInstance<RankAsset>();
            rank.id = "group" + r;
            rank.icon = sprite;
            // Two groups, group1 and group2, each with three blank 8x6 pictures named p1 to p3.
            for (int p = 1; p <= 3; p++) rank.pictures.Add(Blank("p" + p, 8, 6));
            ranks.ranks.Add(rank);
        }

        // prefabRankUi is the group built above, and content is the groups object that carries the
        // ScrollSnap.
        Set(ui, "prefabRankUi", group.GetComponent<PicturesGroupListUI>(), "content", snap.transform, "ranks", ranks, "_groupNamesList", groupNames, "submenuItems", submenus.transform,
            "buttonActive", new Color(1, 0.5f, 0, 1), "buttonPassive", new Color(1, 1, 1, 1));
    }

    private static void Screens(GameObject settings)
    {
        var shop = Prefab("ShopUI");
        Buttons(shop.AddComponent<ShopUI>(), shop, "btn1", "btn2", "btn3", "btnClose", "btnTos", "btnPrivacy", "btnConditions", "btnRestore");
        // Child with false builds the conditions screen inactive, like the settings details below.
        Set(shop.GetComponent<ShopUI>(), "conditionsScreen", Child("conditions", shop, false));
        Buttons(settings.AddComponent<SettingsUI>(), settings, "btnRemoveAds", "btnUnlimited", "btnRate", "btnFeedback", "btnDetails", "btnPrivacy", "btnTos", "btnRestore", "btnPrivacySettings", "btnBack");
        Set(settings.GetComponent<SettingsUI>(), "details", Child("details", settings, false));
    }

    private static PicturePreviewUI Preview(string name, GameObject parent)
    {
        var go = Child(name, parent);
        var image = Child("image", go);
        image.AddComponent<Button>();
        var preview = go.AddComponent<PicturePreviewUI>();
        Set(preview, "pictureName", Text("name", go), "imagePreview", image.AddComponent<Image>(), "pin", Child("pin", go), "dollar", Child("dollar", go));
        return preview;
    }

    /// <summary>Runs one input command and the frames after it; false on quit.</summary>
    public static bool Run(string line)
    {
        var a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0) return true;
        int frames = 1;
        // rest is the line after the command word, trimmed, for arguments that may contain spaces
        // (popup text, photo path, dump name). For example, "photo  my pic.png" gives "my
        // pic.png".
        var rest = line.Trim().Substring(a[0].Length).Trim();
        switch (a[0])
        {
            case "click":
                // Searches the live objects in tree order. Without an index the last match is
                // clicked, otherwise the one at that index: with three matches, "click btnX"
                // clicks index 2 and "click btnX 0" clicks the first.
                var buttons = Live().Where(g => g.name == a[1] && g.GetComponent<Button>() != null).ToList();
                if (buttons.Count == 0) Console.WriteLine("no button " + a[1]);
                else buttons[a.Length > 2 ? int.Parse(a[2]) : buttons.Count - 1].GetComponent<Button>().onClick.Invoke();
                break;
            case "slide":
                GameObject.Find(a[1]).GetComponent<Slider>().value = float.Parse(a[2]);
                break;
            case "snap":
                GameObject.Find(a[1]).GetComponent<ScrollSnap>().onRelease.Invoke(int.Parse(a[2]));
                break;
            case "popup":
                // With no argument the popup is dismissed; otherwise the action with that text is
                // pressed, and a message is printed when Press returns false.
                if (rest.Length == 0) MNPopup.Dismiss();
                else if (!MNPopup.Press(rest)) Console.WriteLine("no popup action " + rest);
                break;
            case "photo":
                Unimgpicker.Chosen = Path.GetFullPath(rest);
                break;
            case "touches":
                // One touch per x y pair, with the count taken as (a.Length - 1) / 2, so a
                // trailing odd number is ignored. For example, "touches 10 20 30" gives (4 - 1) /
                // 2 = 1 touch at (10, 20).
                Input.SetTouches(Enumerable.Range(0, (a.Length - 1) / 2).Select(i => new Vector2(float.Parse(a[1 + 2 * i]), float.Parse(a[2 + 2 * i]))).ToArray());
                break;
            case "lift":
                Input.Lift();
                break;
            case "mouse":
                Input.SetMouse(new Vector2(float.Parse(a[1]), float.Parse(a[2])));
                break;
            case "key":
                // Enum.Parse here is case-sensitive. "key Space 0.5" holds the key for round(0.5 *
                // 30) = 15 frames; it is then released, and the Frames call at the end runs one
                // more frame.
                var key = Enum.Parse<KeyCode>(a[1]);
                Input.SetKey(key, true);
                Frames(Seconds(a[2]));
                Input.SetKey(key, false);
                break;
            case "wait":
                // Replaces the default single frame: "wait 2" runs 60 frames.
                frames = Seconds(a[1]);
                break;
            case "dump":
                Console.Write(Dump(rest.Length > 0 ? rest : null));
                break;
            case "quit":
                return false;
            default:
                Console.WriteLine("unknown command " + a[0]);
                break;
        }

        // Every command but quit is followed by frames here, unknown ones included.
        Frames(frames);
        return true;
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++) PlayerLoop.Frame();
    }

    /// <summary>The screen, or that object's part of it: each active object with its text, colour and sprite size.</summary>
    public static string Dump(string name = null)
    {
        var text = new System.Text.StringBuilder();
        void Write(GameObject g, int depth)
        {
            // One line per object, indented two spaces for each level of depth.
            text.Append(new string(' ', depth * 2)).Append(g.name);
            if (g.GetComponent<TMP_Text>() is { } t) text.Append($" \"{t.text}\" {Hex(t.color)}");
            if (g.GetComponent<Image>() is { } i) text.Append($" {Hex(i.color)}{Size(i.sprite)}");
            if (g.GetComponent<SpriteRenderer>() is { } s) text.Append($" {Hex(s.color)}{Size(s.sprite)} at {s.transform.position.x:0.##},{s.transform.position.y:0.##}");
            if (g.GetComponent<Slider>() is { } v) text.Append($" value {v.value}");
            if (g.GetComponent<CanvasGroup>() is { } c) text.Append($" alpha {c.alpha}");
            text.AppendLine();
            foreach (Transform child in g.transform)
            {
                // Inactive children are skipped together with everything below them.
                if (child.gameObject.activeSelf) Write(child.gameObject, depth + 1);
            }
        }

        // With no name, every root is written whatever its own active flag; with a name, only the
        // first live match in tree order.
        foreach (var g in name == null ? PlayerLoop.Roots : Live().Where(g => g.name == name).Take(1)) Write(g, 0);
        return text.ToString();
    }

    private static string Hex(Color c)
    {
        // The conversion puts each channel in 0..255, printed as RRGGBBAA: white prints #FFFFFFFF,
        // and new Color(0, 0, 0, 0) prints #00000000.
        Color32 b = c;
        return $"#{b.r:X2}{b.g:X2}{b.b:X2}{b.a:X2}";
    }

    /// <summary>
    /// For the shared blank sprite this gives " sprite 64x64".
    /// </summary>
    private static string Size(Sprite s) => s == null ? "" : $" sprite {s.rect.width}x{s.rect.height}";

    /// <summary>
    /// Seconds become frames at 30 per second, rounded: 0.5 gives 15, and 0.02 gives 0.6, which
    /// rounds to 1.
    /// </summary>
    private static int Seconds(string s) => (int) Math.Round(float.Parse(s) * 30);

    /// <summary>
    /// Each root, then its active descendants depth-first; a child of an inactive object is never
    /// reached, even when it is active itself.
    /// </summary>
    private static System.Collections.Generic.List<GameObject> Live() =>
        PlayerLoop.Roots.SelectMany(Tree).ToList();

    private static System.Collections.Generic.IEnumerable<GameObject> Tree(GameObject g) =>
        new[] { g }.Concat(g.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).SelectMany(t => Tree(t.gameObject)));

    private static Texture2D Blank(string name, int width, int height)
    {
        var texture = new Texture2D(width, height) { name = name };
        texture.SetPixels32(Enumerable.Repeat(new Color32(255, 255, 255, 255), width * height).ToArray());
        return texture;
    }

    /// <summary>A prefab asset: stored inactive, found by Resources.Load under its name.</summary>
    private static GameObject Prefab(string name)
    {
        // Singleton.Activate instantiates and activates a copy, so this object stays an inactive
        // template.
        var go = Root(name);
        Resources.Register(name, go);
        return go;
    }

    /// <summary>Scene roots are built inactive and activated once their fields are set, as a loaded scene wakes.</summary>
    private static GameObject Root(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    private static void Activate(params GameObject[] roots)
    {
        foreach (var root in roots) root.SetActive(true);
    }

    private static GameObject Child(string name, GameObject parent, bool active = true)
    {
        var go = new GameObject(name);
        go.SetActive(active);
        // With false, the child keeps its local position rather than its world position.
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>
    /// UI text, unlike the world-space TextMeshPro letter on the cell prefab.
    /// </summary>
    private static TextMeshProUGUI Text(string name, GameObject parent) => Child(name, parent).AddComponent<TextMeshProUGUI>();

    private static Button Btn(string name, GameObject parent, UnityAction onClick = null)
    {
        var button = Child(name, parent).AddComponent<Button>();
        if (onClick != null) button.onClick.AddPersistentListener(onClick);
        return button;
    }

    /// <summary>Gives each named Button field a child button of the same name.</summary>
    private static void Buttons(Component target, GameObject parent, params string[] fields)
    {
        // Since the field name is also the button's name, "click btnClose" finds ShopUI's close
        // button.
        foreach (var field in fields) Set(target, field, Btn(field, parent));
    }

    /// <summary>Sets serialized fields by name, as the editor's inspector does.</summary>
    private static void Set(object target, params object[] fieldsAndValues)
    {
        // Arguments come in pairs: even indexes hold field names and odd ones hold values, and
        // both public and private instance fields match. An unknown name makes GetField return
        // null and the call throw, and a value of the wrong type makes SetValue throw.
        for (int i = 0; i < fieldsAndValues.Length; i += 2)
        {
            target.GetType().GetField((string) fieldsAndValues[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, fieldsAndValues[i + 1]);
        }
    }
}
