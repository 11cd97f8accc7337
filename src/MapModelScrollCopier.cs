/*
 * After each frame's Update, copies the scroll map's UI y onto this object's y, scaled by 10.08
 * over 2046, and leaves x and z alone. A UI offset of 2046 gives a model y of 10.08.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapModelScrollCopier : MonoBehaviour {

    public RectTransform scrollMapRect;
    public const float MODEL_SCREEN_HEIGHT = 10.08f;
    public const float RECT_SCREEN_HEIGHT = 2046;

    private void Start()
    {
    }

    private void LateUpdate()
    {
        Vector3 uiMapPos;
        float newYModelPos;

        uiMapPos = scrollMapRect.localPosition;
        newYModelPos = uiMapPos.y * MODEL_SCREEN_HEIGHT / RECT_SCREEN_HEIGHT;

        gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, newYModelPos, gameObject.transform.localPosition.z);
    }
}
