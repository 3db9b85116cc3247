/*
 * Runs the life of one fish dropped into the cauldron. Call SetData first, since it caches the
 * Rigidbody and sets the sprite. EnterOnLiquid registers the ingredient with CauldronManager and
 * slows it as it sinks. Stir then adds its flavour once, spins it toward removal and destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CauldronIngredient : MonoBehaviour
{
    [SerializeField] private SpriteRenderer renderer;
    private Vector3 waterSurfacePosition;
    public Rigidbody rb;
    Color originalColor;
    public FishData fishData;

    public float Flavour { get => fishData.Flavour; }

    [SerializeField] private float timeToSink = 5;
    [SerializeField] private float startDrag = 1;
    [SerializeField] private float finalDrag = 5;

    [SerializeField] private float timeToDissolve = 5;
    [SerializeField] private float dissolveDownSpeed = 0.01f;
    [SerializeField] private float dissolveCenterSpeed = 1f;
    [SerializeField] private float dissolveOrbitSpeed = 1;


    public void SetData(FishData fish)
    {
        // The Rigidbody is cached here, so the coroutine in EnterOnLiquid needs SetData to have
        // run first.
        rb = GetComponent<Rigidbody>();
        fishData = fish;
        renderer.sprite = fishData.Icon;
    }

    public void EnterOnLiquid()
    {
        StartCoroutine(EnterOnLiquidC());
        CauldronManager.Instance.AddIngredient(this);
        waterSurfacePosition = transform.position;
    }

    /// <summary>
    /// Ramps drag from startDrag to finalDrag over timeToSink. With the defaults, drag is 3 at 2.5
    /// s. After that, gravity and the collider are turned off so the ingredient hangs in place.
    /// </summary>
    IEnumerator EnterOnLiquidC()
    {
        float t = 0;
        while (t < timeToSink)
        {
            t += Time.deltaTime;
            rb.drag = Mathf.Lerp(startDrag, finalDrag, t / timeToSink);
            waterSurfacePosition = transform.position;
            yield return null;
        }

        rb.useGravity = false;
        GetComponent<Collider>().enabled = false;
    }

    public void Stir(Vector3 center)
    {
        StartCoroutine(DissolveIngredientC(center));
        // Turning the collider off here stops the ingredient from being stirred again while it
        // dissolves.
        GetComponent<Collider>().enabled = false;
    }

    IEnumerator DissolveIngredientC(Vector3 center)
    {
        float t = 0;
        // Flavour is counted once, when dissolving starts, not when the object is destroyed.
        CauldronManager.Instance.AddToFlavour(Flavour);
        // Destruction comes 1.5 s after the movement loop ends, so the object lingers briefly at
        // its last position.
        Destroy(gameObject, timeToDissolve + 1.5f);
        while (t < timeToDissolve)
        {
            t += Time.deltaTime;
            transform.Translate(Vector3.down * dissolveDownSpeed * Time.deltaTime);
            // Translate works in local space here, moving along the offset from the stir center
            // scaled by dissolveCenterSpeed.
            transform.Translate((transform.position - center) * dissolveCenterSpeed * Time.deltaTime);
            // Orbits the stir center around world up at dissolveOrbitSpeed degrees per second.
            transform.RotateAround(center, Vector3.up, dissolveOrbitSpeed * Time.deltaTime);

            yield return null;
        }
    }
}
