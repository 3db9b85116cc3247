/*
 * Declares no members; ExecuteInEditMode lets its callbacks also run in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class WebCSVLoader : MonoBehaviour
{
}
