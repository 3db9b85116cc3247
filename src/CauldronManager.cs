/*
 * Runs a networked cauldron: a fish added on any client is spawned as an ingredient object on
 * every client through an RPC, and a spoon spins each frame at a speed that players raise over the
 * network. Once the spoon nears its top speed, every registered ingredient is stirred, scored and
 * cleared. Each frame the liquid height and a global shader flavour colour are eased toward
 * targets set by the ingredient count and the flavour value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem.LowLevel;
using Photon.Pun;

public class CauldronManager : MonoBehaviourPun
{
    [SerializeField] private float maxIngredients = 3;
    [SerializeField] private float spawnArea = 2;
    [SerializeField] private SpriteRenderer liquidRenderer;
    [SerializeField] private float colorMixSpeed;
    [SerializeField] private Color flavourColor0;
    [SerializeField] private Color flavourColor1;
    [SerializeField] private Transform spoonPivot;
    [SerializeField] private Transform beerSurface;
    [Range(0,1)]
    [SerializeField] private float liquidLevel;
    [SerializeField] private Transform minLiquidLevel;
    [SerializeField] private Transform maxLiquidLevel;
    private float targetLiquidLevel;

    public float spoonSpeed;
    [SerializeField] private float spoonMaxSpeed;
    [SerializeField] private float spoonAcceleration;
    [SerializeField] private float spoonDrag;
    [Range(0,1)]
    public float currentFlavour = .5f;

    [SerializeField] private Transform spawnTransform;
    /// <summary>
    /// Single instance set in Awake; any later copy destroys its own GameObject.
    /// </summary>
    public static CauldronManager Instance
    {
        get;
        private set;
    }

    private bool cauldronActive = false;
    public bool CauldronActive 
    {
        get { return cauldronActive; }
        set { cauldronActive = value; }
    }

    private float targetFlavour;
    [SerializeField] private List<CauldronIngredient> ingredients;

    private List<FishData> addedIngredients;
    public List<FishData> AddedIngredients 
    {
        get { return addedIngredients;}
        set { addedIngredients = value; }
    }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        SetFlavourColor();

        AddedIngredients = new List<FishData>();
    }

    public void AddIngredient(FishData fish)
    {
        // The offset is drawn on the calling client and sent with the RPC, so every client spawns
        // the ingredient at the same spot.
        Vector3 randomOffset = new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), 0.0f, UnityEngine.Random.Range(-1.0f, 1.0f));

        photonView.RPC("AddIngredientInternal", RpcTarget.All, fish.Id, randomOffset);
    }

    [PunRPC]
    protected void AddIngredientInternal(int fishId, Vector3 offset)
    {
        FishData fish = FishDataManager.Instance.GetFish(fishId);
        AddedIngredients.Add(fish);
        // Offset components lie in [-1,1], so the spawn lands within spawnArea of spawnTransform
        // on x and z.
        Vector3 pos = spawnTransform.position + offset * spawnArea;
        CauldronIngredient ingredient = Instantiate(fish.CauldronIngredient, pos, Quaternion.identity);
        ingredient.SetData(fish);

    }

    private void Update()
    {
        currentFlavour = Mathf.Clamp01(currentFlavour);
        targetFlavour = Mathf.Lerp(targetFlavour, currentFlavour, Time.deltaTime * colorMixSpeed);
        SetFlavourColor();

        // Clamping here also lifts a speed that drag pushed below zero last frame back to 0.
        spoonSpeed = Mathf.Clamp(spoonSpeed, 0, spoonMaxSpeed);

        spoonPivot.transform.Rotate(new Vector3(0,spoonSpeed, 0) * Time.deltaTime);
        spoonSpeed -= spoonDrag * Time.deltaTime;
        // Stirring fires at 90% of the maximum, e.g. 90 for a maximum of 100; because StirCauldron
        // clears the list, later frames at that speed score nothing new.
        if(spoonSpeed >= spoonMaxSpeed * 0.9f)
        {
            StirCauldron();
        }

        liquidLevel = Mathf.Lerp(liquidLevel, targetLiquidLevel, Time.deltaTime*2.5f);
        float newY = Mathf.Lerp(minLiquidLevel.position.y, maxLiquidLevel.position.y, liquidLevel);
        beerSurface.transform.position = new Vector3(
            beerSurface.transform.position.x,
            newY,
            beerSurface.transform.position.z
            );

        if (CauldronActive && GlobalInputs.GetActionDown(GlobalInputs.GetAction("Gameplay", "Interact")))
        {
            AddSpoonSpeed();
        }
    }

    public void AddSpoonSpeed()
    {
        photonView.RPC("AddSpoonSpeedInternal", RpcTarget.All);
    }

    [PunRPC]
    protected void AddSpoonSpeedInternal()
    {
        spoonSpeed += spoonAcceleration;
    }

    public void StirCauldron()
    {

        foreach (var ingredient in ingredients)
        {
            ingredient.Stir(spoonPivot.position);
        }

        // Scoring runs only after every ingredient has been stirred, and the list is then emptied.
        foreach (var ingredient in ingredients)
        {
            ScoreManager.Instance.ScoreFish(ingredient.fishData);
        }

        ingredients.Clear();
    }

    public void AddIngredient(CauldronIngredient ingredient)
    {
        ingredients.Add(ingredient);
        // maxIngredients is a float, so the division is not truncated; 2 ingredients of 3 give
        // 0.667, and Lerp clamps counts past the maximum to 1.
        targetLiquidLevel = Mathf.Lerp(0,1,ingredients.Count / maxIngredients);
    }

    public void AddToFlavour(float add)
    {
        currentFlavour += add;
    }

    private void SetFlavourColor()
    {
        // The colour follows the smoothed targetFlavour, not currentFlavour, so the shade blends
        // gradually.
        Shader.SetGlobalColor("_GlobalFlavourColor", Color.Lerp(flavourColor0, flavourColor1, targetFlavour));
    } 
}
