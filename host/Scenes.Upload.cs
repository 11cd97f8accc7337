using TabTale;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The config upload screen: one object whose OnGUI draws the upload buttons.</summary>
    static partial void UploadConfigScene()
    {
        new GameObject("UploadConfig").AddComponent<UploadConfigController>();
    }
}
