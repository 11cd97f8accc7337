/*
 * Moves this layer along x by the camera's x change since the last UpdateParallax call, times
 * ParallaxSpeed; the corridor calls it after moving the camera.
 */
using UnityEngine;

public class ParallaxLayer : MonoBehaviour
{
    public float ParallaxSpeed;
    public Camera Camera;

    private float _deltaX;
    private float _lastCameraX;

    private void Start()
    {
        // Seeding from the starting camera position avoids a jump on the first update.
        _lastCameraX = Camera.transform.position.x;
    }

    public void UpdateParallax()
    {
        _deltaX = Camera.transform.position.x - _lastCameraX;
        _lastCameraX = Camera.transform.position.x;
        
        transform.position += Vector3.right * (_deltaX * ParallaxSpeed);
    }
}
