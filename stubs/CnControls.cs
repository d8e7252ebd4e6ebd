// Stand-in for CnControls (an on-screen controls library, absent here): the code imports the namespace and uses nothing from it.
namespace CnControls { }
