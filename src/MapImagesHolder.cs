/*
 * Gathers the Images under this object at Start and looks one up by GameObject name or by sprite
 * name, returning the first match or null. It also moves a holder's first child back under this
 * object, at the return point's local position. Any lookup that runs before Start sees the list as
 * it was before the rebuild.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MapImagesHolder : MonoBehaviour
{
    public Sprite softCurrencyImage;
    public Sprite hardCurrencyImage;
    public GameObject returnPoint;

    [HideInInspector]
    public List<Image> shopImages;

    // Use this for initialization
    void Start ()
    {
        // Clearing first stops a rebuild from duplicating entries. The true argument includes
        // inactive children, and the result also includes an Image on this object itself.
        shopImages.Clear();

        Image[] componentsInChildren = gameObject.transform.GetComponentsInChildren<Image>(true);
        foreach (Image image in componentsInChildren)
        {
            shopImages.Add(image);
        }
	}

    public Image FindShopImageByName(string name)
    {
        foreach (Image image in shopImages)
        {
            // A destroyed Image compares equal to null in Unity, so such entries are logged and
            // skipped instead of being dereferenced.
            if (image == null)
            {
                Debug.Log("<<<++ FindShopImageByName image == null  name: " + name);

            } 

            if (image != null && image.gameObject.name == name)
            {
                return image;
            }
        }
        return null;
    }

    /// <summary>
    /// Matches on the sprite's asset name rather than the GameObject name. Returns the first match,
    /// or null. Destroyed entries and images without a sprite are skipped.
    /// </summary>
    public Image FindShopImageBySpriteName(string name)
    {
        foreach (Image image in shopImages)
        {
            if (image != null && image.sprite != null && image.sprite.name == name)
            {
                return image;
            }
        }
        return null;
    }

    public void ReturnImageFromHolderToReturnPoint(GameObject imageHolder)
    {
        // A holder with no children is left untouched, and only child 0 is moved.
        if (imageHolder.transform.childCount > 0)
        {
            GameObject VisitingImage = imageHolder.transform.GetChild(0).gameObject;

            if (VisitingImage != null && returnPoint != null)
            {
                Vector3 currentPos = returnPoint.transform.localPosition;

                // The image is reparented first, so the localPosition that follows is read in this
                // object's space.
                VisitingImage.transform.parent = gameObject.transform;
                VisitingImage.transform.localPosition = currentPos;
            }
        }
    }
}
