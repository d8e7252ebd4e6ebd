/*
 * An empty state whose enter, update and exit all do nothing, leaving the actor's behaviour
 * unchanged.
 */
using Common;
using UnityEngine;

namespace Briralio.AI
{
	public class State_Global : State<ActionType, Actor>
	{
		public State_Global() { }

		public override void Enter(Actor owner) { }
		public override void Execute(Actor owner, float deltaTime) { }
		public override void Exit(Actor owner) { }
	}
}
