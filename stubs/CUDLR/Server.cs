// Stand-in for CUDLR (the debug console library, absent here): its web server component.
// The remote web console is not rebuilt; the prefab's Server is a plain component that does nothing.
using UnityEngine;

namespace CUDLR
{
	public class Server : MonoBehaviour
	{
	}
}
