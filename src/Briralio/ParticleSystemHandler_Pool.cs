/*
 * Emits by activating whole particle systems taken from a pool, one system per unit of count.
 * Setup instantiates the pool prefab under this object and caches each pooled system's renderer.
 * Each emission stops and clears a system, moves it to the target, updates its sorting order, then
 * activates and plays it. Emit calls without a position use the pool instance's position.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Briralio
{
    public class ParticleSystemHandler_Pool : ParticleSystemHandler
    {
        [SerializeField]
        private ParticleSystemPool particlePoolPrefab;

        private ParticleSystemPool particlePoolInstance;

        /// <summary>
        /// Filled once in Setup, so Emit looks up each system's renderer without calling
        /// GetComponent.
        /// </summary>
        private Dictionary<ParticleSystem, ParticleSystemRenderer> rendererLookup = new Dictionary<ParticleSystem, ParticleSystemRenderer>();

        protected override void Setup()
        {
            particlePoolInstance = Instantiate(particlePoolPrefab, transform);
            InstanceTransform = particlePoolInstance.transform;
            foreach (var p in particlePoolInstance.PooledComponents)
            {
                rendererLookup.Add(p, p.GetComponent<ParticleSystemRenderer>());
            }
        }

        public override void Emit(int count)
        {
            Emit(InstanceTransform.position, count);
        }

        public override void Emit(ParticleSystem.EmitParams p, int count)
        {
            // Only the position is taken from the EmitParams; all other overrides are ignored
            // here.
            Emit(p.position, count);
        }

        public override void Emit(Vector3 pos, int count)
        {
            // Here count means systems played, not particles; the loop ends early if the pool has
            // no system to give.
            for (; count > 0; count--)
            {     
                ParticleSystem ps = particlePoolInstance.GetPooledComponent();
                if (!ps)
                {
                    return;
                }
                // Clears any particles left from earlier use before the system is moved and
                // restarted.
                ps.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
                ps.transform.position = pos;

                if (rendererLookup.TryGetValue(ps, out ParticleSystemRenderer psRenderer))
                {
                    // Sorting order is computed after the move, so it comes from the system's new
                    // transform.
                    psRenderer.sortingOrder = ps.transform.CalculateSortingOrder();
                }

                ps.gameObject.SetActive(true);
                ps.Play(true);
            }
        }

        public override float StartSpeed
        {
            get
            {
                // The first pooled system's start speed, evaluated at time 0, stands for the whole
                // pool.
                return particlePoolInstance.GetFirstComponent().main.startSpeed.Evaluate(0f);
            }
        }
    }
}
