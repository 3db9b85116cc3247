/*
 * Instantiates the ingredient prefab locally, without networking, within randomArea of this object
 * on x and z.
 */
using UnityEngine;
using UnityEngine.InputSystem.LowLevel;

public class SpawnIngredient : MonoBehaviour
{
    public CauldronIngredient ingredient;

    public float randomArea = 1;
    
    public void Spawn()
    {
        Instantiate(ingredient, transform.position + new Vector3(Random.Range(-1.0f,1.0f), 0, Random.Range(-1.0f,1.0f)) * randomArea,Quaternion.identity);
    }
}
