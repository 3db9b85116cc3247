/*
 * Serializable name/value pairs of floats, colours and textures are stored in a ScriptableObject
 * asset. Its LibraryShaderUpdate sets each entry as a global shader property under its name, so
 * every shader reading that property sees the value.
 */
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class GlobalShaderFloat
{
    /// <summary>
    /// Used as the global shader property name.
    /// </summary>
    public string name;
    public float value;
    public GlobalShaderFloat(string newName, float newValue)
    {
        name = newName;
        value = newValue;
    }
}

[System.Serializable]
public class GlobalShaderColor
{
    public string name;
    public Color value;
    public GlobalShaderColor(string newName, Color newValue)
    {
        name = newName;
        value = newValue;
    }
}

[System.Serializable]
public class GlobalShaderTexture
{
    public string name;
    public Texture2D value;
    public GlobalShaderTexture(string newName, Texture2D newValue)
    {
        name = newName;
        value = newValue;
    }
}


// --- Object Definition --- //

[ExecuteAlways]
[CreateAssetMenu(fileName = "GlobalShaderLibrary", menuName = "PRINEREX/GlobalShaderLibrary", order = 1)]
public class GlobalShaderLibrary : ScriptableObject
{
    public List<GlobalShaderFloat> mGlobalFloatLibrary;
    public List<GlobalShaderColor> mGlobalColorLibrary;
    public List<GlobalShaderTexture> mGlobalTextureLibrary;

    public void LibraryShaderUpdate()
    {
        // A null list would throw here when Count is read; an empty list is skipped.
        if(mGlobalFloatLibrary.Count > 0)
        {
            foreach(GlobalShaderFloat floatValue in mGlobalFloatLibrary)
            {
                // If two entries share a name, the later one wins because it is set last.
                Shader.SetGlobalFloat(floatValue.name, floatValue.value);
            }
        }

        if (mGlobalColorLibrary.Count > 0)
        {
            foreach (GlobalShaderColor colorValue in mGlobalColorLibrary)
            {
                // Colours are passed as stored, with no colour-space conversion in this code.
                Shader.SetGlobalColor(colorValue.name, colorValue.value);
            }
        }

        if (mGlobalTextureLibrary.Count > 0)
        {
            foreach (GlobalShaderTexture textureValue in mGlobalTextureLibrary)
            {
                // Textures are set by reference under each name.
                Shader.SetGlobalTexture(textureValue.name, textureValue.value);
            }
        }
    }
}
