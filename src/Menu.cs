using UnityEngine;

public class Menu : MonoBehaviour
{
    protected virtual void OnEnable()
    {
        PreShow();
        SubscribeToEvents();
    }

    protected virtual void OnDisable()
    {
        UnSubscribeToEvents();
    }

    public virtual void SubscribeToEvents()
    {
    }

    public virtual void UnSubscribeToEvents()
    {
    }

    public virtual void PreShow()
    {
    }

    protected void OnBackButtonClick()
    {
        gameObject.SetActive(false);
    }
}
