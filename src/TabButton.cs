/*
 * Tab header that stores an Id and a click callback. OnClick reports the Id to that callback,
 * while Activate and Deactivate toggle the optional highlight object.
 */
using System;
using Boomlagoon.JSON;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class TabButton : MonoBehaviour
{
    public string Id;
    private Action<string> OnClickAction;
    public GameObject Active;
    public Button Button;

    void Awake()
    {
        // Replaces any Button assigned in the inspector with the Button component on this object.
        Button = GetComponent<Button>();
    }

    public void Activate()
    {
        if (Active != null)
        {
            Active.SetActive(true);
        }
    }

    public void Deactivate()
    {
        if (Active != null)
        {
            Active.SetActive(false);
        }
    }

    public void Initialize(Action<string> onClickAction)
    {
        OnClickAction = onClickAction;
    }

    /// <summary>
    /// Does nothing until Initialize has supplied a callback.
    /// </summary>
    public void OnClick()
    {
        if (OnClickAction != null)
        {
            OnClickAction(Id);                
        }
    }

}
