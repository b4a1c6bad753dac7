/// <summary>
///  挂载到精灵上面，使精灵始终朝向摄像机
///  
///  目的：如果旋转的是摄像机，而精灵没有随着摄像机旋转，那么精灵看起来像是转动了
///  
/// </summary>
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Sets its forward to the main camera's forward once in Start; after the camera turns,
/// LookToCamera must run again, and the context menu entry runs it too.
/// </summary>
public class Sprite2D : MonoBehaviour
{
    private void Start()
    {
        LookToCamera();
    }

    [ContextMenu("朝向摄像机")]
    public void LookToCamera()
    {
        Vector3 targetDir = Camera.main.transform.forward;
        transform.forward = targetDir;
    }
}
