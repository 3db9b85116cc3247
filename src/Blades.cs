/*
 * Spins this object around its local z axis at bladesSpeed degrees per second.
 */
using UnityEngine;

public class Blades : MonoBehaviour
{
    [SerializeField]
    private float bladesSpeed = 10f;
    void Start()
    {
        
    }

    void Update()
    {
        transform.Rotate(0f, 0f, bladesSpeed * Time.deltaTime);
    }
}
