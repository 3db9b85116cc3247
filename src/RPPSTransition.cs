/*
 * Registers a full-screen post-processing effect, run after the stack, that has no parameters.
 * Each frame it draws the image through the shader named Transition using pass 0.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

[Serializable]
[PostProcess(typeof(TransitionPPSRenderer), PostProcessEvent.AfterStack, "Transition", true)]
public sealed class TransitionPPSSettings : PostProcessEffectSettings
{
}

public sealed class TransitionPPSRenderer : PostProcessEffectRenderer<TransitionPPSSettings>
{
    public override void Render(PostProcessRenderContext context)
    {
        var sheet = context.propertySheets.Get(Shader.Find("Transition"));
        RuntimeUtilities.BlitFullscreenTriangle(context.command, context.source, context.destination, sheet, 0);
    }
}
