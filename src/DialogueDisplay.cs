using UnityEngine;

public class DialogueDisplay : MonoBehaviour
{
    public enum COORDINATES
    {
    }
}
