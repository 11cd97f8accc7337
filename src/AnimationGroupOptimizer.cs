/*
 * Pairs animation clips with the transforms they drive and lists transforms kept visible; on Start
 * the component registers itself with Game.game through AddAnimationGroupOptimizer.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AnimationGroupToggleData {
    public AnimationClip animationClip;
    public Transform animationGroup;
}

public class AnimationGroupOptimizer : MonoBehaviour {

    public List<AnimationGroupToggleData> animations = new List<AnimationGroupToggleData>();
    public List<Transform> alwaysVisible = new List<Transform>();

    // Use this for initialization
    void Start () {
        Game.game.AddAnimationGroupOptimizer(this);
    }

    // Update is called once per frame
    void Update () {
    
    }

    public void Toggle(string animationName) {
        foreach (var item in animations)
        {
        }
    }
}
