/*
 * At Start, including in edit mode, applies each library in list order, so later ones override
 * shared names.
 */
using System.Collections.Generic;
using UnityEngine;


[ExecuteInEditMode]
public class GlobalShaderManager : MonoBehaviour
{
    public List<GlobalShaderLibrary> mLibraries;
    
    public void Start()
    {
        foreach(GlobalShaderLibrary library in mLibraries)
        {
            library.LibraryShaderUpdate();
        }
    }
}
