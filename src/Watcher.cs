/*
 * Plays a watcher character's animations through Animator triggers and animates a set of extra
 * objects, elementsForHide. These shrink out while the watcher watches and grow back when it
 * stops. The scale animation runs as a per-frame step added to the updater delegate that Update
 * invokes, and the step removes itself once the objects reach zero or full size. hidden records
 * which way the next toggle goes; the reset and enable paths also set it directly.
 * Level-initialized and revive signals are subscribed in Start and unsubscribed in OnDestroy, and
 * a level start resets the watcher to idle with the objects shown.
 */
using UnityEngine;
using TabTale;
using System.Collections.Generic;

public class Watcher : TabTale.GameView {
	public WatcherBeam watcherBeam;
	public Animator animator;

	/// <summary>
	/// Hashes compared with the current layer-0 state's shortNameHash to tell idle, watching and
	/// the transition into watching apart.
	/// </summary>
	int idleState = Animator.StringToHash ("Idle");
	int watchingState = Animator.StringToHash ("Watching");
	int idleToWatchingState = Animator.StringToHash ("IdleToWatching");

    /// <summary>
    /// These objects are toggled together. The toggle step reads element 0 and the last element, so
    /// it is only scheduled when the list is non-empty.
    /// </summary>
    public List<GameObject> elementsForHide = new List<GameObject>();
    Vector3 newLocalScale = new Vector3(0, 0, 0);
    /// <summary>
    /// Scale units per second. From scale 1, hiding takes about 0.1 s; from scale 0, showing takes
    /// about 0.5 s.
    /// </summary>
    float hideSpeed = 10;
    float showSpeed = 2;
    private delegate void Updater();
	Updater updater;
	float scaleFactor;
	/// <summary>
	/// True once the objects have been fully shrunk and deactivated. It decides whether the next
	/// toggle shrinks or grows.
	/// </summary>
	bool hidden;

    Vector3 _headmasterMovePos = Vector3.zero;

    [Inject]
    public LevelInitialized levelInitialized { get; set; }

    [Inject]
    public ReviveSuccess reviveSuccess { get; set; }

    protected override void Start()
    {
        base.Start();
        // Keeps updater non-null, so the call in Update cannot throw after the toggle step removes
        // itself.
        updater += Empty;
        levelInitialized.AddListener(OnLevelInitialized);
        reviveSuccess.AddListener(OnReviveSuccess);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        levelInitialized.RemoveListener(OnLevelInitialized);
        reviveSuccess.RemoveListener(OnReviveSuccess);
    }

    void Empty(){
	}

	/// <summary>
	/// Runs once per frame while subscribed. Shrinking applies only if hidden is false and the
	/// first object is active. Each x and y drop by hideSpeed*deltaTime; at 60 fps that is 10 ×
	/// 0.0167 ≈ 0.17 per frame, so about 6 frames from 1. Growing mirrors this up to 1, and any
	/// other state just unsubscribes.
	/// </summary>
	void ToggleVisibilityElementsForHide(){

        if (!hidden && elementsForHide[0].activeSelf == true)
        {
            for (int i = 0; i < elementsForHide.Count; i++)
            {
                newLocalScale = elementsForHide[i].transform.localScale;
                newLocalScale.x -= hideSpeed * Time.deltaTime;
                newLocalScale.y -= hideSpeed * Time.deltaTime;
                elementsForHide[i].transform.localScale = newLocalScale;

                // Completion is judged only on the last element, which assumes all the elements
                // shrink in step. The snap below removes any overshoot below 0.
                if (i == (elementsForHide.Count - 1))
                {
                    if(elementsForHide[i].transform.localScale.x <= 0)
                    {
                        hidden = true;
                        for (int j = 0; j < elementsForHide.Count; j++)
                        {
                            newLocalScale = elementsForHide[j].transform.localScale;
                            newLocalScale.x = 0;
                            newLocalScale.y = 0;
                            elementsForHide[j].transform.localScale = newLocalScale;
                            elementsForHide[j].SetActive(false);
                        }

                        updater -= ToggleVisibilityElementsForHide;
                    }
                }

            }

        }else if (hidden)
        {
            // An object already at full size has nothing to grow, so the step just removes itself.
            if(elementsForHide[0].transform.localScale.x < 1)
            {
                for (int i = 0; i < elementsForHide.Count; i++)
                {
                    if(elementsForHide[i].activeSelf == false)
                    {
                        // Objects were deactivated at the end of shrinking and must be reactivated
                        // before they can be seen growing.
                        elementsForHide[i].SetActive(true);
                    }
                    

                    newLocalScale = elementsForHide[i].transform.localScale;
                    newLocalScale.x += showSpeed * Time.deltaTime;
                    newLocalScale.y += showSpeed * Time.deltaTime;
                    elementsForHide[i].transform.localScale = newLocalScale;

                    if (i == (elementsForHide.Count - 1))
                    {
                        if (elementsForHide[i].transform.localScale.x >= 1)
                        {
                            hidden = false;
                            for (int j = 0; j < elementsForHide.Count; j++)
                            {
                                newLocalScale = elementsForHide[j].transform.localScale;
                                newLocalScale.x = 1;
                                newLocalScale.y = 1;
                                elementsForHide[j].transform.localScale = newLocalScale;
                            }

                            updater -= ToggleVisibilityElementsForHide;
                        }
                    }

                }

            }
            else
            {
                updater -= ToggleVisibilityElementsForHide;
            }

        }
        else
        {
            updater -= ToggleVisibilityElementsForHide;
        }
    }

	/// <summary>
	/// Shifts the parent 0.8 to the left and restores full scale. StopWatching undoes the shift and
	/// sets scale (0.3, 1, 1) only when watcherBeam.isPrincipal.
	/// </summary>
	public void StartWarning() {
		animator.SetTrigger ("warn");
        _headmasterMovePos = animator.gameObject.transform.parent.localPosition;
        _headmasterMovePos.x -= 0.8f;
        animator.gameObject.transform.parent.localPosition = _headmasterMovePos;
        animator.gameObject.transform.localScale = Vector3.one;
    }

    public void EndWarning() {
		animator.SetTrigger ("watch");
	}

	public void StartWatching() {
		AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
		DevDebug.Log (state.ToString());
		// Skips when already watching or moving into watching, so repeated calls neither retrigger
		// the animation nor flip the toy visibility back.
		if (state.shortNameHash != watchingState && state.shortNameHash != idleToWatchingState) {
			animator.SetTrigger ("watch");
			ToggleVisibilityOfWatcherToy ();
		}
	}

	public bool isWatching() {
		AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
		return state.shortNameHash == watchingState || state.shortNameHash == idleToWatchingState;
	}

	public void StopWatching() {
		// Schedules the same toggle step as StartWatching. Which way it goes depends on hidden at
		// the moment the step runs.
		ToggleVisibilityOfWatcherToy ();
		DevDebug.Log (animator.GetCurrentAnimatorStateInfo(0).ToString());
		animator.SetTrigger ("stop watching");
        if(watcherBeam.isPrincipal)
        {
            _headmasterMovePos = animator.gameObject.transform.parent.localPosition;
            _headmasterMovePos.x += 0.8f;
            animator.gameObject.transform.parent.localPosition = _headmasterMovePos;
            animator.gameObject.transform.localScale = new Vector3(0.3f, 1, 1);
        }
	}

	public void ResetWatcher() {
		if(animator.GetCurrentAnimatorStateInfo(0).shortNameHash != idleState) {
			animator.SetTrigger ("reset");
		}
		// Toy visibility is restored at once, without animation, whatever the animator state.
		ResetVisibilityOfWatcherToy ();
	}

	public void Distract() {
		EnableWatcherToy(false);
		animator.SetTrigger ("distract");
	}

	public void EndDistraction() {
		animator.SetTrigger ("end distraction");
		EnableWatcherToy(true);
	}

	public void StartDancing() {
		animator.SetTrigger ("dance start");
	}
	
	public void EndDancing() {
		animator.SetTrigger ("dance end");
	}

	public void StartWinAnimation() {
		animator.SetTrigger ("win");
	}
	
	public void StartFailAnimation() {
		animator.SetTrigger ("caught");
	}

	public void OnLevelInitialized (LevelData levelData) {
		ResetWatcher();
	}

    private void OnReviveSuccess(int additionalTimeRevive)
    {
    }

    private void ToggleVisibilityOfWatcherToy()
    {
       if (elementsForHide.Count > 0)
       {
            // Remove-then-add keeps at most one subscription, so repeated toggles do not run the
            // step twice per frame and double its speed.
            updater -= ToggleVisibilityElementsForHide;
            updater += ToggleVisibilityElementsForHide;
        }

    }

    private void ResetVisibilityOfWatcherToy()
    {
        hidden = false;

        for (int i = 0; i < elementsForHide.Count; i++)
        {
            elementsForHide[i].SetActive(true);
            elementsForHide[i].transform.localScale = Vector3.one;
        }
    }

    private void EnableWatcherToy(bool status)
    {
        // Keeps hidden consistent with this instant result, so a later animated toggle goes the
        // opposite way.
        hidden = !status;

        for (int i = 0; i < elementsForHide.Count; i++)
        {
            elementsForHide[i].transform.localScale = (status == false) ? Vector3.zero : Vector3.one;
            elementsForHide[i].SetActive(status);
        }
    }

    void Update () {
		updater ();
	}
}
