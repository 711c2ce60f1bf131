/*
 * Runs the stitching board: it loads a picture into the static pixels grid, then turns camera
 * movement and touches into events for the cells to act on. Init builds pixels by reducing a
 * texture to a palette, and LoadWip rebuilds them from the .json and .data files that Save writes
 * under AlbumsPath. Each pixel holds a 1-based target palette index and the index stitched so far,
 * where 0 means unstitched. After loading, OnPictureLoaded fires and cellsx by cellsy cells are
 * instantiated whatever the picture size. Then each Update raises OnCameraMoved and OnPixelClick.
 * Each SetPixel rechecks completion, and on a device a finished picture is saved and shared.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using cymerel.Scriptable;
using DefaultNamespace;
using UnityEngine;
using UnityEngine.Tilemaps;
using cymerel.Utility;
using Random = UnityEngine.Random;

// ReSharper disable once CheckNamespace


namespace cymerel
{
    
    public class Field : Singleton<Field>
    {
        public static readonly string[] paletteLetters =
        {
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9",
            "A",
            "B",
            "C",
            "D",
            "E",
            "F",
            "G",
            "H",
            "I",
            "J",
            "K",
            "L",
            "M",
            "N",
            "O",
            "P",
            "Q",
            "R",
            "S",
            "T",
            "U",
            "V",
            "X",
        };
        
        public const float cellSize = .64f;
        public static int cellsy = 0;
        public const int cellsx = 35;
        
        [SerializeField] private Factory _factory;
        [SerializeField] private PictureAsset defaultPicture;
        [SerializeField] public Sprite CellSprite;
        [SerializeField] public Sprite PixelSprite;
        public static PictureAsset pictureToStich = null;

        public static int PictureSizeX { get; private set; }
        public static int PictureSizeY { get; private set; }
        private static int PaletteIndexes { get; set; }

        private static int currentColor;

        public static int CurrentColor
        {
            get => currentColor;
            // Setting a different colour uses up one unit of a positive
            // DynamicCell.SuperStichMode. For example, 2 becomes 1 on 3→5, and setting 5 again
            // leaves it at 1. OnColorChanged fires on every set, even an unchanged one, with no
            // null check.
            set
            {
                if (DynamicCell.SuperStichMode > 0 && currentColor != value)
                {
                    DynamicCell.SuperStichMode -= 1;
                }

                currentColor = value;
                Instance.OnColorChanged.Invoke(value);
            }
        }

        public static bool Dirty { get; set; }

        public static WorkPalette WorkPalette = new WorkPalette();

        public static PicturePixel[,] pixels;

        private Vector2Int cameraOld;
        private Vector2Int cameraThisFrame;
        private bool cameraMoved;
        private float cameraOldOrtho;
        private Camera myCamera;
        private bool ready = false;

        [SerializeField] private Grid grid;
        [SerializeField] private Tilemap tilemap;

        public delegate void OnCameraMovedDelegate(Vector2Int newPos, Vector2Int dir, Vector2Int lb, Vector2Int rt,
            bool forceUpdate);

        public event OnCameraMovedDelegate OnCameraMoved;


        public delegate void OnPictureLoadedDelegate(int sx, int sy, int indeces);


        public delegate void OnPixelClickDelegate(Vector2Int v);

        public event OnPixelClickDelegate OnPixelClick;


        public delegate void OnPixelSetDelegate(Vector2Int pixel, Color clr);

        public event OnPixelSetDelegate OnPixelSet;

        public event OnPictureLoadedDelegate OnPictureLoaded;

        public delegate void OnColorChangedDelegate(int newColor);

        public event OnColorChangedDelegate OnColorChanged;

        public delegate void OnRefreshFieldDelegate();

        public event OnRefreshFieldDelegate OnRefreshField;

        private Vector3 previousPixel;

        private bool isDrawing;


        /// <summary>
        /// Colour indexes are 1-based into WorkPalette, and a currentColor of 0 means not yet
        /// stitched. Clear pixels are transparent and count as done whatever they hold.
        /// </summary>
        public class PicturePixel
        {
            public int targetColor;
            public int currentColor;

            public bool IsClear;

            public bool IsRightColorSet => targetColor == currentColor || IsClear;

            /// <summary>
            /// A mistake needs a stitch, so an unstitched pixel is never one. With target 3,
            /// current 0 is neither right nor a mistake, current 2 is a mistake, and current 3 is
            /// right.
            /// </summary>
            public bool IsMistakePixel => !IsClear && currentColor > 0 && targetColor != currentColor;
        }

        /// <summary>
        /// Holds the cells reported as wrong, so each cell changes the mistake count at most once
        /// until it is cleared.
        /// </summary>
        private static readonly HashSet<DynamicCell> errors = new HashSet<DynamicCell>();

        private void Awake()
        {
            // Integer division truncates at each step. For a 1080×1920 screen: 2975·1920 =
            // 5712000, /1080 = 5288, /100 = 52 rows of cells.
            cellsy = (2975 * Screen.height) / Screen.width / 100;
            Dlog($"Cells SY: {cellsy}");
        }

        // Start is called before the first frame update
        IEnumerator Start()
        {
            Dirty = false;
            myCamera = Camera.main;
            // Resuming after the end of the frame lets the other objects' Start run first.
            // OnPictureLoaded and OnCameraMoved are then raised without a null check, so they must
            // already have subscribers.
            yield return new WaitForEndOfFrame();
            // A missing or destroyed asset tests false, so the default is used and also stored
            // back, because Save and LoadWip build file names from pictureToStich.
            Init(pictureToStich = pictureToStich ? pictureToStich : defaultPicture);
            CameraController.Instance.OnCameraZoom += InstanceOnOnCameraZoom;
            PlayerInfo.Inventory.Set("sewingmachine", 0);
            // z solves 2·z·aspect = 33 cells. For 1080×1920, aspect is 0.5625, 33·0.64 = 21.12,
            // and z = 21.12/1.125 ≈ 18.77.
            var aspect = (float) Screen.width / (float) Screen.height;
            const float screenWidthInUnits = 33f * cellSize;
            var z = screenWidthInUnits / (2f * aspect);
            CameraController.ZoomMax = z;
            CameraController.ZoomSet(z);
        }

        private void InstanceOnOnCameraZoom(float s)
        {
        }

        /// <summary>
        /// The count of cells depends only on cellsx and the screen-derived cellsy, never on the
        /// picture size.
        /// </summary>
        private void GenerateField()
        {
            int width = cellsx;
            int height = cellsy;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    var go = Instantiate(_factory.prefabCell);
                    var dc = go.GetComponent<DynamicCell>();
                    dc.Init(x, y, this);
                }
            }
        }

        /// <summary>
        /// Dropping every subscriber and the pixel grid stops handlers from outliving this board.
        /// Any later call that reads pixels or raises these events without a null check would then
        /// fail.
        /// </summary>
        public void EndOfWork()
        {
            pixels = null;
            OnCameraMoved = null;
            OnPixelSet = null;
            OnColorChanged = null;
            OnRefreshField = null;
        }

        /// <summary>
        /// Expects PictureSizeX and PictureSizeY to be set already from the texture, since the
        /// .data file stores no dimensions.
        /// </summary>
        private void LoadWip(PictureAsset pictureAsset)
        {
            string filename = string.Format("{0}/{1}.json", CoreManager.AlbumsPath, pictureToStich.filename);
            var inputJson = System.IO.File.ReadAllText(filename);
            WorkPalette = WorkPalette.FromJson(inputJson);

            filename = string.Format("{0}/{1}.data", CoreManager.AlbumsPath, pictureToStich.filename);
            var bytes = System.IO.File.ReadAllBytes(filename);
            // The .data file holds two bytes per pixel, current then target, row by row from y =
            // 0. A target of 255 marks a clear pixel, matching Save.
            pixels = new PicturePixel[PictureSizeY, PictureSizeX];
            Vector3 go = new Vector3(0, 0, -10);
            bool found = false;
            int mc = 0;
            int index = 0;
            for (int y = 0; y < PictureSizeY; y++)
            {
                for (int x = 0; x < PictureSizeX; x++)
                {
                    // The byte array must hold at least 2·X·Y bytes, or indexing runs past its
                    // end.
                    var currentColor = bytes[index++];
                    var targetColor = bytes[index++];
                    PicturePixel p = new PicturePixel()
                    {
                        IsClear = targetColor == 255,
                        targetColor = targetColor,
                        currentColor = currentColor
                    };
                    // Mistakes already in the saved work are counted here for the inventory, but
                    // they are not added to the errors set.
                    if (p.IsMistakePixel)
                    {
                        mc++;
                    }
                    
                    pixels[y, x] = p;
                    // The camera goes to the first non-clear pixel in row order. For example, x=4,
                    // y=2 gives (2.56, 1.28), with -10 keeping the camera in front of the board.
                    if (!found && !p.IsClear)
                    {
                        found = true;
                        go.x = x * cellSize;
                        go.y = y * cellSize;
                    }
                }
            }


            // The palette size comes from the saved palette, not from quantizing again.
            PaletteIndexes = WorkPalette.Rgba.Count;
            OnPictureLoaded.Invoke(PictureSizeX, PictureSizeY, PaletteIndexes);
            GenerateField();
            ArrangeCells(true);
            // The set is emptied while the count is set to mc, so later SetMistake and
            // ClearMistake calls move the count up and down from the restored value.
            errors.Clear();
            ready = true;
            PlayerInfo.Inventory.Set("mistakes", mc);
            Singleton<CameraController>.Instance.MoveTo(go);
            CheckIfComplete();
        }

        /// <summary>
        /// Writes three files that share the picture's file name: a PNG preview, the palette as
        /// UTF-8 JSON, and the pixel bytes that LoadWip reads back. It returns the preview path for
        /// sharing.
        /// </summary>
        public static string Save()
        {
            var previewFilename = string.Format("{0}/{1}.png", CoreManager.AlbumsPath, pictureToStich.filename);
            Singleton<WorkInProgressPreviewImage>.Instance.Save(previewFilename);
            var json = Serialize.ToJson(WorkPalette);
            var filename = string.Format("{0}/{1}.json", CoreManager.AlbumsPath, pictureToStich.filename);
            System.IO.File.WriteAllBytes(filename, System.Text.Encoding.UTF8.GetBytes(json));
            filename = string.Format("{0}/{1}.data", CoreManager.AlbumsPath, pictureToStich.filename);
            var bytes = new byte[PictureSizeY * PictureSizeX * 2];
            int index = 0;
            for (int y = 0; y < PictureSizeY; y++)
            {
                for (int x = 0; x < PictureSizeX; x++)
                {
                    var px = pixels[y, x];
                    var currentColor = px.currentColor;
                    var targetColor = pixels[y, x].targetColor;
                    // Clear pixels are written with target 255 whatever their stored target, and
                    // that is the marker LoadWip tests for.
                    if (px.IsClear)
                    {
                        targetColor = 255;
                    }
                    bytes[index++] = (byte) currentColor;
                    bytes[index++] = (byte) targetColor;
                }
            }

            System.IO.File.WriteAllBytes(filename, bytes);
            return previewFilename;
        }

        /// <summary>
        /// Sets the picture size from the texture first, because both the saved-work path and the
        /// fresh path size the pixel grid from it.
        /// </summary>
        void Init(PictureAsset pictureAsset)
        {
            Texture2D pix = pictureAsset.picture;

            PictureSizeX = pix.width;
            PictureSizeY = pix.height;

            if (pictureAsset.wip)
            {
                LoadWip(pictureAsset);
                return;
            }
            // A colour count of 0 is replaced by the number of distinct opaque colours, and it is
            // stored on the asset, so a later Init with the same asset skips the count.
            if (pictureAsset.colors == 0)
            {
                pictureAsset.colors = CreatePalette(pix);
            }

            ColorQuantization cq;

            // With no palette asset the texture's own colours are reduced to the counted number;
            // otherwise pixels are matched to the asset's colours and its size sets the index
            // count.
            if (pictureAsset.paletteAsset == null)
            {
                Dlog("1");
                PaletteIndexes = pictureAsset.colors;
                cq = new ColorQuantization(pix, PaletteIndexes, false, false);
            }
            else
            {
                Dlog("11");
                PaletteIndexes = pictureAsset.paletteAsset.Colors.Count;
                cq = new ColorQuantization(pix, pictureAsset.paletteAsset.Colors, false);
            }

            cq.BeginQuantization();

            Dlog($"PaletteIndexes: {PaletteIndexes}");
            Dlog($"RGBMap: {cq.RGBMap.Length}");

            // Row i of RGBMap becomes palette entry i, always fully opaque.
            WorkPalette.Clear();
            for (int i = 0; i < PaletteIndexes; i++)
            {
                int r = cq.RGBMap[i, 0];
                int g = cq.RGBMap[i, 1];
                int b = cq.RGBMap[i, 2];
                WorkPalette.Add(new Color32((byte) r, (byte) g, (byte) b, 255));
            }


            Dlog("3");
            Vector3 go = new Vector3(0, 0, -10);
            bool found = false;
            pixels = new PicturePixel[PictureSizeY, PictureSizeX];
            for (int y = 0; y < PictureSizeY; y++)
            {
                for (int x = 0; x < PictureSizeX; x++)
                {
                    // IndexMap is indexed [x, y] while pixels is [y, x]. A negative index marks a
                    // transparent pixel, stored as clear with target 1, and index k becomes target
                    // k+1 so that 0 is free for unstitched. For example, 0 becomes 1.
                    int targetColor = cq.IndexMap[x, y];
                    PicturePixel p = new PicturePixel()
                    {
                        IsClear = targetColor < 0,
                        targetColor = targetColor < 0 ? 1 : targetColor + 1,
                        currentColor = 0,
                    };
                    pixels[y, x] = p;
                    if (!found && !p.IsClear)
                    {
                        found = true;
                        go.x = x * cellSize;
                        go.y = y * cellSize;
                    }
                }
            }

            Dlog("4");
            // Listeners get the size and colour count before the cells exist, and
            // ArrangeCells(true) then forces every new cell to update.
            OnPictureLoaded.Invoke(PictureSizeX, PictureSizeY, PaletteIndexes);
            GenerateField();
            Dlog("5");
            ArrangeCells(true);
            errors.Clear();
            ready = true;
            PlayerInfo.Inventory.Set("mistakes", 0);
            Dlog("6");
            CheckIfComplete();
            Singleton<CameraController>.Instance.MoveTo(go);
        }

        /// <summary>
        /// Counts the distinct packed RGB values among pixels with any alpha, walking the pixels by
        /// one linear index. For example, with a width of 10, i=23 gives x=3, y=2.
        /// </summary>
        int CreatePalette(Texture2D image)
        {
            var colors = new HashSet<int>();
            for (int i = 0; i < image.width * image.height; i++)
            {
                int x = i % image.width;
                int y = i / image.width;
                var px32 = (Color32) image.GetPixel(x, y);
                if (px32.a > 0)
                {
                    int rgb = ColorQuantization.ToRGBFrom8Bit(px32.r, px32.g, px32.b);
                    colors.Add(rgb);
                }
            }

            Debug.Log("Found Colors:" + colors.Count);
            return colors.Count;
        }

        void Update()
        {
            if (!ready)
            {
                return;
            }

            // The last frame's cell is kept before the new one is computed, so the difference can
            // be passed on as the move direction.
            cameraOld = cameraThisFrame;

            MoveCameraEditor();

            // The cast truncates toward zero, so camera positions just either side of 0 map to the
            // same cell 0.
            cameraThisFrame.x = (int) (myCamera.transform.position.x / cellSize);
            cameraThisFrame.y = (int) (myCamera.transform.position.y / cellSize);
            // cameraOldOrtho starts at 0 and is updated only after an arrange, so the first ready
            // frame always counts as a zoom and forces a full update.
            bool camZoomed = !(cameraOldOrtho == myCamera.orthographicSize);

            cameraMoved = cameraOld != cameraThisFrame;

            if (cameraMoved || camZoomed)
            {
                ArrangeCells(camZoomed);
                cameraOldOrtho = myCamera.orthographicSize;
            }

            DrawPixel();
        }

        void ArrangeCells(bool forceUpdate)
        {
            // The visible corners are floored to cells, so a partly visible cell at the edge is
            // included in the range.
            Vector2Int lb = Vector2Int.FloorToInt((CameraUtility.LeftBottom(myCamera) / cellSize));
            Vector2Int rt = Vector2Int.FloorToInt((CameraUtility.RightTop(myCamera) / cellSize));
            OnCameraMoved.Invoke(cameraThisFrame, (cameraThisFrame - cameraOld), lb, rt, forceUpdate);
        }

        private void MoveCameraEditor()
        {
            // Moves 10 cells per second: 6.4 units/s, or about 0.107 units per frame at 60 fps.
            // Keys pressed together add, which gives diagonal moves.
            float step = 10f * cellSize * Time.deltaTime;
            Vector3 position = myCamera.transform.position;
            if (Input.GetKey(KeyCode.LeftArrow))
            {
                position.x -= step;
            }

            if (Input.GetKey(KeyCode.RightArrow))
            {
                position.x += step;
            }

            if (Input.GetKey(KeyCode.UpArrow))
            {
                position.y += step;
            }

            if (Input.GetKey(KeyCode.DownArrow))
            {
                position.y -= step;
            }

            myCamera.transform.position = position;
        }


        /// <summary>
        /// Mistakes are a set of cells, so the same cell reported twice counts once; the count
        /// moves on from the one a restored work starts with.
        /// </summary>
        public static void SetMistake(DynamicCell dc)
        {
            if (errors.Add(dc))
            {
                PlayerInfo.Inventory.Add("mistakes", 1);
            }
        }

        /// <summary>
        /// Only a cell that is in the set lowers the count, so clearing a cell that was never
        /// registered, such as one counted by LoadWip, leaves it unchanged.
        /// </summary>
        public static void ClearMistake(DynamicCell dc)
        {
            if (errors.Remove(dc))
            {
                PlayerInfo.Inventory.Add("mistakes", -1);
            }
        }


        /// <summary>
        /// pixels is not changed here. CheckIfComplete reads it after the OnPixelSet handlers have
        /// run, so any change they make to pixels is counted.
        /// </summary>
        public void SetPixel(Vector2Int pixel, int indexColor)
        {
            var finalColor = WorkPalette.GetColor(indexColor);

            Dirty = true;

            OnPixelSet?.Invoke(pixel, finalColor);

            // Every call scans the whole picture, so each stitch costs PictureSizeX·PictureSizeY
            // checks.
            CheckIfComplete();
        }

        /// <summary>
        /// Wrong stitches are reset to unstitched rather than to their target. OnRefreshField then
        /// lets views redraw from pixels.
        /// </summary>
        public void ClearAllMistakes()
        {
            errors.Clear();
            PlayerInfo.Inventory.Set("mistakes", errors.Count);
            foreach (var px in pixels)
            {
                if (px.IsMistakePixel)
                {
                    px.currentColor = 0;
                }
            }

            OnRefreshField?.Invoke();
        }

        /// <summary>
        /// Returns the world position of the first mistake in row order, at the camera's depth. If
        /// there are none, it returns the current camera position, so moving there leaves the
        /// camera still.
        /// </summary>
        public static Vector3 GetMistakeCell()
        {
            for (int y = 0; y < PictureSizeY; y++)
            {
                for (int x = 0; x < PictureSizeX; x++)
                {
                    var px = pixels[y, x];
                    if (px.IsMistakePixel)
                    {
                        Dlogf("Mistake cell: {0},{1}",x,y);
                        return new Vector3(x * cellSize, y * cellSize, -10);
                    }
                }
            }

            Dlog("Mistake is zero");
            return Camera.main.transform.position;
        }

        void CheckIfComplete()
        {
            int uc = CountUnstitchedCells();
            Debug.Log("Unstitched pixels:" + uc);
            // Sharing runs on every call while nothing is left unstitched, not only the first
            // time, and never off-device.
            if (uc == 0 && CoreManager.IsDevice)
            {
                Share();
            }
        }

        /// <summary>
        /// Save runs synchronously between showing and hiding the preloader, and its PNG path is
        /// the file handed to the share sheet.
        /// </summary>
        private void Share()
        {
            MNP.ShowPreloader("Ready!", "Saving...");
            var filename = Field.Save();
            MNP.HidePreloader();
            new NativeShare()
                .AddFile(filename)
                .SetSubject("Cross Stitch Blitz").SetText("This is my cross stitched work!")
                .Share();
            AnalyticsController.Complete(PictureSizeX, PictureSizeY);
            AnalyticsController.Scene("share");
        }

        /// <summary>
        /// Clear pixels count as done. For a 10×10 picture with 20 clear pixels and 50 right ones,
        /// the result is 100 − 70 = 30.
        /// </summary>
        public int CountUnstitchedCells()
        {
            int complete = 0;
            for (int y = 0; y < PictureSizeY; y++)
            {
                for (int x = 0; x < PictureSizeX; x++)
                {
                    var px = pixels[y, x];
                    if (px.IsRightColorSet)
                    {
                        complete++;
                    }
                }
            }

            return PictureSizeX * PictureSizeY - complete;
        }

        private void DrawPixel()
        {
            // Off-device, holding Q stitches the cell under the mouse every frame, and releasing
            // it ends drawing.
            if (!CoreManager.IsDevice)
            {
                if (Input.GetKey(KeyCode.Q))
                {
                    SetPixelEditor();
                }
                else
                {
                    isDrawing = false;
                }

                return;
            }

            // Any touch count other than one, such as a two-finger gesture, stops drawing so that
            // it does not stitch.
            if (Input.touchCount != 1)
            {
                isDrawing = false;
                return;
            }

            // Touches over interface objects are ignored without changing the drawing state.
            if (Utility.Utility.IsTapOverGameObject())
            {
                return;
            }

            var touchPos = Input.mousePosition;

            var v = myCamera.ScreenToWorldPoint(new Vector3(touchPos.x, touchPos.y, myCamera.nearClipPlane));
            var pixel = new Vector2Int((int) (v.x / cellSize), (int) (v.y / cellSize));

            switch (Input.touches[0].phase)
            {
                case TouchPhase.Began:
                {
                    isDrawing = true;
                    previousPixel = v;
                    if (pixel.x >= 0 && pixel.x < PictureSizeX && pixel.y >= 0 && pixel.y < PictureSizeY)
                    {
                        OnPixelClick?.Invoke(pixel);
                    }

                    previousPixel = v;
                    break;
                }
                case TouchPhase.Moved:
                {
                    isDrawing = true;
                    Debug.Log("Moving");
                    // (-1,-1) lies outside the picture, so it never hides an in-range cell. Ten
                    // evenly spaced points from the last position to this one fill gaps in a fast
                    // swipe. For example, going from x=0.1 to 1.38 emits cells 0, 1 and 2 once
                    // each, re-emitting the start cell. A swipe crossing more than 10 cells in one
                    // frame can still skip some.
                    Vector2Int oldPixel = Vector2Int.one * -1;
                    const int interpolate = 10;
                    for (var index = 1; index <= interpolate; index++)
                    {
                        var c = Vector3.Lerp(previousPixel, v, ((float) index) / interpolate);
                        var p = new Vector2Int((int) (c.x / cellSize), (int) (c.y / cellSize));
                        if (oldPixel == p)
                        {
                            continue;
                        }

                        if (p.x >= 0 && p.x < PictureSizeX && p.y >= 0 && p.y < PictureSizeY)
                        {
                            OnPixelClick?.Invoke(p);
                        }

                        oldPixel = p;
                    }

                    previousPixel = v;
                    break;
                }
                case TouchPhase.Stationary:
                    break;
                case TouchPhase.Ended:
                    isDrawing = false;
                    break;
                case TouchPhase.Canceled:
                    isDrawing = false;
                    break;
                // Unity's touch phases are all covered above, so this branch is not reached.
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Stitches at the mouse position with the same cell mapping and bounds check as a tap, and
        /// it records the position as the start for a later move.
        /// </summary>
        private void SetPixelEditor()
        {
            var touchPos = Input.mousePosition;
            var v = myCamera.ScreenToWorldPoint(new Vector3(touchPos.x, touchPos.y, myCamera.nearClipPlane));
            var pixel = new Vector2Int((int) (v.x / cellSize), (int) (v.y / cellSize));
            if (pixel.x >= 0 && pixel.x < PictureSizeX && pixel.y >= 0 && pixel.y < PictureSizeY)
            {
                OnPixelClick?.Invoke(pixel);
            }

            previousPixel = v;
        }
    }
}
