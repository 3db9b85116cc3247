/*
 * Opens a cauldron mode: shows the cursor, blocks player input with INTERACTING, switches to the
 * cauldron camera, and activates the cauldron manager after five frames. A Move press undoes all
 * of this, and the cauldron becomes usable again half a second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InteractableCauldron : Interactable
{
    void Start()
    {

    }

    public override void Interact()
    {
        StartCoroutine(CauldronC());
    }

    IEnumerator CauldronC()
    {
        Cursor.visible = true;
        Singleton<CharactersSystem>.Instance.LocalPlayer.SetBlockingFlag(CharacterBlockingFlags.INTERACTING);
        MonoSingleton<CameraManager>.Instance.ChangeVCam(MonoSingleton<CameraManager>.Instance.CauldronVCam);

        // Turning canInteract off keeps the cauldron from being selected and started again while
        // it is open.
        canInteract = false;
        yield return null; yield return null; yield return null; yield return null; yield return null;
        CauldronManager.Instance.CauldronActive = true;
        yield return new WaitUntil(() => GlobalInputs.GetActionDown(GlobalInputs.GetAction("Gameplay", "Move")));
        MonoSingleton<CameraManager>.Instance.ChangeVCam(MonoSingleton<CameraManager>.Instance.PlayerVCam);
        CauldronManager.Instance.CauldronActive = false;
        Singleton<CharactersSystem>.Instance.LocalPlayer.UnsetBlockingFlag(CharacterBlockingFlags.INTERACTING);
        yield return new WaitForSeconds(0.5f);
        
        canInteract = true;
        Cursor.visible = false;

        yield return null;
    }
}
