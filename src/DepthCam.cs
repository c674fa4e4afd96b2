/*
 * Makes the Camera on this object render a depth texture, in edit mode as well as in play.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DepthCam : MonoBehaviour
{
    void Awake()
    {
        GetComponent<Camera>().depthTextureMode = DepthTextureMode.Depth;
    }
}
