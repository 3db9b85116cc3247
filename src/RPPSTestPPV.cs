/*
 * Registers a full-screen post-processing effect that runs after the stack. It has no settings of
 * its own and simply draws the source through the TestPPV shader's first pass.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

[Serializable]
[PostProcess(typeof(TestPPVPPSRenderer), PostProcessEvent.AfterStack, "TestPPV", true)]
public sealed class TestPPVPPSSettings : PostProcessEffectSettings
{
}

public sealed class TestPPVPPSRenderer : PostProcessEffectRenderer<TestPPVPPSSettings>
{
    public override void Render(PostProcessRenderContext context)
    {
        var sheet = context.propertySheets.Get(Shader.Find("TestPPV"));
        RuntimeUtilities.BlitFullscreenTriangle(context.command, context.source, context.destination, sheet, 0);
    }
}
