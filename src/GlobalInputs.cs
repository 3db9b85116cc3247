/*
 * Holds the shared input asset as a singleton, enables it together with the component, and offers
 * static lookups of actions by name.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class GlobalInputs : MonoSingleton<GlobalInputs>
{
    public InputActionAsset inputActions;

    private void OnEnable()
    {
        inputActions.Enable();
    }

    private void OnDisable()
    {
        inputActions.Disable();
    }

    public static InputAction GetAction(string actionName)
    {
        return Instance.inputActions.FindAction(actionName);
    }

    public static InputAction GetAction(string actionMap, string actionName)
    {
        return Instance.inputActions.FindActionMap(actionMap).FindAction(actionName);
    }

    public static bool GetActionDown(InputAction action)
    {
        // True only during the frame the action fired.
        return action.triggered;
    }
}
