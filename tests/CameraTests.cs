/*
 * Checks the camera under the host's scripted input. Two moving fingers pan it, spreading or
 * closing them zooms within ZoomMax, the zoom button steps it, and the find-mistake button glides
 * it onto a cell. A second test checks the edge helpers on a bare camera.
 */
using cymerel;
using cymerel.Utility;
using UnityEngine;
using Xunit;

public class CameraTests : GameTest
{
    [Fact]
    public void TwoFingersPanTogetherPinchWithinLimitsAndMoveToTweens()
    {
        Start(device: true);
        Open(0);
        var camera = Camera.main;
        float max = CameraController.ZoomMax;
        Assert.Equal(max, camera.orthographicSize);

        Run("touches 500 900 600 900", "touches 540 900 640 900");
        // Both fingers moved 40 pixels right, so the camera moves 40 pixels left, each pixel being
        // 2 * orthographicSize / Screen.height world units.
        Assert.Equal(-40 * 2 * max / Screen.height, camera.transform.position.x, 3);
        Run("touches 300 900 900 900");
        Assert.Equal(6, camera.orthographicSize);
        Run("touches 580 900 620 900", "lift");
        Assert.Equal(max, camera.orthographicSize);

        Run("click btnZoomIn");
        Assert.Equal(max - 1, camera.orthographicSize);

        Choose(2);
        Tap(4, 3);
        Run("click btnFindMistake", "click btnFindMistake", "wait 0.2");
        Assert.NotEqual(4 * Field.cellSize, camera.transform.position.x, 3);
        Run("wait 0.4");
        Assert.Equal(4 * Field.cellSize, camera.transform.position.x, 3);
        Assert.Equal(3 * Field.cellSize, camera.transform.position.y, 3);
    }

    [Fact]
    public void EdgeHelpersUseTheScreenAspectAndHalfHeight()
    {
        var go = new GameObject("camera");
        go.transform.position = new Vector3(1, 2, -10);
        var camera = go.AddComponent<Camera>();
        Assert.Equal(new Vector3(1, 7, -10), camera.Top());
        // 2.8125 is the half-height 5 times the screen's width over height, which these sums put
        // at 0.5625.
        Assert.Equal(new Vector3(1 - 2.8125f, 2, -10), camera.Left());
        Assert.Equal(new Vector3(1 - 2.8125f, -3, -10), camera.LeftBottom());
        Assert.Equal(new Vector3(1 + 2.8125f, 7, -10), camera.RightTop());
        Assert.Empty(CameraUtility.GetObjectsUnderCursor("Default"));
    }
}
