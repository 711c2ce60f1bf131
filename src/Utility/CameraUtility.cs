/*
 * Extension helpers for a 2D setup: picking colliders under the mouse on one named layer, and
 * world positions of the visible edges of an orthographic camera.
 */
using UnityEngine;

namespace cymerel.Utility
{
    public static class CameraUtility
    {
        public static RaycastHit2D[] GetObjectsUnderCursor(string layerThatReactsOnMouseClick)
        {
            // An unknown layer name gives -1 from NameToLayer; C# masks the shift count, so the
            // mask then selects layer 31.
            int layerMask = 1 << LayerMask.NameToLayer(layerThatReactsOnMouseClick);
            
            var mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            var point = new Vector2(mousePos.x, mousePos.y);
            
            // A zero direction makes this a point test: it returns every collider on the mask that
            // contains the cursor point.
            RaycastHit2D[] hits = Physics2D.RaycastAll(point, Vector2.zero, 1000f, layerMask);
            return hits;
        }

        public static Vector3 Top(this Camera myCamera)
        {
            // orthographicSize is half the visible height, so this is the centre of the top edge.
            return myCamera.transform.position + new Vector3(0, myCamera.orthographicSize, 0);
        }

        public static Vector3 Bottom(this Camera myCamera)
        {
            return myCamera.transform.position + new Vector3(0, -myCamera.orthographicSize, 0);
        }

        public static Vector3 Left(this Camera myCamera)
        {
            // Half width is half height times the screen aspect; with size 5 on 1920x1080 that is
            // 5 × 1.78 ≈ 8.89 units.
            var ratio = (float)Screen.width / (float)Screen.height;
            var width = myCamera.orthographicSize * ratio;
            var result = myCamera.transform.position;
            result.x = myCamera.transform.position.x - width;
            return result;
        }

        public static Vector3 Right(this Camera myCamera)
        {
            var ratio = (float)Screen.width / (float)Screen.height;
            var width = myCamera.orthographicSize * ratio;
            var result = myCamera.transform.position;
            result.x = myCamera.transform.position.x + width;
            return result;
        }

        public static Vector3 LeftBottom(this Camera myCamera)
        {
            var left = myCamera.Left();
            var bottom = myCamera.Bottom();
            return new Vector3(left.x, bottom.y, bottom.z);
        }

        public static Vector3 RightTop(this Camera myCamera)
        {
            var right = myCamera.Right();
            var top = myCamera.Top();
            return new Vector3(right.x, top.y, top.z);
        }
    }
}
