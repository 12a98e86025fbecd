/// <summary>
/// Kind of render-target region. Zero, One and Two are the render stages: stage 0 and 1 are the
/// temporal pages cleared every frame, stage 2 the shared pages freed region by region. A named
/// texture gets a render target of its own; static textures are no render target at all.
/// </summary>
public enum RTClass
{
    TemporalTexture = 0,
    PermanentTexture = 1,
    SharedTexture = 2,
    NamedTexture = 3,
    StaticTexture = 4,
    Animated = 5,
    TexturedMesh = 6,

    Zero = TemporalTexture,
    One = PermanentTexture,
    Two = SharedTexture,

    // Regions kept beyond the frame they are drawn in live on the shared pages.
    Animation = SharedTexture,
    BAKEDBLEND_RT = SharedTexture,
    Stencil = SharedTexture,
    GeometrySnapshot = SharedTexture,
    ATLASED = SharedTexture,
    // Widget-sized or single images get a target of their own.
    ForAnimationWidget = NamedTexture,
    RT_SINGLE_A = NamedTexture,
}
