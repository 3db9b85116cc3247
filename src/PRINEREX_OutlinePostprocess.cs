/*
 * Registers a post-processing stack effect with seven float settings. Each time it renders, it
 * finds the shader by name, copies every setting into a property sheet and draws a fullscreen
 * triangle from source to destination.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

[Serializable]
[PostProcess(typeof(PRINEREXOutlinePostProcessPPSRenderer), PostProcessEvent.BeforeTransparent, "PRINEREXOutlinePostProcess")]
public sealed class PRINEREXOutlinePostProcessPPSSettings : PostProcessEffectSettings
{
    [Tooltip("Intensity")]
    public FloatParameter _Intensity = new FloatParameter { value = 1 };
    [Tooltip("Normals Intensity")]
    public FloatParameter _NormalsIntensity = new FloatParameter { value = 1 };
    [Tooltip("Depth Intensity")]
    public FloatParameter _DepthIntensity = new FloatParameter { value = 1 };
    [Tooltip("Distance Power")]
    public FloatParameter _DistancePower = new FloatParameter { value = 1 };
    /// <summary>
    /// This is the only setting that defaults to 0; the others default to 1.
    /// </summary>
    [Tooltip("Distance Depth")]
    public FloatParameter _DistanceDepth = new FloatParameter { value = 0 };
    [Tooltip("Outline Size")]
    public FloatParameter _OutlineSize = new FloatParameter { value = 1 };
    [Tooltip("Distance Outline Size")]
    public FloatParameter _DistanceOutlineSize = new FloatParameter { value = 1 };
}

public sealed class PRINEREXOutlinePostProcessPPSRenderer : PostProcessEffectRenderer<PRINEREXOutlinePostProcessPPSSettings>
{
    public override void Render(PostProcessRenderContext context)
    {
        // Shader.Find looks the shader up by name, and propertySheets returns a sheet kept for
        // that shader.
        var sheet = context.propertySheets.Get(Shader.Find("PRINEREXOutlinePostProcess"));
        // Each FloatParameter converts to its float value, and the property names must match the
        // shader's properties.
        sheet.properties.SetFloat("_Intensity", settings._Intensity);
        sheet.properties.SetFloat("_NormalsIntensity", settings._NormalsIntensity);
        sheet.properties.SetFloat("_DepthIntensity", settings._DepthIntensity);
        sheet.properties.SetFloat("_DistancePower", settings._DistancePower);
        sheet.properties.SetFloat("_DistanceDepth", settings._DistanceDepth);
        sheet.properties.SetFloat("_OutlineSize", settings._OutlineSize);
        sheet.properties.SetFloat("_DistanceOutlineSize", settings._DistanceOutlineSize);
        // Draws with pass 0 of the shader.
        RuntimeUtilities.BlitFullscreenTriangle(context.command, context.source, context.destination, sheet, 0);
    }
}
