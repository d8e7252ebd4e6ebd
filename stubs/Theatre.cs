// Stand-in for Theatre (an outside library, absent here): the code imports the namespace and uses nothing from it.
namespace Theatre { }
