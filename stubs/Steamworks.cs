// Stand-in for Steamworks (the Steam API bindings, absent here): the code imports the namespace and uses nothing from it.
namespace Steamworks { }
