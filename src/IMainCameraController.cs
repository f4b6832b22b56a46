/*
 * Camera holder contract: camera, cullable camera, transform, and enable or disable calls.
 */
using UnityEngine;

public interface IMainCameraController
{
    Camera GetCamera();
    
    CullableCamera GetCullableCamera();

    Transform GetTrans();

    void EnableCamera();
    
    void DisableCamera();
}
