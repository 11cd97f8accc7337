/*
 * Collects every Image component under this object, including inactive ones and its own, when it
 * starts, and keeps them in one list. Lookups by object name or by sprite name scan that list in
 * order and return the first match or null. It can also take the first child of another holder,
 * reparent it here and place it at the return point's local position.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
public class LevelImagesHolder : MonoBehaviour 
{
	public Sprite softCurrencyImage;
	public Sprite hardCurrencyImage;
	[HideInInspector]public List<Image> levelImages;
	public GameObject returnPoint;


	void Start () {
		// The list is public and serialized, so clearing it first keeps entries from being added
		// twice.
		levelImages.Clear();
		foreach( Image image in gameObject.transform.GetComponentsInChildren<Image>(true) ) {
			levelImages.Add(image);
		}
	}

	public Image FindShopImageByName(string name)
	{
		foreach( Image image in levelImages ) {
			if ( image.gameObject.name == name ) {
				return image;
			}
		}
		return null;
	}

	public Image FindShopImageBySpriteName(string name)
	{
		foreach( Image image in levelImages ) {
			if ( image.sprite.name == name ) {
				return image;
			}
		}
		return null;
	}

	public void ReturnImageFromHolderToReturnPoint(GameObject imageHolder)
	{
		if (imageHolder.transform.childCount > 0)
		{
			GameObject image = imageHolder.transform.GetChild(0).gameObject;
			Vector3 returnpointPosition = returnPoint.transform.localPosition;
			// Reparenting keeps the world position, so the next line then sets the local position.
			image.transform.parent = gameObject.transform;
			image.transform.localPosition = returnpointPosition;
		}
	}
}
