// Stand-in for UnityEngine.SocialPlatforms (absent here): the code imports it and uses nothing from it.
namespace UnityEngine.SocialPlatforms
{
}
