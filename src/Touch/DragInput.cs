/*
 * Turns the primary mouse button's press, its movement while held and its release into three UniRx
 * streams of world positions, which consumers reach through the three narrow interfaces. Update
 * polls Input once a frame and converts each screen position with Camera.main.ScreenToWorldPoint;
 * a frame without a main camera sends nothing.
 */
using System;
using UnityEngine;
using UniRx;

namespace UnityGame.Touch
{
    public interface IObservableDragStart
    {
        IObservable<Vector3> OnDragStart();
    }

    public interface IObservableDrag
    {
        IObservable<Vector3> OnDrag();
    }

    public interface IObservableDragEnd
    {
        IObservable<Vector3> OnDragEnd();
    }

    /// <summary>
    /// Press, move and release of the primary pointer, as world positions through Camera.main.
    /// </summary>
    public class DragInput : MonoBehaviour, IObservableDragStart, IObservableDrag, IObservableDragEnd
    {
        #region Field

        /// <summary>
        /// The subjects are never completed or disposed here, so a subscription lasts until its
        /// subscriber disposes it.
        /// </summary>
        private Subject<Vector3> _DragStartStream = new Subject<Vector3>();
        private Subject<Vector3> _DragStream = new Subject<Vector3>();
        private Subject<Vector3> _DragEndStream = new Subject<Vector3>();

        private bool _IsDragging;
        /// <summary>
        /// Holds the screen position, not the world position, of the last event sent, so a move is
        /// detected by comparing pixels with it.
        /// </summary>
        private Vector3 _LastScreenPos;

        #endregion

        #region MonoBehaviour

        private void Update()
        {
            var cam = Camera.main;
            if (cam == null)
            {
                return;
            }

            var screenPos = Input.mousePosition;
            if (Input.GetMouseButtonDown(0))
            {
                _IsDragging = true;
                _LastScreenPos = screenPos;
                _DragStartStream.OnNext(cam.ScreenToWorldPoint(screenPos));
            }
            else if (_IsDragging && screenPos != _LastScreenPos
                && (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)))
            {
                // Only moves are sent, not a pointer held still; a move in the release frame is
                // sent before the release.
                _LastScreenPos = screenPos;
                _DragStream.OnNext(cam.ScreenToWorldPoint(screenPos));
            }

            // This check sits outside the else chain so that a frame holding both a press and a
            // release still sends start, then end.
            if (_IsDragging && Input.GetMouseButtonUp(0))
            {
                _IsDragging = false;
                _DragEndStream.OnNext(cam.ScreenToWorldPoint(screenPos));
            }
        }

        #endregion

        #region Public

        /// <summary>
        /// Each getter hands out the subject itself, so all subscribers share one hot stream and
        /// see only the events raised after they subscribe.
        /// </summary>
        public IObservable<Vector3> OnDragStart()
        {
            return _DragStartStream;
        }

        public IObservable<Vector3> OnDrag()
        {
            return _DragStream;
        }

        public IObservable<Vector3> OnDragEnd()
        {
            return _DragEndStream;
        }

        #endregion
    }
}
