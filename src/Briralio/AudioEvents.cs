/*
 * Turns an Actor's jump, ground-pound and dying-groan events into positional sound requests to the
 * SFX provider, choosing a groan that matches the actor. Handlers are attached in Start and
 * detached in OnDestroy, so they stay live while the component is disabled.
 */
using System;
using UnityEngine;

namespace Briralio
{
    public class AudioEvents : MonoBehaviour
    {
        Actor actor;

        private void Awake()
        {
            actor = this.GetSafeComponent<Actor>();
        }

        private void OnDestroy()
        {
            // Skips detaching when the actor reference is missing or already destroyed.
            if (!actor)
            {
                return;
            }

            actor.OnJump -= Actor_OnJump;
            actor.OnGroundPoundHit -= Actor_OnGroundPoundHit;

            actor.OnDyingGroan -= Actor_OnDeath;
        }

        // Use this for initialization
        void Start()
        {
            actor.OnJump += Actor_OnJump;
            actor.OnGroundPoundHit += Actor_OnGroundPoundHit;

            actor.OnDyingGroan += Actor_OnDeath;
        }

        private void Actor_OnJump(object sender, System.EventArgs e)
        {
            EnqueueSound(SoundType.Jump);
        }

        private void Actor_OnDeath(object sender, EventArgs e)
        {
            // Checks the player first, then shadow enemies, then the entity type, with the generic
            // groan as the fallback; a player is never tested for shadow status.
            if (actor.IsPlayer)
            {
                EnqueueSound(SoundType.DeathGroan_Briralio);
            }
            else if (actor.IsShadowEnemy())
            {
                EnqueueSound(SoundType.DeathGroan_Shadow);
            }
            else
            {
                switch(actor.m_EntityType)
                {
                    case EntityType.MouseThief:
                        EnqueueSound(SoundType.DeathGroan_Mouse);
                        break;
                    case EntityType.GraySquirrel:
                        EnqueueSound(SoundType.DeathGroan_GreySquirrel);
                        break;
                    default:
                        EnqueueSound(SoundType.DeathGroan);
                        break;
                }
            }
        }

        private void Actor_OnGroundPoundHit(object sender, System.EventArgs e)
        {
            EnqueueSound(SoundType.GroundPound);
        }

        private void EnqueueSound(SoundType type)
        {
            // Played at the actor's current position; the two 1 arguments are the same for every
            // sound here.
            ServiceLocator<SFXProvider>.GetService().EnqueueSound(type, actor.Position, 1, 1);
        }
    }
}
