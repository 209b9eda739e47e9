using UnityEngine;
using EZCameraShake;


// A simple example of how to use distance to change magnitude of shake
public class ShakeByDistance : MonoBehaviour
{

    //--------------------
    // Inspector
    //--------------------
    public GameObject Player;
    public float Distance = 10;

    //--------------------
    // Private
    //--------------------
    private CameraShakeInstance _shakeInstance;

    void Start()
    {
        // One ongoing shake; Update only rescales its magnitude.
        _shakeInstance = CameraShaker.GetInstance("Main Camera").StartShake(2, 14, 0);
    }

    void Update()
    {
        float range = Vector3.Distance(Player.transform.position, transform.position);
        // Full shake at distance 0 and none at Distance or beyond; for example, 5 of 10 gives 0.5.
        _shakeInstance.ScaleMagnitude = 1 - Mathf.Clamp01(range / Distance);
    }
}
