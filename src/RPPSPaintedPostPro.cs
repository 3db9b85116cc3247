/*
 * Registers a full-screen post-processing effect that runs after the stack. Each frame it passes a
 * colour and a noise scale into the shader found under the name PaintedPostPro and draws one
 * full-screen pass.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

[Serializable]
[PostProcess(typeof(PaintedPostProPPSRenderer), PostProcessEvent.AfterStack, "PaintedPostPro", true)]
public sealed class PaintedPostProPPSSettings : PostProcessEffectSettings
{
    [Tooltip("Color 0")]
    public ColorParameter _Color0 = new ColorParameter { value = new Color(0f, 0f, 0f, 0f) };
    [Tooltip("Noise Scale")]
    public FloatParameter _NoiseScale = new FloatParameter { value = 2f };
}

public sealed class PaintedPostProPPSRenderer : PostProcessEffectRenderer<PaintedPostProPPSSettings>
{
    public override void Render(PostProcessRenderContext context)
    {
        // The shader is looked up by name on every render, so it must be found under exactly this
        // name.
        var sheet = context.propertySheets.Get(Shader.Find("PaintedPostPro"));
        // The property names must match the shader's property names, or the values are not
        // applied.
        sheet.properties.SetColor("_Color0", settings._Color0);
        sheet.properties.SetFloat("_NoiseScale", settings._NoiseScale);
        RuntimeUtilities.BlitFullscreenTriangle(context.command, context.source, context.destination, sheet, 0);
    }
}
