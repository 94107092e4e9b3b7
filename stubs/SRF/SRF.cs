// Stand-in for SRF (the SRDebugger framework): the game only imports its namespace.
namespace SRF
{
    public static class SRFNamespace
    {
    }
}
