/*
 * Shows a single random villager from each configured group and hides all the others when the
 * scene starts. The chosen villagers are the only ones made interactable and are kept in
 * Villagers. It also finds the dialogue that matches a fish by name.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class VillagerGroup
{
    public List<InteractableVillager> villagers;
}

public class VillagerManager : MonoSingleton<VillagerManager>
{
    [SerializeField] private List<FishDialogue> fishDialogues;
    [SerializeField] private VillagerGroup[] villagerGroups;

    private List<InteractableVillager> villagers = new List<InteractableVillager>();
    public List<InteractableVillager> Villagers { get => villagers; set => villagers = value; }

    protected override void Awake()
    {
        base.Awake();
        ActivateRandomVillagers();
    }

    public FishDialogue GetFishDialogue(FishData fishData)
    {
        // List.Find returns the first dialogue whose fish name matches, or null when none does.
        return fishDialogues.Find(x => x.FishAttached.FishName == fishData.FishName);
    }

    private void ActivateRandomVillagers()
    {
        // The false argument leaves out inactive objects, so villagers that are already disabled
        // aren't touched here.
        InteractableVillager[] interactableVillagers = FindObjectsOfType<InteractableVillager>(false);

        // Desactivamos todos los aldeanos
        foreach (var villager in interactableVillagers)
        {
            // The parent object is hidden, not the villager component's own object.
            villager.transform.parent.gameObject.SetActive(false);
        }

        // Seleccionamos uno aleatorio de cada grupo y lo activamos
        foreach (var group in villagerGroups)
        {
            // The integer overload of Random.Range excludes the upper bound, so a group of 3
            // yields index 0, 1 or 2. An empty group gives range (0, 0), which returns 0 and has
            // no element at that index.
            InteractableVillager rndVillager = group.villagers[Random.Range(0, group.villagers.Count)];
            villagers.Add(rndVillager);

            rndVillager.transform.parent.gameObject.SetActive(true);

            rndVillager.canInteract = true;
        }
    }
}
