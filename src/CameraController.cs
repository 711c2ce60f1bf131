/*
 * Pans and zooms an orthographic camera from two-finger touches: fingers moving the same way drag
 * the camera, opposing fingers pinch its orthographic size, and both reset TouchThreshold, which
 * counts down while no finger is down. ZoomSet clamps the size between 6 and ZoomMax and raises
 * OnCameraZoom; MoveTo tweens the camera and blocks touch handling until the tween ends.
 */
using System;
using UnityEngine;
using cymerel.Utility;

namespace cymerel {
	public class CameraController : Singleton<CameraController> {
		static Camera myCamera;
		Ray yellowRay;
		RaycastHit theHit;
		int ignoreMask;
		Vector3 onTHINGPointBegin;
		Vector3 onTHINGPointEnd;
		Vector3 startedAtGlasswise;

		public delegate void OnCameraZoomDelegate(float s);
		const float touchThreshold = 0.5f;
		public static float TouchThreshold;
		public static bool uiTouch;
		public event OnCameraZoomDelegate OnCameraZoom;

		void Awake() {
			myCamera = GetComponent<Camera>();
		}

		void Update() {
			if(isMoving) return;
			if (Input.touches.Length == 0) {
				// With no finger down this keeps falling each frame with no floor, so it measures
				// time since the last pan or pinch.
				TouchThreshold -= Time.deltaTime;
			}
			uiTouch = Input.GetMouseButton(0) && Utility.Utility.IsTapOverGameObject();
			if (Input.touches.Length == 2) {
				// Store both touches.
				var touchZero = Input.GetTouch(0);
				var touchOne = Input.GetTouch(1);

				// Find the position in the previous frame of each touch.
				var touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
				var touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

				// The sign of the dot product of both finger movements picks the gesture: positive
				// means they move the same way and pans, zero or negative pinches.
				float dot = Vector2.Dot(touchZero.deltaPosition, touchOne.deltaPosition);
				if (dot > 0) {

					var touchZeroWorld = myCamera.ScreenToWorldPoint(touchZero.position);
					var touchZeroPrevWorld = myCamera.ScreenToWorldPoint(touchZeroPrevPos);

					if (Input.touches[0].phase != TouchPhase.Moved) return;
					var diff = touchZeroWorld - touchZeroPrevWorld;
					diff.z = 0;
					// Subtracting the first finger's world-space movement keeps the touched point
					// under it; z is zeroed so the camera keeps its depth.
					transform.position -= diff;
					TouchThreshold = touchThreshold;
				}	else 	 {
					if (dot < 0.2f) {
						var touchZeroWorld = myCamera.ScreenToWorldPoint(touchZero.position);
						var touchZeroPrevWorld = myCamera.ScreenToWorldPoint(touchZeroPrevPos);
						var touchOneWorld = myCamera.ScreenToWorldPoint(touchOne.position);
						var touchOnePrevWorld = myCamera.ScreenToWorldPoint(touchOnePrevPos);
						var prevTouchDeltaMag = (touchZeroPrevWorld - touchOnePrevWorld).magnitude;
						var touchDeltaMag = (touchZeroWorld - touchOneWorld).magnitude;
						var curZoom = myCamera.orthographicSize;
						// Ratio of old to new finger distance: fingers spreading from 2 to 4 units
						// give 0.5, so a size of 10 becomes 5, zooming in.
						var koeff = prevTouchDeltaMag/touchDeltaMag;
						ZoomSet(curZoom*koeff);
						TouchThreshold = touchThreshold;
					}
				}
			}
		}
		public static float ZoomMax = 20;
		public static void ZoomIn(float f) {
			var ss = myCamera.orthographicSize;
			ss += f;
			ZoomSet(ss);
		}
		bool isMoving;
		Vector3 targetPosition;

		public void MoveTo(Vector3 pos) {
			if (isMoving) return;
			isMoving = true;
			LeanTween
				.move(gameObject, pos, 0.5f)
				.setEase(LeanTweenType.easeInOutSine)
				.setOnComplete(() => { isMoving = false; });
		}
		public static void ZoomSet(float s) {
			// Example: 3 becomes 6 and 25 becomes 20 with the default ZoomMax.
			s = Math.Max(6,s);
			s = Math.Min(ZoomMax,s);
			myCamera.orthographicSize = s;
			if (Instance.OnCameraZoom != null) Instance.OnCameraZoom(s);
		}
	}
}
