/*
 * Defines the Actor states for coming onto a stage and for being beaten or knocked down. The
 * entrance states cover burrowing, dropping, fading, climbing in from the foreground, crumbling
 * hazards, smoke, springing, sprinting, statues and several kinds of waiting. Each class plugs
 * into a StateMachine through Enter, then Execute once per frame with deltaTime, then Exit, and
 * moves on by calling ChangeState or RevertToDefaultState on the owner. Several entrance states
 * make Idle the default in Enter or Exit, so a later revert lands there. State_HazardDropIn owns a
 * nested machine that runs a crumble step and then a fall step, and the two knocked-down
 * subclasses fill their own nested machine with supine, getup, dying and hesitate steps. Timers
 * are per-instance fields reset in Enter, often with up to a second of random extra.
 */
using UnityEngine;
using Common;
using System;

namespace Briralio.AI
{
    #region Actor
    ////////////////////////////////////////////////////////

    #region Actor.ETC
    // for use when characters are escaping to the backgrounds.
    public class State_BurrowIn : State<ActionType, Actor>
    {
        /// <summary>
        /// Counts down the visible time, starting at VISIBLE_DURATION plus up to one random second
        /// (1.25 to 2.25 s); it only drops on frames when the actor is in view.
        /// </summary>
        private float timer;
        /// <summary>
        /// Destination picked in Enter, held in camera-local coordinates rather than world
        /// coordinates.
        /// </summary>
        private Vector3 cameraRelativeTarget;
        private const float VISIBLE_DURATION = 1.25f;
        private const float UNDERGROUND_SPEED_MOD = 2.5f;
        public State_BurrowIn() { }
        /// <summary>
        /// Hides the avatar, speeds the actor up by UNDERGROUND_SPEED_MOD through a modifier keyed
        /// to the owner itself, picks a destination inside the view and marks the start point with
        /// a mole mound. Exit undoes the modifier and the hidden avatar.
        /// </summary>
        public override void Enter(Actor owner)
        {
            timer = VISIBLE_DURATION + UnityEngine.Random.value;

            SelectNextTargetPoint();

            owner.AddSpeedModifier(owner, UNDERGROUND_SPEED_MOD);
            owner.m_Avatar.enabled = false;

            ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.MoleMound, owner.Position, 1);
        }
        public override void Execute(Actor owner, float deltaTime)
        {
            // Only NPC owners are steered or timed here; for any other Actor, Execute does
            // nothing.
            NPC a = owner as NPC;
            if (!a)
            {
                return;
            }

            // reminder on spot where our underground buddy is at.
            if (Time.frameCount % 15 == 0)
            {
                // Tied to Time.frameCount, so a mound appears on every fifteenth rendered frame
                // and the rate follows frame rate rather than deltaTime.
                ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.MoleMound, a.Position);
            }

            // While off screen, the actor heads for the target. Once the camera sees it, no new
            // direction is set and the visible countdown runs instead, choosing Idle when it
            // reaches zero; Exit then surfaces the actor.
            if (!owner.IsInView)
            {
                // The target is kept in camera space and mapped to world space through the camera
                // transform each frame, so the burrow target follows the camera as it scrolls.
                Vector3 targetScreenPosition = GameCamera.m_Camera.transform.TransformPoint(cameraRelativeTarget);
                // Drops z to get the 2D point the movement code works with; the subtraction below
                // gives an unnormalized direction whose length is the remaining distance.
                Vector2 targetPosition = new Vector2(targetScreenPosition.x, targetScreenPosition.y);

                a.UpdateDesiredMoveDirection(targetPosition - owner.Position);
                a.UpdateSpriteFlip(targetPosition.x - owner.Position.x);
            }
            else
            {
                if (timer <= 0)
                {
                    // Example: with timer at 1.6 and 60 frames per second, about 96 in-view frames
                    // pass before Idle is chosen.
                    owner.ChangeState(ActionType.Idle);
                }
                timer -= deltaTime;
            }
        }
        public override void Exit(Actor owner)
        {

            // Removes the speed modifier added in Enter under the same owner key, then shows the
            // avatar again and forces a jump so the actor pops out of the ground.
            owner.ClearSpeedModifier(owner);
            // reminder of exit point, mostly testing purposes.
            ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.MoleMound, owner.Position);
            owner.m_Avatar.enabled = true;
            owner.ForceJump();
        }

        /// <summary>
        /// Picks a random viewport point in the middle band of the screen (x 0.2 to 0.8, y 0.35 to
        /// 0.65), converts it to world space and then into camera-local space. With no camera, the
        /// previous target is kept.
        /// </summary>
        private void SelectNextTargetPoint()
        {
            Camera camera = GameCamera.m_Camera;
            if (!camera) return;

            Vector3 viewPosition = new Vector3(
                UnityEngine.Random.Range(0.2f, 0.8f)
              , UnityEngine.Random.Range(0.35f, 0.65f)
              , camera.transform.position.z
            );
            Vector3 worldPosition = camera.ViewportToWorldPoint(viewPosition);
            cameraRelativeTarget = camera.transform.InverseTransformPoint(worldPosition);
        }

        /// <summary>
        /// While burrowing, the actor counts as busy for attacks and is not vulnerable to normal or
        /// special attacks.
        /// </summary>
        public override bool IsAttackBusy { get { return true; } }
        public override bool IsVulnerable { get { return false; } }
        public override bool IsVulnerableToSpecials { get { return false; } }
    } // State_BurrowIn
    ////////////////////////////////////////////////////////


    // for use when entities need to drop in
    public class State_DropIn : State<ActionType, Actor>
    {
        /// <summary>
        /// Gravity used for the fall; the constructor argument replaces the -9.8 default for each
        /// instance.
        /// </summary>
        private float gravity = -9.8f;
        public State_DropIn(float gravity = -9.8f)
        {
            this.gravity = gravity;
        }
        public override void Enter(Actor owner)
        {
            // Making Idle the default means a later RevertToDefaultState lands in Idle.
            owner.SetDefaultState(ActionType.Idle);
            owner.FireDropInEvent();

            owner.SetGravity(gravity);

            // Starts the actor 5 units up through the Jump offset; the custom gravity brings it
            // down until IsGrounded turns true.
            owner.AddOffset(OffsetType.Jump, 5f);
            owner.SetShadowEnabled(true);
            owner.m_Avatar.enabled = true;
        }
        public override void Execute(Actor owner, float deltaTime)
        {
            if (owner.IsGrounded)
            {
                // Shake strength grows with weight: weight 1 gives 0, and weight 3 gives 2.
                owner.ShakeCamera(owner.Weight - 1f);

                // Players and Fly actors land straight into Idle; every other actor lands in the
                // Beaten action.
                if (owner.IsPlayer || owner is Fly)
                {
                    owner.ChangeState(ActionType.Idle);
                }
                else
                { // enemies
                    owner.ChangeState(ActionType.Beaten);
                }
            }
        }
        public override void Exit(Actor owner) {
            // SetGravity is called with no argument on leaving, pairing with the gravity set in
            // Enter.
            owner.SetGravity();
        }

    } // State_DropIn
    ////////////////////////////////////////////////////////

    #endregion

    #region Entrance

    // To fade in characters (used mainly when on stages for background path stages)
    public class State_FadeIn : State<ActionType, Actor>
    {
        /// <summary>
        /// Seconds spent fading, clamped to 0..1; it drives the dissolve threshold only for shadow
        /// enemies.
        /// </summary>
        private float fadeTime;

        public State_FadeIn() { }
        /// <summary>
        /// Shadow enemies dissolve in: the shader is swapped to a dissolve shader and its threshold
        /// starts at 1. Other actors start fully transparent through a color source owned by this
        /// state. Exit reverts both, whichever one was used.
        /// </summary>
        public override void Enter(Actor owner)
        {
            owner.m_Avatar.enabled = true;

            fadeTime = 0f;

            if (owner.IsShadowEnemy())
            {
                owner.m_Avatar.SwapShader(Shader.Find("Briralio!/Sprites/Dissolve"));
                owner.m_Avatar.SetMaterialFloat("_Threshold", 1f);
            }
            else
            {
                owner.m_Avatar.AddColorSource(this, new Color(1, 1, 1, 0));
            }


        }
        public override void Execute(Actor owner, float deltaTime)
        {
            if (owner.IsShadowEnemy())
            {
                // The threshold follows 1 minus the square root of fadeTime, so it falls fastest
                // at the start: fadeTime 0.25 gives 0.5, 0.64 gives 0.2, and 1 gives 0. The check
                // below runs after the threshold is written, so the frame that switches to Idle
                // has already set it to 0.
                owner.m_Avatar.SetMaterialFloat("_Threshold", 1f - Mathf.Pow(fadeTime, 0.5f));

                if (fadeTime >= 1f)
                {
                    owner.ChangeState(ActionType.Idle);
                    return;
                }
            }
            else
            {
                // Non-shadow actors leave once the sprite renderer's alpha reaches 1. The alpha
                // step passed each frame is deltaTime, giving about one second of fade from 0.
                if (owner.m_Avatar.m_SpriteRenderer.color.a >= 1f)
                {
                    owner.ChangeState(ActionType.Idle);
                    return;
                }

                owner.m_Avatar.AddAlpha(this, deltaTime);
            }

            fadeTime += deltaTime;

            // Clamping keeps fadeTime at or below 1, so 1 minus its square root never goes
            // negative.
            fadeTime = Mathf.Clamp01(fadeTime);
        }
        public override void Exit(Actor owner)
        {
            owner.m_Avatar.RevertMaterials();
            owner.m_Avatar.RemoveColorSource(this);
        }

        /// <summary>
        /// Normal hits are ignored while fading in, but special attacks still count.
        /// </summary>
        public override bool IsVulnerable { get { return false; } }
        public override bool IsVulnerableToSpecials { get { return true; } }
    } // State_FadeIn (Actor)
    /////////////////////////////////////////////////////////


    // For use if the actor is jumping in from the foreground past the camera.
    public class State_ForegroundJumpIn : State<ActionType, Actor>
    {
        /// <summary>
        /// Delay before the jump, counted only after the actor has climbed into view: 1.25 s plus
        /// up to another 1.25 s.
        /// </summary>
        private float jumpTimer;
        private const float BASE_JUMP_HEIGHT = 0.5f;
        private const float JUMP_IN_HEIGHT = 3.0f;
        private const float JUMP_DELAY = 1.25f;

        /// <summary>
        /// Climb speed scale that carries over between entries of this instance. Exit adds one each
        /// time, so the first entry climbs at 1 unit per second, the second at 2 and the third at
        /// 3.
        /// </summary>
        private float repeatMultiplier = 1f;

        public State_ForegroundJumpIn() { }
        /// <summary>
        /// Puts the actor in front of the scene: the collider is off, the sorting order is 10000 on
        /// the foreground layer, the scale is 1.4x and a gray tint is applied. It also fires the
        /// climb-in event.
        /// </summary>
        public override void Enter(Actor owner)
        {
            owner.m_Collider.enabled = false;

            owner.m_Avatar.SetSortingLayerName("Foreground/Landscape", 10000);

            owner.m_Avatar.UpdateScale(1.4f);
            owner.m_Avatar.AddColorSource(this, Color.gray);

            owner.m_Avatar.enabled = true;

            owner.FireOnClimbInEvent(true);
            jumpTimer = JUMP_DELAY + UnityEngine.Random.value*JUMP_DELAY;

        }
        public override void Execute(Actor owner, float deltaTime)
        {
            if (!owner.m_Avatar.enabled)
            {
                owner.m_Avatar.enabled = true;
            }

            // Until the graphic's midpoint rises above the bottom of the camera view, only the
            // JumpInClimb offset grows. AddOffset is given the current value plus deltaTime times
            // repeatMultiplier.
            if (!owner.GetGraphicMidPoint().IsAboveCameraBottomView())
            {
                owner.AddOffset(OffsetType.JumpInClimb, owner.GetYOffset(OffsetType.JumpInClimb) + deltaTime * repeatMultiplier);
                return;
            }

            // From here on, the climb-in-off event fires every frame, not only once.
            owner.FireOnClimbInEvent(false);

            if (jumpTimer > 0)
            { /* ready up for a jump after a bit.*/
                jumpTimer -= deltaTime;

                // When the delay ends, the climb height is folded into the Jump offset and the
                // climb offset is cleared, so ForceJump(6) launches from the height already
                // reached.
                if (jumpTimer <= 0)
                {
                    owner.AddOffset(OffsetType.Jump,
                        owner.GetYOffset(OffsetType.Jump) + owner.GetYOffset(OffsetType.JumpInClimb));
                    owner.ClearOffset(OffsetType.JumpInClimb);
                    owner.ForceJump(6f);
                }
            }
            else if (owner.JumpVelocity <= 0f)
            {
                // Runs once jumpTimer is spent and JumpVelocity is at or below 0. Half of the Jump
                // offset moves into the transform and half stays, so an offset of 4 becomes a
                // 2-unit move up plus an offset of 2, the same total height.
                owner.transform.Translate(Vector3.up *
                    (owner.GetYOffset(OffsetType.Jump) * 0.5f), Space.World);

                owner.AddOffset(OffsetType.Jump, owner.GetYOffset(OffsetType.Jump) * 0.5f);

                // Undoes the foreground look from Enter and turns collisions back on before
                // handing over to JumpInAfterApex.
                owner.m_Avatar.SetDefaultColor(Color.white);
                owner.m_Avatar.UpdateScale(1f);
                owner.m_Avatar.ResetSortingLayerID();
                owner.m_Collider.enabled = true;
                owner.ChangeState(ActionType.JumpInAfterApex);
            }
        }
        public override void Exit(Actor owner) {

            // If the state is left while still climbing, the leftover climb offset is folded into
            // the Jump offset, as the jump step does. The gray tint source is removed here; the
            // white default color is set only on the apex path.
            owner.FireOnClimbInEvent(false);
            repeatMultiplier++;
            if (owner.GetYOffset(OffsetType.JumpInClimb) > 0)
            {
                owner.AddOffset(OffsetType.Jump,
                    owner.GetYOffset(OffsetType.Jump) + owner.GetYOffset(OffsetType.JumpInClimb));
                owner.ClearOffset(OffsetType.JumpInClimb);
            }

            owner.m_Avatar.RemoveColorSource(this);
        }

        public override bool IsVulnerable { get { return false; } }
        public override bool IsVulnerableToSpecials { get { return true; } }
    } // State_ForegroundJumpIn
    /////////////////////////////////////////////////////////

    
    public class State_HazardDropIn : State<ActionType, Actor>
    {// using fsm on top for future extendability
        /// <summary>
        /// Nested machine that runs the hazard as Crumble then Fall. It is built once, for the
        /// actor passed to the constructor, and reused on every entry.
        /// </summary>
        protected StateMachine<HazardState, Actor> subFSM;
        private const float FALL_DELAY = 0.65f;
        /// <summary>
        /// The gravity argument goes only to the Fall step; the Crumble step gets FALL_DELAY (0.65)
        /// as its base wait.
        /// </summary>
        public State_HazardDropIn(Actor a, float gravity = -9.8f)
        {
            subFSM = new StateMachine<HazardState, Actor>(a);

            subFSM.AddState(HazardState.Crumble, new Hazard_Crumble(FALL_DELAY));
            subFSM.AddState(HazardState.Fall, new Hazard_DropIn(gravity));

            subFSM.SetDefaultState(HazardState.Crumble);
        }
        public override void Enter(Actor owner)
        {
            // Reverting before Activate makes every entry start from Crumble, even when the last
            // run ended in Fall.
            subFSM.RevertToDefaultState();
            subFSM.Activate();
        }
        public override void Execute(Actor owner, float deltaTime)
        {
            // Only forwards the frame time; the sub-states decide when to move on.
            subFSM.m_Update(deltaTime);
        }
        public override void Exit(Actor owner)
        {
            subFSM.Deactivate();
        }
    } // State_HazardDropIn

        internal class Hazard_DropIn : State<HazardState, Actor>
        {
            /// <summary>
            /// Gravity for the fall step, -9.8 by default.
            /// </summary>
            private float gravity = -9.8f;
            public Hazard_DropIn(float gravity =-9.8f)
            {
                this.gravity = gravity;
            }
            /// <summary>
            /// Makes Idle the default, applies the fall gravity, and sets the Jump offset to 6, the
            /// same height Crumble held it at.
            /// </summary>
            public override void Enter(Actor owner)
            {
                owner.SetDefaultState(ActionType.Idle);

                owner.SetGravity(gravity);
                owner.AddOffset(OffsetType.Jump, 6f);

                owner.SetShadowEnabled(true);
            }
            public override void Execute(Actor owner, float deltaTime)
            {
                if (owner.IsGrounded)
                {
                    owner.ShakeCamera(owner.Weight - 1f);
                    // Landing changes the actor's main state rather than the nested one, which
                    // leaves the enclosing State_HazardDropIn.
                    owner.ChangeState(ActionType.Idle);
                }

                // Shows the avatar every frame in case it is still hidden.
                if (!owner.m_Avatar.enabled)
                {
                    owner.m_Avatar.enabled = true;
                }
            }

            public override void Exit(Actor owner)
            {
                owner.SetGravity();
            }
        }

        internal class Hazard_Crumble : State<HazardState, Actor>
        {
            /// <summary>
            /// Base hold time before falling; Enter adds up to one random second to it.
            /// </summary>
            private float duration;

            /// <summary>
            /// Counts down the hold; reaching 0 hands over to HazardState.Fall.
            /// </summary>
            private float attackTimer;
            private const float DROP_IN_HEIGHT = 6f;
            private const float RADIUS = 0.25f;
            public Hazard_Crumble(float duration = 1f)
            {
                this.duration = duration;
            }
            /// <summary>
            /// Holds the hazard at DROP_IN_HEIGHT with zero gravity and no movement, and starts the
            /// crumbling sound and a burst of particles near that height. With a duration of 0.65,
            /// the hold lasts 0.65 to 1.65 s.
            /// </summary>
            public override void Enter(Actor owner)
            {
                owner.SetGravity(0f);
                owner.AddOffset(OffsetType.Jump, DROP_IN_HEIGHT);
                owner.SetShadowEnabled(true);

                ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.Crumbling, GetDropInPoint(owner), 1, 1);
                ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.Crumbling, GetDropInPoint(owner), 5, true);

                owner.UpdateDesiredMoveDirection(Vector2.zero);
                attackTimer = duration + UnityEngine.Random.value;
            }
            public override void Execute(Actor owner, float deltaTime)
            {
                if (attackTimer <= 0f)
                {
                    // Switches to the Fall step; the timer is not decremented on this path.
                    fsm.ChangeState(HazardState.Fall);
                }
                else
                {
                    // Skips particles on frames where no time passed, and otherwise emits on every
                    // tenth frame.
                    if (Mathf.Abs(deltaTime) > float.Epsilon &&
                       Time.frameCount % 10 == 0)
                    {
                        ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.Crumbling, GetDropInPoint(owner), 2, true);
                    }

                    attackTimer -= deltaTime;
                }
            }
            public override void Exit(Actor owner)
            {
            }

            private Vector3 GetDropInPoint(Actor owner)
            {
                // A random unit vector scaled to 0.25, with z zeroed, gives a jitter of at most
                // 0.25 around the point DROP_IN_HEIGHT above the actor.
                Vector3 randomXOffset = UnityEngine.Random.onUnitSphere * RADIUS;
                randomXOffset.z = 0;
                
                return owner.Position3D + Vector3.up*DROP_IN_HEIGHT + randomXOffset;
            }
        } // Hazard_Crumble
    /////////////////////////////////////////////////////////


    // for climbing in characters once the previous climb in ends.
    public class State_JumpInApex : State<ActionType, Actor>
    {
        public State_JumpInApex() { }
        /// <summary>
        /// Restores normal scale, sorting, shadow and collider, the same reset the foreground
        /// jump-in applies at its apex, and makes Idle the default for later reverts.
        /// </summary>
        public override void Enter(Actor owner)
        {
            owner.SetDefaultState(ActionType.Idle);

            owner.m_Avatar.UpdateScale(1f);
            owner.m_Avatar.ResetSortingLayerID();

            owner.SetShadowEnabled(true);
            owner.m_Collider.enabled = true;
        }
        public override void Execute(Actor owner, float deltaTime)
        {
            if (!owner.m_Avatar.enabled)
            {
                owner.m_Avatar.enabled = true;
            }

            if (owner.IsGrounded)
            {
                // Only actors of weight 2 or more shake the camera, with strength equal to weight
                // minus 1.5: weight 2 gives 0.5, and weight 3 gives 1.5. Every landing then goes
                // to Beaten.
                if (owner.Weight >= 2)
                {
                    owner.ShakeCamera(owner.Weight - 1.5f);
                }
                owner.ChangeState(ActionType.Beaten);
            }
        }
        public override void Exit(Actor owner) { }

    } // State_JumpInApex (actor)
    /////////////////////////////////////////////////////////

		public class State_SmokePoofEnter : State<ActionType, Actor>
		{
			public State_SmokePoofEnter() { }
			/// <summary>
			/// The real work happens in the first Execute rather than in Enter: it shows the
			/// avatar, emits smoke and moves to Idle, so the state lasts one frame.
			/// </summary>
			public override void Enter(Actor owner)
			{
				owner.SetDefaultState (ActionType.Idle);
			}
			public override void Execute(Actor owner, float deltaTime)
			{
				owner.m_Avatar.enabled = true;

				EmitSmoke (owner);

				// proceed to regular stuff.
				owner.ChangeState(ActionType.Idle);
			}
			public override void Exit(Actor owner) {}

			private void EmitSmoke(Actor a)
			{
				// One sound and one plume at the graphic position, plus another plume at the
				// graphic's top point.
				ServiceLocator<SFXProvider>.GetService().EnqueueSound (SoundType.SmokePoof, a.GraphicPosition);
				ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect (ParticleType.SmokePlume, a.GraphicPosition);
				ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.SmokePlume, a.GetGraphicTopPoint());


				// ring of smoke for 360 view
				for (int i = 0; i < 10 ; i++)
				{
					// Ten more plumes at random points within one unit of the ground position,
					// spread around the actor.
					ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(
                        ParticleType.SmokePlume, 
                        UnityEngine.Random.insideUnitCircle + a.Position
                    );
				}
			}
		}

		// fly up in the air
    public class State_SpringForth : State<ActionType, Actor>
    {
        /// <summary>
        /// Time left in the spring, 0.75 s from Enter; the push stops when it runs out or when the
        /// actor lands.
        /// </summary>
        private float timer;
        /// <summary>
        /// Direction toward the camera, fixed at Enter and not updated if the camera moves. Its
        /// length is the distance to the camera at that moment.
        /// </summary>
        private Vector2 dir;
        private const float ALPHA_FADE_IN = 10f;
        private const float ACTIVATE_TIME = 0.75f;
        public State_SpringForth() { }

				/// <summary>
				/// Pickups launch with 2 and play their reveal sound; other actors launch with 1.5.
				/// Each starts transparent through a color source that Exit removes.
				/// </summary>
				public override void Enter(Actor owner)
				{
					if(owner is Pickup)
					{
						owner.ForceJump (2f);
						(owner as Pickup).PlayPickupRevealSfx();
					}
					else
					{
						owner.ForceJump (1.5f);
					}

				timer = ACTIVATE_TIME;
				owner.SetDefaultState(ActionType.Idle);
				owner.m_Avatar.AddColorSource(this, new Color(1, 1, 1, 0));

				dir = GetDirTowardsCamera (owner.Position);
        }

        public override void Execute(Actor owner, float deltaTime)
        {
            Pickup pickup = owner as Pickup;

            if (pickup)
            {
                ExecutePickup(pickup, deltaTime);
            }
            else // it is an actor
            {
                ExecuteActor(owner, deltaTime);
            }
        }
        public override void Exit(Actor owner) 
        {
            owner.ClearMoveVector();
            owner.m_Avatar.RemoveColorSource (this);
        }

        private void ExecutePickup(Pickup pickup, float deltaTime)
        {
            if (!pickup)
            {
                return;
            }
            
            if (!pickup.IsGrounded && timer > 0)
            {
                // Pickups travel along TargetDir, falling back to ForwardDir when TargetDir is
                // zero, with force TargetForce plus SprintSpeed.
                pickup.SetMoveVector(
                    pickup.TargetDir == Vector2.zero ? 
                    pickup.ForwardDir : pickup.TargetDir, 
                    pickup.TargetForce + pickup.SprintSpeed);
            }
            else
            {
                // Pickups settle into Idle, while other actors go to Appear_Getup.
                pickup.ChangeState(ActionType.Idle);
            }

            // The alpha step is ten times deltaTime, so starting from 0 it reaches 1 in about 0.1
            // s, well within the 0.75 s timer.
            pickup.m_Avatar.AddAlpha(this, ALPHA_FADE_IN*deltaTime);

            timer -= deltaTime;
        }

        private void ExecuteActor(Actor actor, float deltaTime)
        {
            // Shows the avatar in case it was hidden.
            if (!actor.m_Avatar.enabled)
            {
                actor.m_Avatar.enabled = true;
            }

            if (!actor.IsGrounded && timer > 0)
            {
                // Actors fly toward the camera at SprintSpeed until they land or 0.75 s pass, then
                // change to Appear_Getup.
                actor.SetMoveVector(dir, actor.SprintSpeed);
            }
            else
            {
                actor.ChangeState(ActionType.Appear_Getup);
            }

            actor.m_Avatar.AddAlpha(this, ALPHA_FADE_IN * deltaTime);

            timer -= deltaTime;
        }

        private Vector2 GetDirTowardsCamera(Vector2 pos) 
        {
            return GameCamera.Position - pos;
        }

        

    } // State_SpringForth
    /////////////////////////////////////////////////////////


    // sprint forth - you move!
    public class State_SprintIn : State<ActionType, Actor>
    {
        public State_SprintIn() { }
        /// <summary>
        /// Makes Idle the default and shows the avatar; the first Execute then switches to Sprint.
        /// </summary>
        public override void Enter(Actor owner)
        {
            owner.SetDefaultState(ActionType.Idle);
            owner.m_Avatar.enabled = true;
        }
        public override void Execute(Actor owner, float deltaTime)
        {

            owner.ChangeState(ActionType.Sprint);
        }
        public override void Exit(Actor owner) {}
    } // state_sprintin
    /////////////////////////////////////////////////////////


    // NPC statue in (waiting for proximity)
    public class State_StatueEnter : State<ActionType, Actor>
    {
        /// <summary>
        /// False while the statue fades in at its start point; true once it has jumped.
        /// </summary>
        private bool isFadedIn;
        private const float FADE_MULTIPLIER = 0.5f;
        public State_StatueEnter() { }
        /// <summary>
        /// Starts invisible through this state's alpha source, with no collider, and raises the
        /// waiting event. Exit restores the collider, clears the event and removes the alpha
        /// source.
        /// </summary>
        public override void Enter(Actor owner)
        {
            isFadedIn = false;
            owner.FireOnWaitingEvent(true);

            owner.m_Avatar.enabled = true;
            owner.m_Avatar.SetAlpha(this, 0f);
            owner.m_Collider.enabled = false;
        }
        public override void Execute(Actor owner, float deltaTime)
        {
            // statue in state (and waiting for proper trigger for a statue to "pop out" etc.)
            if (isFadedIn)
            {
                // After the jump, the transform sinks 2 units per second in world space; Idle
                // follows once JumpVelocity is at or below 0.
                owner.transform.Translate(2f * Vector3.down * deltaTime, Space.World);

                if (owner.JumpVelocity <= 0f)
                {
                    owner.ChangeState(ActionType.Idle);
                }

            }
            else // fading in
            {
                // While fading, the position is pinned to StartPos3D each frame and the sprite
                // flip argument is held at 1.
                owner.transform.position = owner.StartPos3D;
                owner.UpdateSpriteFlip(1);

                // if it's faded, jump and go
                if (owner.m_Avatar.m_SpriteRenderer.color.a >= 1)
                {
                    owner.Jump(1f);
                    isFadedIn = true;
                }
                else
                // otherwise fade
                {
                    // With FADE_MULTIPLIER at 0.5, the alpha step is half of deltaTime, so the
                    // fade takes about 2 seconds from 0 to 1.
                    owner.m_Avatar.AddAlpha(this, deltaTime * FADE_MULTIPLIER);
                }
            }
        }
        public override void Exit(Actor owner) 
        {
           
            owner.m_Collider.enabled = true;
            owner.FireOnWaitingEvent(false);
            owner.m_Avatar.RemoveColorSource(this);
        }

        /// <summary>
        /// Normal hits are ignored while this state runs; special attacks still count.
        /// </summary>
        public override bool IsVulnerable { get { return false; } }
        public override bool IsVulnerableToSpecials { get { return true; } }
    } // State_statue in
    /////////////////////////////////////////////////////////

    // NPC - wait for battle randomly before getting up
    public class State_WaitForBattleClear : State<ActionType, Actor>
    {
        /// <summary>
        /// Set by the constructor; when true, the actor is drawn on the background layer until
        /// Exit.
        /// </summary>
        private bool shouldMoveToBG;
        private bool shouldLookAtTarget;

        public State_WaitForBattleClear(bool shouldLookAtTarget = true, bool shouldMoveToBG = false) 
        {
            this.shouldLookAtTarget = shouldLookAtTarget;
            this.shouldMoveToBG = shouldMoveToBG;
        }

        public override void Enter(Actor owner)
        {
            // 32767 is the highest sorting order Unity accepts, so the actor sits in front of
            // everything else on the Background/Landscape layer.
            if (shouldMoveToBG)
            {
                // move to the back, so they DONT look like they are all on stage...
                owner.m_Avatar.SetSortingLayerName("Background/Landscape", 32767);
            }

            owner.m_Avatar.enabled = true;
            owner.FireOnWaitingEvent(true);
        }
        public override void Execute(Actor owner, float deltaTime)
        {
            // what if the npc's actually entered despawned state and thus entering stage half?
            if (owner.m_EntranceType != EnterStageType.WaitForBattleClear)
            {
                // Once the entrance type is no longer WaitForBattleClear, the actor goes straight
                // to Idle; nothing else in this state ends the wait.
                owner.ChangeState(ActionType.Idle);
                return;
            }

            // The waiting event is raised again every frame, not only in Enter.
            owner.FireOnWaitingEvent(true);
            NPC npc = owner as NPC;

            if (npc && shouldLookAtTarget)
            {
                npc.FaceTarget();
            }

            // else do nothing and wait for the battle manager to release these ones
        }
        public override void Exit(Actor owner) 
        {
            // Restores the sorting only when Enter changed it, then makes Idle the default and
            // clears the waiting event.
            if (shouldMoveToBG)
            {
                owner.m_Avatar.ResetSortingLayerID();
            }
            owner.SetDefaultState(ActionType.Idle);
            owner.FireOnWaitingEvent(false);


        }
        /// <summary>
        /// Both vulnerability checks are false when there is no owner or the owner is a
        /// GreySquirrel, and true for any other owner.
        /// </summary>
        public override bool IsVulnerable { get {
                // grey squirrel should realistically die only once, thus...
                return GetOwner() != null && !(GetOwner() is GreySquirrel);
            }
        }
        public override bool IsVulnerableToSpecials { get {
                return GetOwner() != null && !(GetOwner() is GreySquirrel);
            }
        }
    }

    // NPC - wait for camera in view
    public class State_WaitForCamera : State<ActionType, Actor>
    {
        /// <summary>
        /// Upper bound on the wait, 10 s, counted down every frame whether or not the actor is in
        /// view.
        /// </summary>
        private float failsafeTimer;
        /// <summary>
        /// Short delay after the actor comes into view, 0.5 to 1.5 s; it only counts down on frames
        /// when the actor is in view.
        /// </summary>
        private float waitTimer;
        
        private const float FAILSAFE_DURATION = 10f;
        private const float WAIT_DURATION = 0.5f;

        public State_WaitForCamera() { }
        public override void Enter(Actor owner)
        {
            owner.m_Avatar.enabled = true;
            owner.FireOnWaitingEvent(true);

            waitTimer = WAIT_DURATION + UnityEngine.Random.value;
            failsafeTimer = FAILSAFE_DURATION;
        }
        public override void Execute(Actor owner, float deltaTime)
        {
            owner.FireOnWaitingEvent(true);

            // Example: with waitTimer at 1.2, the actor reaches Idle after about 1.2 s of in-view
            // time. If it is never in view, the failsafe sends it to Idle after 10 s.
            if (owner.IsInView)
            {

                if (waitTimer <= 0f)
                {
                    owner.ChangeState(ActionType.Idle);

                }
                else
                {
                    waitTimer -= deltaTime;
                }
            }
            if (failsafeTimer <= 0f)
            {
                owner.ChangeState(ActionType.Idle);
            }
            else
            {
                failsafeTimer -= deltaTime;
            }
        }
        public override void Exit(Actor owner) 
        {
            // Makes Idle the default and clears the waiting event that Execute raises every frame.
            owner.SetDefaultState(ActionType.Idle);
            owner.FireOnWaitingEvent(false);
        }
    }
    ////////////////////////////////////////////////////////
    

    // NPC - wait for target proximity
    public class State_WaitForProximity: State<ActionType, Actor>
    {
        /// <summary>
        /// Initial delay of 0.5 to 1.5 s before proximity checks begin.
        /// </summary>
        private float waitTimer;
        private const float WAIT_DURATION = 0.5f;
        public State_WaitForProximity() { }
        public override void Enter(Actor owner)
        {
            owner.m_Avatar.enabled = true;
            owner.FireOnWaitingEvent(true);
            waitTimer = WAIT_DURATION + UnityEngine.Random.value;
        }
        public override void Execute(Actor owner, float deltaTime)
        {
            owner.FireOnWaitingEvent(true);
            // The waiting event keeps firing even during the delay.
            if (waitTimer > 0f)
            {
                waitTimer -= deltaTime;
                return;
            }

            NPC npc = owner as NPC;
            if (npc)
            {
                // An NPC without a target keeps waiting; this state does not look for one.
                if (!npc.Target)
                {
                    return;
                }
                else if (npc.IsNear(npc.Target, npc.SightDistance))
                {
                    // Within SightDistance of its target, the NPC turns using the x difference to
                    // the target and goes Idle.
                    npc.UpdateSpriteFlip(npc.Target.Position.x - npc.Position.x);
                    npc.ChangeState(ActionType.Idle);
                }
            }
            else
            {
                // Actors that are not NPCs go Idle as soon as the delay ends.
                owner.ChangeState(ActionType.Idle);
            }
        }
        public override void Exit(Actor owner) 
        {
            owner.SetDefaultState(ActionType.Idle);
            owner.FireOnWaitingEvent(false);
        }
    } // State_WaitForProximity
    ////////////////////////////////////////////////////////

    public class State_WalkIn : State<ActionType, Actor>
    {// Used during battles. 
	    /// <summary>
	    /// Time to stand still in view before going Idle, 0.5 to 1.5 s.
	    /// </summary>
	    private float waitTimer;
        /// <summary>
        /// Minimum walking time, 0.5 to 1.5 s; it keeps falling every frame, including while
        /// waiting.
        /// </summary>
        private float walkTimer;
        private const float BASE_WALK_IN_TIME = 0.5f;
        public State_WalkIn () { }
        public override void Enter(Actor owner)
        {
            owner.m_Avatar.enabled = true;
            walkTimer = UnityEngine.Random.value + BASE_WALK_IN_TIME;
            waitTimer = UnityEngine.Random.value + BASE_WALK_IN_TIME;

        }
        public override void Execute(Actor owner, float deltaTime)
        {
            // Walks while off screen or until the walk timer ends, with y zeroed so the move is
            // purely horizontal toward the camera. If the actor leaves view during the wait,
            // walking resumes and waitTimer pauses.
            if (!owner.IsInView || walkTimer > 0)
            { // walk towards camera
                Vector2 dir = GameCamera.Position - owner.Position;
                dir.y = 0;

                owner.UpdateDesiredMoveDirection(dir);
                owner.UpdateSpriteFlip(dir.x);
            }
            else
            {// do nothing
                   
                if (waitTimer <= 0)
                {
                    owner.ChangeState(ActionType.Idle);
                    return;
                }
                else
                {
                    waitTimer -= deltaTime;
                }
            }
            walkTimer -= deltaTime;
        }
        public override void Exit(Actor owner) 
        {
            // Clears the desired direction so the actor does not keep walking after the state
            // ends.
            owner.UpdateDesiredMoveDirection(Vector2.zero);
        }
    } // State_WalkIn
    #endregion // otherstates

    
    #region Actor.MovementHits

    // beaten away
    public class State_Beaten : State<ActionType, Actor>
    {
        /// <summary>
        /// Stun time is the larger of the actor's StunDuration and 1 s: a StunDuration of 0.4 gives
        /// 1 s, and 2.5 gives 2.5 s.
        /// </summary>
        private float stunnedTimer;
        private const float STUN_DURATION = 1f;
        public State_Beaten() { }

        public override void Enter(Actor owner)
        {
            // Stops the actor: marks it indisposed, zeroes jump velocity and movement, resets
            // attack info, and fires beaten-on and hit-off; Exit fires beaten-off.
            owner.Indisposed();

            stunnedTimer = Mathf.Max(owner.StunDuration, STUN_DURATION);
            owner.UpdateJumpVelocity(0f);
            owner.ClearMoveVector();

            owner.ResetAttackInfo();

            owner.FireOnBeatenEvent(true);
            owner.FireOnHit(false);
        }
        public override void Execute(Actor owner, float deltaTime)
        {
            if (stunnedTimer <= 0)
            {
                // Passing false to RevertToDefaultState returns the actor to the default set
                // earlier, such as the Idle that several entrance states set.
                owner.RevertToDefaultState(false);
            }
            else
            {
                stunnedTimer -= deltaTime;
            }
        }
        public override void Exit(Actor owner) 
        {
            owner.FireOnBeatenEvent(false);
        }
        /// <summary>
        /// Busy for both attacking and moving, and kickable while down.
        /// </summary>
        public override bool IsAttackBusy { get { return true; } }
        public override bool IsMoveBusy { get { return true; } }
        public override bool IsKickable { get { return true; } }
    } // State_Beaten
    /////////////////////////////////////////////////////////

  

    public class State_BossKnockedDown : State_KnockedDown{
        private const float MIN_ATTACK_DURATION = 0.15f;
        private const float HESITATE = 0.45000002f;
        /// <summary>
        /// Builds its own nested machine for the given actor, with supine, boss getup, dying and a
        /// 0.45 s hesitate step; the rest of the knockdown flow comes from State_KnockedDown.
        /// </summary>
        public State_BossKnockedDown(Actor a)
        {
            subFSM = new StateMachine<KnockDownState, Actor>(a);
            InitSubFSM();
        }

        private void InitSubFSM()
        {
            subFSM.AddState(KnockDownState.Supine, new NPCKnockDown_Supine());
            subFSM.AddState(KnockDownState.Getup, new NPCKnockDown_BossGetup());
            subFSM.AddState(KnockDownState.Dying, new KnockDown_Dying());
            subFSM.AddState(KnockDownState.Hesitate, new Knockdown_Hesitate(HESITATE));
        }

        public override void Exit(Actor owner)
        {
            // After the base exit, also turns the hammernado event off.
            base.Exit(owner);

            owner.FireOnHammernadoEvent(false);
        }
    }///////////////////////////

    // A bit different than regular hesitation: if this is learned well, some of the attacks may be 
    // melee attacks (throwing tatou before it gets up e.g.) and this state's for that case
    internal class Knockdown_Hesitate : State<KnockDownState, Actor>
    {
        /// <summary>
        /// How long the actor holds still: 0.45 s unless the constructor is given another value, as
        /// the grey squirrel's 0.65 is.
        /// </summary>
        private float duration;

        private float attackTimer;
        private const float MIN_ATTACK_DURATION = 0.15f;
        private const float HESITATE = 0.45000002f;
        public Knockdown_Hesitate(float duration = HESITATE)
        {
            this.duration = duration;
        }
        /// <summary>
        /// Stops movement and starts the hold. When the hold ends, the owner reverts to its default
        /// state rather than moving to another knockdown step.
        /// </summary>
        public override void Enter(Actor owner)
        {
            owner.UpdateDesiredMoveDirection(Vector2.zero);
            attackTimer = duration;
        }
        public override void Execute(Actor owner, float deltaTime)
        {
            if (attackTimer <= 0)
            {
                owner.RevertToDefaultState(false);
            }
            else
            {
                attackTimer -= deltaTime;
            }
        }
        public override void Exit(Actor owner)
        {
            // On leaving, the owner's last attack data is emptied.
            owner.GetLastAttackData().Clear();
        }

        public override bool IsAttackBusy { get { return true; } }
        public override bool IsMoveBusy { get { return true; } }

    } // Knockdown_Hesitate

    // More oomph for getup for boss,
    // plus immediate jump back if the user attacks in air
    // and the target is near enough
    internal class NPCKnockDown_BossGetup : KnockDown_Getup
    {
        /// <summary>
        /// Delay before the ground-pound defense is checked, longer at low health: 0.15 times (1
        /// minus Health01), so 0 at full health, 0.075 at half and 0.15 at none.
        /// </summary>
        private float defenseTimer;

        private const float GETUP_TIME = 0.3f;
        private const float GETUP_ATTACK_SPEED_MULTIPLIER = 2.5f;
        private const float LOW_HP_RELAX_ADDITION = 0.15f;
        private const float SUPINE_GROUNDPOUND_RANGE = 0.5f;
        private const float MAX_SPRINT_RANGE_MULTIPLIER = 10f;
        public NPCKnockDown_BossGetup(){ }

        /// <summary>
        /// Get-up time is 0.3 to 0.6 s; getupTimer is declared in KnockDown_Getup.
        /// </summary>
        public override void Enter(Actor owner){
            owner.ClearMoveVector();
            getupTimer = GETUP_TIME + UnityEngine.Random.value * GETUP_TIME;
            owner.FireOnGetUpEvent();
            defenseTimer = LOW_HP_RELAX_ADDITION * (1 - owner.Health01);
        }
        public override void Execute(Actor owner, float deltaTime)
        {
            // Once defenseTimer is spent, the defense is tested every frame before the get-up
            // timer, and a valid defense sends the boss into JumpBack at once.
            if (defenseTimer > 0){
                defenseTimer -= deltaTime;
            }
            else if (IsGroundPoundDefenseValid(owner)){
                owner.ChangeState(ActionType.JumpBack);
                return;
            }             

            if (getupTimer <= 0)
            {
                // When the get-up time ends, InterruptTransition may start an attack or a sprint;
                // only if it returns false does the boss revert to its default state.
                if (!InterruptTransition(owner))
                {
                    owner.RevertToDefaultState(false);
                }
            }
            else
            {
                getupTimer -= deltaTime;
            }
        } // Execute

        /// <summary>
        /// True only for a live, unconfused NPC that is not a Porcupine and whose target is
        /// airborne within 0.5 units.
        /// </summary>
        private bool IsGroundPoundDefenseValid(Actor owner){
            // porcupine is bad at this.
            if (owner is Porcupine)
                return false;

            NPC npc = owner as NPC;
            // A missing target triggers LocateTarget before the check; its return value is not
            // stored here.
            if (npc && !npc.Target)
            {
                npc.LocateTarget();
            }
            return (
                npc && npc.IsAlive && !npc.IsConfused() &&
                npc.Target &&
                !npc.Target.IsGrounded &&
                npc.Target.IsNear(owner, SUPINE_GROUNDPOUND_RANGE)
            );
        }

        // Returns false if nothing could be done to interrupt the state transition
        private bool InterruptTransition(Actor owner)
        { 
            NPC npc = owner as NPC;
            if (!npc)
            {
                return false;
            }

            if (!npc.HasEnteredStage)
            {
                return false; // don't dare you confuse this boss.
            }
            
            if (npc.IsConfused()) // cannot switch if in confused state...
            {
                return false;
            }

            // Confidence and sprint desire each grow by 0.25 on every call that gets past the
            // checks above, even when no action follows.
            npc.AccumulateConfidence(0.25f);
            npc.AccumulateSprintDesire(0.25f);

            // Without a target, one is located and swapped in; if there is still none, nothing is
            // done.
            if (!npc.Target)
            {
                Actor target = npc.LocateTarget();
                if (target)
                {
                    npc.SwapTarget(target);
                }
                if (!npc.Target)
                {
                    return false;
                }
            }
            if (npc.IsNear(npc.Target, npc.GetAttackRange(npc.Target)))
            {
                npc.UpdateSpriteFlip(npc.Target.Position.x - npc.Position.x);

                // If the boss is on the ground and the target is in the air, the boss jumps using
                // the target's Y offset, then attacks at 2.5x speed.
                if (owner.IsGrounded && !npc.Target.IsGrounded)
                {
                    npc.ForceJump(npc.Target.GetYOffset());
                }
                npc.Attack(true, GETUP_ATTACK_SPEED_MULTIPLIER);
                return true;
            }
            else if (!npc.IsInView || npc.HasRequiredSprintBuildup())
            {
                // By C# precedence, && binds tighter than ||. So a sprint starts when the boss is
                // not on its desired side, or when it is farther than MinSprintDistance in x and
                // FrontScanTarget finds a hit within 10 times the range. The scan writes its hit
                // into npc.damageInfo.hit.
                if (!npc.IsOnDesiredSide(npc.Target, npc.attackSide) ||
                    Mathf.Abs(npc.Target.Position.x - npc.Position.x) > npc.MinSprintDistance &&
                    npc.FrontScanTarget(out npc.damageInfo.hit, MAX_SPRINT_RANGE_MULTIPLIER))
                {
                    npc.ChangeState(ActionType.Sprint);
                    return true;
                }
            }
            return false;
        }
    } // NPCKnockdown_BossGetup
       ////////////////////////////////////////////////////////////////////

    public class State_GreySquirrelKnockedDown : State_KnockedDown
    {
        /// <summary>
        /// Same layout as the boss version, but with the angry getup and a 0.65 s hesitate step.
        /// </summary>
        public State_GreySquirrelKnockedDown(Actor a)
        {
            subFSM = new StateMachine<KnockDownState, Actor>(a);
            InitSubFSM();
        }

        private void InitSubFSM()
        {
            subFSM.AddState(KnockDownState.Supine, new NPCKnockDown_Supine());
            subFSM.AddState(KnockDownState.Getup, new NPCKnockDown_AngryGetup());
            subFSM.AddState(KnockDownState.Dying, new KnockDown_Dying());
            subFSM.AddState(KnockDownState.Hesitate, new Knockdown_Hesitate(0.65f));
        }

        public override void Exit(Actor owner)
        {
            // Like the boss version, turns the hammernado event off after the base exit.
            base.Exit(owner);
            owner.FireOnHammernadoEvent(false);
        }
    }
    #endregion // movementhits
    #endregion // actor

}
