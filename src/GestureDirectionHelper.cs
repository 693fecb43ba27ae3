/*
 * Turns a drag into one of the four straight directions. It takes the swipe direction of the
 * normalized drag delta, and if that is a diagonal, it sends the drag to one of the two
 * neighbouring axes by the side of the 45-degree diagonal its angle falls on.
 */
using UnityEngine;

/// <summary>
/// Gesture direction helper. Used to identify directions that are exclusive
/// These include: Up Right, Up Left, Down Right, Down Left
/// </summary>
public static class GestureDirectionHelper
{
    public static FingerGestures.SwipeDirection GetRealDirection(this DragGesture gesture)
    {
        var dir = FingerGestures.GetSwipeDirection(gesture.DeltaMove.normalized);
        var axis = gesture.DeltaMove.normalized;
        
        // The angle is in degrees, counterclockwise from +x. For example, a delta of (-0.5, 0.8)
        // gives about 122, which under UpperLeftDiagonal lies inside (90, 135) and becomes Up. The
        // bounds are exclusive, so exactly 135 becomes Left.
        var angle = FingerGestures.NormalizeAngle360(Mathf.Rad2Deg * Mathf.Atan2(axis.y,axis.x));
        
        switch(dir)
        {
        case FingerGestures.SwipeDirection.UpperLeftDiagonal :
            if (angle > 90 && angle < 135) dir = FingerGestures.SwipeDirection.Up;
            else dir = FingerGestures.SwipeDirection.Left;
            break;
        case FingerGestures.SwipeDirection.UpperRightDiagonal :
            if (angle > 0 && angle < 45) dir = FingerGestures.SwipeDirection.Right;
            else dir = FingerGestures.SwipeDirection.Up;
            break;
        case FingerGestures.SwipeDirection.LowerLeftDiagonal :
            if (angle > 180 && angle < 225) dir = FingerGestures.SwipeDirection.Left;
            else dir = FingerGestures.SwipeDirection.Down;
            break;
        case FingerGestures.SwipeDirection.LowerRightDiagonal :
            if (angle > 270 && angle < 315) dir = FingerGestures.SwipeDirection.Down;
            else dir = FingerGestures.SwipeDirection.Right;
            break;
        }

        return dir;
    }
}
