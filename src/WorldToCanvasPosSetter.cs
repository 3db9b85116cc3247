/*
 * Keeps a UI element over a world point. It uses worldPositionTransform when one is assigned,
 * otherwise the last SetPosition value. Each FixedUpdate converts that point to a position
 * measured from the canvas centre.
 */
using UnityEngine;

public class WorldToCanvasPosSetter : MonoBehaviour
{
    public RectTransform canvas;
    public RectTransform rectTransform;
    Vector3 worldPosition;
    public Transform worldPositionTransform;
    public void SetPosition(Vector3 position)
    {
        worldPosition = position;
    }

    private void Start()
    {

    }

    private void FixedUpdate()
    {
        Vector2 screenPos = Camera.main.WorldToViewportPoint(worldPositionTransform ? worldPositionTransform.position : worldPosition);

        // Viewport coordinates run from 0 to 1, so on a 1920x1080 canvas (0.5, 0.5) maps to (0, 0)
        // and (1, 1) maps to (960, 540).
        Vector2 WorldObject_ScreenPosition = new Vector2(
        ((screenPos.x * canvas.sizeDelta.x) - (canvas.sizeDelta.x * 0.5f)),
        ((screenPos.y * canvas.sizeDelta.y) - (canvas.sizeDelta.y * 0.5f)));



        rectTransform.anchoredPosition = WorldObject_ScreenPosition;
    }
}
