// Stand-in for the Rewired input plug-in: the game names its namespace and uses nothing of it.
namespace Rewired
{
	internal static class Unused { }
}
