// Stand-in for ArabicSupport, the Arabic text library: the scripts only name it in a using, so it
// holds nothing that they call; the one internal type makes the namespace exist.
namespace ArabicSupport
{
	internal static class Namespace
	{
	}
}
