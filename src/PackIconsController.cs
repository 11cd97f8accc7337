using System.Collections.Generic;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows up to Thumbs.Length distinct pack images in the order they first arrive.
/// </summary>
public class PackIconsController : GameView
{
    public Image[] Thumbs;
    public List<string> _images = new List<string>();
    HashSet<string> _hash = new HashSet<string>();
    
    [Inject]
    public SpriteStorage SpriteStorage { get; set; }
    
    public void SetThumb(string image)
    {
        Debug.Log("Pack Icons Controller " + image);
        // A duplicate image is skipped, and so is any image once every Thumbs entry is filled.
        if ((_hash.Contains(image) == false || _hash.Count == 0) && _images.Count < Thumbs.Length)
        {
            _hash.Add(image);
            _images.Add(image);
            Thumbs[_images.Count - 1].sprite = SpriteStorage.Get(image);
        }
    }
}
