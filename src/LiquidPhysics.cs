/*
 * Tells any CauldronIngredient that enters this trigger collider that it has entered the liquid.
 */
using UnityEngine;

public class LiquidPhysics : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<CauldronIngredient>())
        {
            other.GetComponent<CauldronIngredient>().EnterOnLiquid();
        }
    }
}
