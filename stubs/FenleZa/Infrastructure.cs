// Stand-in for the FenleZa.CBT.Infrastructure library, which cannot be had here: the game only
// names the namespace in using lines, so this makes the namespace exist and nothing more.
namespace FenleZa.CBT.Infrastructure
{
    internal static class Infrastructure
    {
    }
}
