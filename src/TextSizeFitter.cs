using UnityEngine;

public class TextSizeFitter : MonoBehaviour
{
}
