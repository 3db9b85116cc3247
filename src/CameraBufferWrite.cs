using UnityEngine;

[ExecuteAlways]
[RequireComponent(typeof(Camera))]
public class CameraBufferWrite : MonoBehaviour
{
    public DepthTextureMode m_depthTextureMode;
    // Start is called before the first frame update
    void Start()
    {
        GetComponent<Camera>().depthTextureMode = m_depthTextureMode;
    }
}
