namespace Magnetism
{
    /// <summary>
    /// The scripts' own global namespace; DebugManager imports it.
    /// </summary>
    internal static class MagnetismNamespace
    {
    }
}
