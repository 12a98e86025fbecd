using System;

/// <summary>Marks code that must not call the Unity engine (it may run off the main thread).</summary>
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor)]
public sealed class NoUnityAttribute : Attribute
{
}

/// <summary>Marks code that may be called from any thread.</summary>
[AttributeUsage(AttributeTargets.All)]
public sealed class ThreadSafeAttribute : Attribute
{
}

/// <summary>Marks a class whose instances may stand for "none" (a null object).</summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class NullableObjectAttribute : Attribute
{
}

/// <summary>Marks a virtual method whose overrides are expected to call the base method.</summary>
[AttributeUsage(AttributeTargets.Method)]
public sealed class PartiallyOverridableAttribute : Attribute
{
}
