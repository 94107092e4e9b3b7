// Stand-in for ProMediaButton: the game only imports its namespace.
namespace ProMediaButton
{
    public static class ProMediaButtonNamespace
    {
    }
}
