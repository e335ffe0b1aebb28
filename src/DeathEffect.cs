/*
 * Effect entity that hides itself once every particle system under it has stopped. OnShow gathers
 * the child particle systems, and OnUpdate checks them each frame and asks the entity system to
 * hide this effect when none is still running.
 */
using GameFramework.Procedure;
using System.Collections.Generic;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace PrivoNix
{
    public class DeathEffect : Entity
    {
        private EffectData _data;
        private List<ParticleSystem> particles;

        public EffectData GetData()
        {
            return _data;
        }

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
            particles = new List<ParticleSystem>();
        }
        protected override void OnShow(object userData)
        {
            base.OnShow(userData);
            _data = (EffectData)userData;
            ParticleSystem[] childParticles = this.gameObject.GetComponentsInChildren<ParticleSystem>();
            if (childParticles.Length > 0)
                particles.AddRange(childParticles);
        }
        protected override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);


            // With no particle systems, the effect counts as finished and hides on its first
            // update.
            bool isFinish = true;
            for (int i = 0; i < particles.Count; i++)
            {
                if (particles[i].isStopped == false)
                {
                    isFinish = false;
                }
            }
            // The HasEntity check avoids hiding an entity that is already gone.
            if (isFinish && GameEntry.Entity.HasEntity(_data.Id))
                GameEntry.Entity.HideEntity(_data.Id);
        }
        protected override void OnHide(bool isShutdown, object userData)
        {

            base.OnHide(isShutdown, userData);
        }

    }

}
