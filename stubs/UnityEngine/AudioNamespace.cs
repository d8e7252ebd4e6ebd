// Stand-in for UnityEngine.Audio (the engine's mixer namespace, absent here): the code imports it and uses nothing from it.
namespace UnityEngine.Audio
{
}
