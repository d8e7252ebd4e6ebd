/*
 * Explosive actor that detonates after being hit. The first hit that passes the damage checks
 * starts a coroutine that swells the avatar, then one overlap query damages every actor inside its
 * own box collider. Hit records the attacker so the blast's damage is credited to whoever set it
 * off. Disable stops the countdown and restores the scale so a reused instance starts fresh. The
 * blast reuses the inherited damageInfo field and rewrites it for each actor caught.
 */
using System.Collections;
using UnityEngine;
using Briralio.AI;

namespace Briralio
{
    public class Boomshroom : Actor
    {
        [Space]
        [SerializeField]
        private LayerMask boomMask;

        private BoxCollider2D boxCollider;

        /// <summary>
        /// Set on the first accepted hit so later hits don't start a second countdown; cleared in
        /// Disable.
        /// </summary>
        private bool boomStarted;

        protected override void StartSetup()
        {
            base.StartSetup();

            boxCollider = GetComponent<BoxCollider2D>();
            // Knockdown and self as attacker are only defaults; BoomHit overwrites the attacker
            // with lastAttacker before each blast hit.
            damageInfo.isKnockdown = true;
            damageInfo.attacker = this;

            EnterStage(EnterStageType.Appear);
        }

        protected override void Disable()
        {
            base.Disable();

            StopAllCoroutines();
            boomStarted = false;
            m_Avatar.UpdateScale(1f);
        }

        public override void Hit(DamageInfo damageInfo)
        {
            // Dead or immune shrooms ignore the hit entirely, so neither health nor the countdown
            // changes.
            if (Health <= 0 || !IsVulnerableToDamageType(damageInfo.type))
                return;

            lastAttacker = damageInfo.attacker;

            ResetAttackInfo();
            HitEffect();

            DepleteHealth(damageInfo.damage);

            damageInfo.hit = this;

            PlayHitSound(damageInfo.hitSound, damageInfo.isKnockdown);
            FireHitEvent(damageInfo);

            // Runs regardless of remaining health after the damage, so the first accepted hit
            // triggers the explosion.
            if (!boomStarted)
            {
                boomStarted = true;
                StartCoroutine(BoomRoutine());
            }
        }

        private IEnumerator BoomRoutine()
        {
            float timer = 0f;

            while (timer < 0.75f)
            {
                // Scale grows linearly from 1 with elapsed time. At timer 0.5 the avatar is drawn
                // at 1.5, and on the loop's last frame it stays just under 1.75.
                m_Avatar.UpdateScale(1f + (timer));
                timer += Time.deltaTime;
                yield return null;
            }

            // One more frame passes at peak size before the blast.
            yield return null;

            Boom();
        }

        private void Boom()
        {
            // The query box is the collider's own size and offset placed at the actor's position,
            // filtered by boomMask; with no collider it collapses to zero size.
            Collider2D[] boomed = Physics2D.OverlapBoxAll(Position + Offset, Size, 0, boomMask);

            for (int i = boomed.Length - 1; i >= 0; i--)
            {
                // The shroom's own collider may match the mask, so it is skipped to keep the blast
                // from hitting the shroom itself.
                if (boomed[i].gameObject == gameObject)
                    continue;

                BoomHit(boomed[i]);
            }

            EmitBoom();
            PlaySound();
            ShakeCamera();

            // Only the renderer is hidden; the object stays active.
            m_Renderer.enabled = false;
        }

        private void BoomHit(Collider2D other)
        {
            Actor hit = EntityManager.GetActorByCollider(other);

            if (!hit)
                return;

            // A shadow enemy in a vulnerable state is sent into a dodge instead of taking blast
            // damage.
            if (hit.IsShadowEnemy() && hit.IsInVulnerableState())
            {
                hit.ChangeState(ActionType.ShadowDodge);
            }

            else
            {
                damageInfo.SetExternalAttackSource(Position);
                damageInfo.attacker = lastAttacker;
                damageInfo.isKnockdown = true;
                damageInfo.hit = hit;

                hit.Hit(damageInfo);
            }
        }

        private void EmitBoom()
        {
            ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.SmokePlume, Position + Vector2.right * (Size.x * 0.25f),
                2, false);
            ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.SmokePlume, Position - Vector2.right * (Size.x * 0.25f),
                2, false);
            ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.Boom2, Position, 1, false);
            ServiceLocator<ParticleFXProvider>.GetService().EnqueueEffect(ParticleType.Boom, Position, 1, false);
        }

        private void PlaySound()
        {
            ServiceLocator<SFXProvider>.GetService().EnqueueSound(SoundType.Boom, Position, 1f, 1f);
        }

        private void ShakeCamera()
        {
            // The camera shakes only when the blast is within 10 units horizontally of it.
            if (Mathf.Abs(GameCamera.Position.x - Position.x) > 10f)
                return;

            EventManager.QueueGlobalEvent(new CameraShakeEvent(this, Position, 0.01f, 0.75f, true, 0f));
        }

        public override bool IsCapableOfBeingThrown()
        {
            return false;
        }

        protected override void DrawGizmos()
        {
            base.DrawGizmos();

            // The collider is fetched here rather than relying on StartSetup, so the box can be
            // drawn whenever gizmos are drawn.
            boxCollider = GetComponent<BoxCollider2D>();

            if (!boxCollider)
                return;

            Gizmos.color = Color.red;
            Gizmos.DrawWireCube(Position + boxCollider.offset, boxCollider.size);
        }

        private Vector2 Size
        {
            get
            {
                // Falls back to zero when there is no collider, which leaves Boom's query box
                // empty.
                return boxCollider ? boxCollider.size : Vector2.zero;
            }
        }

        private Vector2 Offset
        {
            get
            {
                return boxCollider ? boxCollider.offset : Vector2.zero;
            }
        }
    }
}
