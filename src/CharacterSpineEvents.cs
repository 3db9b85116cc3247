/*
 * When Throw is called, it logs the event and launches the linked FishingLine.
 */
using UnityEngine;

public class CharacterSpineEvents : MonoBehaviour
{
    public FishingLine fishingLine;
    public void Throw()
    {
        Debug.Log("Throw event");
        fishingLine.Launch();
    }
}
