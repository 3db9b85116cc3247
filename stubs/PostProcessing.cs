// Stand-in for the post-processing stack (UnityEngine.Rendering.PostProcessing): effect settings with
// parameters that convert to their values, effect renderers, and a render context whose property
// sheets keep the values set on them and whose command buffer records each blit. The stack itself is
// a renderer: the host calls Render.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering.PostProcessing
{
    public enum PostProcessEvent { BeforeTransparent, BeforeStack, AfterStack }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PostProcessAttribute : Attribute
    {
        public PostProcessAttribute(Type renderer, PostProcessEvent eventType, string menuItem, bool allowInSceneView = true) { }
    }

    [Serializable]
    public class ParameterOverride<T>
    {
        public T value;
        public static implicit operator T(ParameterOverride<T> prop) => prop.value;
    }

    [Serializable] public sealed class FloatParameter : ParameterOverride<float> { }
    [Serializable] public sealed class ColorParameter : ParameterOverride<Color> { }

    public class PostProcessEffectSettings : ScriptableObject { }

    public abstract class PostProcessEffectRenderer<T> where T : PostProcessEffectSettings
    {
        public T settings { get; set; }
        public abstract void Render(PostProcessRenderContext context);
    }

    public sealed class PropertySheet
    {
        public Shader shader { get; internal set; }
        public MaterialPropertyBlock properties { get; } = new MaterialPropertyBlock();
    }

    public sealed class PropertySheetFactory
    {
        readonly Dictionary<Shader, PropertySheet> sheets = new Dictionary<Shader, PropertySheet>();
        public PropertySheet Get(Shader shader) =>
            sheets.TryGetValue(shader, out var s) ? s : sheets[shader] = new PropertySheet { shader = shader };
    }

    public sealed class PostProcessRenderContext
    {
        public CommandBuffer command { get; set; } = new CommandBuffer();
        public RenderTargetIdentifier source { get; set; }
        public RenderTargetIdentifier destination { get; set; }
        public PropertySheetFactory propertySheets { get; } = new PropertySheetFactory();
    }

    public static class RuntimeUtilities
    {
        public static void BlitFullscreenTriangle(CommandBuffer cmd, RenderTargetIdentifier source, RenderTargetIdentifier destination,
            PropertySheet propertySheet, int pass) => cmd.blits.Add((source, destination, propertySheet.shader, pass));
    }
}
