/*
 * Sets the global _DayCycle shader value to 0 when the scene starts.
 */
using UnityEngine;

public class MenuDaytimeOutlineFix : MonoBehaviour
{
    void Start()
    {
        Shader.SetGlobalFloat("_DayCycle", 0);
    }
}
