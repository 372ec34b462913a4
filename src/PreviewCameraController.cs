/*
 * Sets this camera's viewport width to one over the main camera's aspect ratio.
 */
using UnityEngine;

public class PreviewCameraController : MonoBehaviour
{
    void Start() 
    {
        GetComponent<Camera>().rect = new Rect(0f, 0f, 1f / Camera.main.aspect, 1f);
    }
}
