// Stand-in for Parse's Unity SDK, which no registry serves here. SpawnManager imports the
// namespace and calls nothing in it, so the stand-in is the namespace alone.
namespace Parse.Unity
{
}
