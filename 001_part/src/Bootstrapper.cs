/*
 * Runs two setup calls once, from the static constructor, before Bootstrapper is first used.
 */
using System.Runtime.CompilerServices;

internal class Bootstrapper
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    static Bootstrapper()
    {
        e9CfQtWSpHKQRefoYV.ComponentRegistry.Initialize();
        EmbeddedAssemblies.EmbeddedResourceLoader.EnsureResolveHandler();
    }
}
