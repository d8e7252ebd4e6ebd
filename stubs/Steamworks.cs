// Stand-in for Steamworks (an outside library, absent here): the code imports the namespace and uses nothing from it.
namespace Steamworks { }
