// Stand-in for the MiniJSON library: the scripts name its namespace and call nothing of it, so
// only the namespace is here; it is compiled into the game's assembly, where the using needs it.
namespace MiniJSON
{
}
