// Stand-in for PolyNav (PolyNav2D, PolyNavAgent): the agent walks its transform straight toward
// its destination at maxSpeed each frame and calls back true on arrival; the map is a blank
// component that marks the walkable area.
using System;
using UnityEngine;

public class PolyNav2D : MonoBehaviour
{
}

public class PolyNavAgent : MonoBehaviour
{
    public float maxSpeed = 3.5f;
    public float stoppingDistance = 0.1f;

    Vector2? destination;
    Action<bool> reached;

    public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }
    public Vector2 movingDirection { get; private set; }

    /// <summary>Starts walking; an agent already within its stopping distance arrives at once.</summary>
    public bool SetDestination(Vector2 goal, Action<bool> callback)
    {
        Stop();
        if (Vector2.Distance(position, goal) <= stoppingDistance) { callback?.Invoke(true); return true; }
        destination = goal;
        reached = callback;
        return true;
    }

    public void Stop()
    {
        destination = null;
        reached = null;
        movingDirection = Vector2.zero;
    }

    void Update()
    {
        if (destination == null) return;
        var goal = destination.Value;
        var offset = goal - position;
        movingDirection = offset.normalized;
        var step = maxSpeed * Time.deltaTime;
        if (offset.magnitude - step > stoppingDistance) { position += movingDirection * step; return; }
        position = goal;
        var callback = reached;
        Stop();
        callback?.Invoke(true);
    }
}
