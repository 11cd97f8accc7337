// Stand-in for the gesture library (IT_Gesture, DragInfo): reads the engine's touch each frame
// and raises drag start (a press moved beyond a few pixels), dragging (each frame it moves),
// drag end (release after dragging, with the last move's delta) and short tap (release within
// 0.3 s with little movement).
using System;
using UnityEngine;

public class DragInfo
{
    public Vector2 pos;
    public Vector2 delta;
    public DragInfo(Vector2 pos, Vector2 delta) { this.pos = pos; this.delta = delta; }
}

public static class IT_Gesture
{
    const float DragPixels = 10f, TapSeconds = 0.3f;
    static Action<DragInfo> dragStart, dragging, dragEnd;
    static Action<Vector2> shortTap;
    static bool pressed, isDragging;
    static Vector2 startPos, lastDelta;
    static float startTime;

    public static event Action<DragInfo> onDraggingStartE { add { Hook(); dragStart += value; } remove { dragStart -= value; } }
    public static event Action<DragInfo> onDraggingE { add { Hook(); dragging += value; } remove { dragging -= value; } }
    public static event Action<DragInfo> onDraggingEndE { add { Hook(); dragEnd += value; } remove { dragEnd -= value; } }
    public static event Action<Vector2> onShortTapE { add { Hook(); shortTap += value; } remove { shortTap -= value; } }

    static void Hook()
    {
        Engine.Frame -= Read;
        Engine.Frame += Read;
    }

    static void Read()
    {
        if (Input.touchCount == 0) { pressed = isDragging = false; return; }
        var touch = Input.GetTouch(0);
        if (touch.phase == TouchPhase.Began || !pressed)
        {
            pressed = true;
            isDragging = false;
            startPos = touch.position;
            startTime = Time.unscaledTime;
            lastDelta = Vector2.zero;
            // Pressed and freed within one frame: a tap.
            if (Input.GetMouseButtonUp(0)) { pressed = false; shortTap?.Invoke(touch.position); }
            return;
        }
        if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
        {
            pressed = false;
            if (isDragging) dragEnd?.Invoke(new DragInfo(touch.position, lastDelta));
            else if (Time.unscaledTime - startTime <= TapSeconds && Vector2.Distance(touch.position, startPos) <= DragPixels) shortTap?.Invoke(touch.position);
            isDragging = false;
            return;
        }
        if (touch.deltaPosition == Vector2.zero) return;
        lastDelta = touch.deltaPosition;
        if (!isDragging)
        {
            if (Vector2.Distance(touch.position, startPos) <= DragPixels) return;
            isDragging = true;
            dragStart?.Invoke(new DragInfo(touch.position, lastDelta));
        }
        dragging?.Invoke(new DragInfo(touch.position, lastDelta));
    }
}
