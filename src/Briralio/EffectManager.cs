/*
 * Turns gameplay events into visual feedback. While the singleton is alive it listens for hits,
 * ground pounds, confusion and pickups. It converts each one into particle requests on
 * ParticleFXProvider and popup requests on PopupProvider, and both providers are fetched from
 * ServiceLocator at the moment of use. Listeners are added in AwakeSetup and removed in Destroy,
 * so the two lists must stay in step.
 */
using System;
using UnityEngine;

namespace Briralio
{
    public class EffectManager : Singleton<EffectManager>
    {
        /// <summary>
        /// Popup tint for anything shown over a player, used for both damage numbers and the combo
        /// counter.
        /// </summary>
        private readonly Color REDDISH = new Color(1, .25f, .25f);
        private const string BERSERK = "!";
        private const string CONFUSION = "?";
        private const string ONE_UP = "1UP";
        private const string HEART = "♥";

        protected override void AwakeSetup()
        {
            EventManager.AddGlobalListener<HitEvent>(HandleOnHit);
            EventManager.AddGlobalListener<GroundPoundEvent>(HandleOnGroundPound);
            EventManager.AddGlobalListener<ConfusionEffectActiveEvent>(HandleOnConfusionEffect);
            EventManager.AddGlobalListener<PickupCollectedEvent>(HandleOnPickup);
        }

        protected override void Destroy()
        {
            EventManager.RemoveGlobalListener<HitEvent>(HandleOnHit);
            EventManager.RemoveGlobalListener<GroundPoundEvent>(HandleOnGroundPound);
            EventManager.RemoveGlobalListener<ConfusionEffectActiveEvent>(HandleOnConfusionEffect);
            EventManager.RemoveGlobalListener<PickupCollectedEvent>(HandleOnPickup);
        }

        private void HandleOnHit(HitEvent e)
        {
            // Spawn a hit effect
            EmitParticle(ParticleType.Hit, e.Position);

            // Enqueue the damage popup
            PopupProvider particles = ServiceLocator<PopupProvider>.GetService();
            particles.EnqueueEffect(PopupDisplayType.Number, e.HitEntity, e.Damage, string.Empty, e.HitEntity.IsPlayer ? REDDISH : Color.white);

            // If the attacker is comboing, show the current combo count
            if (e.ComboCount < 1)
                return;
            // The popup shows ComboCount + 1, so a ComboCount of 1 displays 2 with an "x" label.
            // For non-players the colour moves from white toward yellow by ComboCount * 0.1: a
            // count of 5 gives a halfway blend, and Color.Lerp clamps any count from 10 up to full
            // yellow. For players both ends are REDDISH, so the colour stays fixed.
            particles.EnqueueEffect(PopupDisplayType.Both, e.HitEntity, e.ComboCount + 1, "x", Color.Lerp(e.HitEntity.IsPlayer? REDDISH : Color.white, e.HitEntity.IsPlayer ? REDDISH : Color.yellow, e.ComboCount * 0.1f));
        }

        private void HandleOnPickup(PickupCollectedEvent e)
        {
            EmitParticle(ParticleType.Pickup, e.Position);
            // The message is chosen by the type of e.Sender but is anchored at e.CollectedPickup.
            // A pickup of any other type gets only the particle.
            PopupProvider particles = ServiceLocator<PopupProvider>.GetService();
            // Conditional message here, based on picked up item
            if (e.Sender is BerserkPickup)
                particles.EnqueueEffect(PopupDisplayType.Message, e.CollectedPickup, 0, BERSERK, new Color(1, .5f, 0));
            else if(e.Sender is ConfusionPickup)
                particles.EnqueueEffect(PopupDisplayType.Message, e.CollectedPickup, 0, CONFUSION, Color.magenta);
            else if(e.Sender is ExtraLifePickup)
                particles.EnqueueEffect(PopupDisplayType.Message, e.CollectedPickup, 0, ONE_UP, Color.white);
        }

        private void HandleOnGroundPound(GroundPoundEvent e)
        {
            // Spawn a plume of smoke for each foot
            EmitParticle(ParticleType.SmokePlume, e.Position - Vector2.right * .5f);
            EmitParticle(ParticleType.SmokePlume, e.Position + Vector2.right * .5f);
            // Spawn a group of smoke puffs in a random plume
            for (int i = 0; i < 6; i++)
            {
                // Scaling insideUnitCircle by .5 and zeroing y keeps each puff on the ground line,
                // within half a unit either side. Together with the two foot plumes, one pound
                // emits eight smoke particles.
                Vector2 randomSpawnPos = UnityEngine.Random.insideUnitCircle * .5f;
                randomSpawnPos.y = 0;
                EmitParticle(ParticleType.SmokePlume, e.Position + randomSpawnPos);
            }
        }

        private void HandleOnConfusionEffect(ConfusionEffectActiveEvent e)
        {
            // Spawn a confusion star above the victim
            EmitParticle(ParticleType.Confusion, e.Position + Vector2.up);
        }

        private void EmitParticle(ParticleType type, Vector2 pos, int count = 1)
        {
            ParticleFXProvider particles = ServiceLocator<ParticleFXProvider>.GetService();
            particles.EnqueueEffect(type, pos, count, false);
        }

        private void ReadyEffect(Effect effect, Vector2 pos)
        {
            effect.transform.position = pos;
            effect.ResetGraphic();
            effect.gameObject.SetActive(true);
        }
    }
}
