/*
 * Asset describing one fish type: id, icon, cauldron ingredient prefab, name, hook timings, speed,
 * flavour, strength, size and base score, each exposed through a property. The id is the key
 * FishDataManager registers and the value RPCs send in place of the asset.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Fish", menuName = "Fishing/FishData", order = 1)]
public class FishData : ScriptableObject
{
    /// <summary>
    /// Must be unique across the fish list, because FishDataManager adds each id to a dictionary.
    /// </summary>
    [SerializeField] private int id;
    [Space]
    [SerializeField] private Sprite icon;
    /// <summary>
    /// Prefab that CauldronManager instantiates when this fish is added to the cauldron.
    /// </summary>
    [SerializeField] private CauldronIngredient cauldronIngredient;
    [SerializeField] private string fishName;
    /// <summary>
    /// Range limits only the inspector slider; the setters below accept any value.
    /// </summary>
    [SerializeField] [Range(0, 6)] private float minHookTime;
    [SerializeField] [Range(0, 6)] private float maxHookTime;
    [SerializeField] private float hookQuickTime;
    [SerializeField] private float succesTime;

    [SerializeField] [Range(0.5f, 2)] private float speed = 1;
    /// <summary>
    /// Flavour spans -1 to 1, unlike the other tunables, so it can be negative.
    /// </summary>
    [SerializeField] [Range(-1, 1)] private float flavour = 1;
    [SerializeField] [Range(0.5f, 3)] private float strength = 1;
    [SerializeField] [Range(0.5f, 3)] private float size = 1;
    
    [SerializeField] private int baseScore;

    public int Id => id;

    public float MinHookTime 
    { 
        get { return minHookTime; }
        set { minHookTime = value; }
    }

    public float MaxHookTime
    {
        get { return maxHookTime; }
        set { maxHookTime = value; }
    }

    public float HookQuickTime
    {
        get { return hookQuickTime; }
        set { hookQuickTime = value; }
    }

    public float SuccesTime
    {
        get { return succesTime; }
        set { succesTime = value; }
    }

    public string FishName
    {
        get { return fishName;}
        set { fishName = value; }
    }

    public float Speed
    {
        get { return this.speed; }
        set { this.speed = value; }
    }

    public float Flavour
    {
        get { return this.flavour; }
        set { this.flavour = value; }
    }

    public Sprite Icon
    {
        get { return icon; }
        set { icon = value; }
    }

    public CauldronIngredient CauldronIngredient
    {
        get { return cauldronIngredient; }
        set { cauldronIngredient = value; }
    }

    public float Strength
    {
        get { return this.strength; }
        set { this.strength = value; }
    }

    public float Size
    {
        get { return this.size; }
        set { this.size = value; }
    }

    public int BaseScore
    {
        get { return this.baseScore; }
        set { this.baseScore = value; }
    }
}
