using UnityEngine;
using Briralio.AI;

namespace Briralio
{
    /// <summary>
    /// Standard NPC Enemy type. Should be a standard avatar.
    /// </summary>
    public class Grunt : NPC
    {
        public Grunt()
        {

        }
    }
}
