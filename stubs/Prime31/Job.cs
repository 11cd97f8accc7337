// Stand-in for Prime31's Job: a coroutine job run on the engine's coroutines through a hidden,
// kept-alive MonoBehaviour; OnJobComplete tells whether it was killed.
using System;
using System.Collections;
using UnityEngine;

public class Job
{
    class Runner : MonoBehaviour { }
    static Runner runner;

    readonly IEnumerator routine;
    Coroutine coroutine;

    public bool running { get; private set; }
    public event Action<bool> OnJobComplete;

    public Job(IEnumerator routine, bool shouldStart = true)
    {
        this.routine = routine;
        if (shouldStart) Start();
    }

    public static Job Make(IEnumerator routine, bool shouldStart = true) { return new Job(routine, shouldStart); }

    public void Start()
    {
        if (running) return;
        if (runner == null)
        {
            var go = new GameObject("Job Manager");
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<Runner>();
        }
        running = true;
        coroutine = runner.StartCoroutine(Run());
    }

    /// <summary>
    /// Unlike Prime31's Job, this stub has no pause or unpause; the routine ends only by finishing
    /// or by Kill.
    /// </summary>
    IEnumerator Run()
    {
        yield return routine;
        running = false;
        OnJobComplete?.Invoke(false);
    }

    public void Kill()
    {
        if (!running) return;
        running = false;
        if (runner != null) runner.StopCoroutine(coroutine);
        OnJobComplete?.Invoke(true);
    }
}
