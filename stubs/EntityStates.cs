// Stand-in for the game's entity states (EntityStates, EntityStates.Commando.CommandoWeapon).
using System;
using System.Collections.Generic;
using System.Linq;
using RoR2;
using UnityEngine;

namespace EntityStates
{
    public enum InterruptPriority { Any, Skill, PrioritySkill }

    public struct SerializableEntityStateType
    {
        public SerializableEntityStateType(Type stateType) => this.stateType = stateType;

        public Type stateType { get; }
    }

    public static class EntityStateCatalog
    {
        internal static readonly HashSet<Type> stateTypes = new HashSet<Type>();

        public static EntityState InstantiateState(SerializableEntityStateType stateType) =>
            stateTypes.Contains(stateType.stateType) ? (EntityState)Activator.CreateInstance(stateType.stateType) : null;
    }

    public class EntityStateMachine : MonoBehaviour
    {
        public string customName;
        public SerializableEntityStateType mainStateType;
        private EntityState nextState;

        public EntityState state { get; private set; }

        public static EntityStateMachine FindByCustomName(GameObject gameObject, string customName) =>
            gameObject.GetComponents<EntityStateMachine>().FirstOrDefault(m => m.customName == customName);

        // A null state, or one of lower priority than the running state allows, is refused.
        public bool SetInterruptState(EntityState newState, InterruptPriority priority)
        {
            if (newState == null || state?.GetMinimumInterruptPriority() > priority)
            {
                return false;
            }
            // The state is entered at once here, so callers can read it straight after; RoR2's
            // machine only queues it as the next state, entered on its following update.
            SetState(newState);
            return true;
        }

        public void SetNextStateToMain() => nextState = EntityStateCatalog.InstantiateState(mainStateType);

        public void FixedUpdate()
        {
            state?.FixedUpdate();
            EntityState next = nextState;
            nextState = null;
            if (next != null)
            {
                SetState(next);
            }
        }

        private void SetState(EntityState newState)
        {
            state?.OnExit();
            state = newState;
            newState.outer = this;
            newState.OnEnter();
        }
    }

    public class EntityState
    {
        public static readonly List<string> playedAnimations = new List<string>();

        public EntityStateMachine outer;
        public float fixedAge;

        public GameObject gameObject => outer.gameObject;
        public CharacterBody characterBody => gameObject.GetComponent<CharacterBody>();
        public bool isAuthority => characterBody.hasEffectiveAuthority;

        public virtual void OnEnter() { }

        public virtual void FixedUpdate() => fixedAge += Time.fixedDeltaTime;

        public virtual void OnExit() { }

        public virtual InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Any;

        protected void PlayAnimation(string layerName, string animationStateName) => playedAnimations.Add(layerName + ": " + animationStateName);
    }

    public class Idle : EntityState { }

    public class BaseSkillState : EntityState { }

    // Fires bullets, then goes back to main once the duration, scaled by attack speed, has passed.
    public class BaseState : EntityState
    {
        protected float duration;

        /// <summary>
        /// RoR2's BaseState has no FireBullet, duration or Scaled and never ends itself; here every
        /// state deriving from it gets them.
        /// </summary>
        protected void FireBullet(float damageCoefficient, float force) =>
            new BulletAttack { damage = damageCoefficient * characterBody.damage, force = force }.Fire();

        protected float Scaled(float time) => time / characterBody.attackSpeed;

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (fixedAge >= Scaled(duration) && isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Skill;
    }
}

namespace EntityStates.Commando.CommandoWeapon
{
    public class FireFMJ : BaseState
    {
        public float baseDuration, damageCoefficient, force, minSpread, maxSpread, recoilAmplitude, bloom;

        public override void OnEnter()
        {
            duration = baseDuration;
            FireBullet(damageCoefficient, force);
        }
    }

    public class FireShotgun : BaseState
    {
        public static float damageCoefficient, baseMaxDuration, baseMinDuration, force, recoilAmplitude, spreadBloomValue;
        public static int bulletCount;

        public override void OnEnter()
        {
            duration = baseMaxDuration;
            for (int i = 0; i < bulletCount; i++)
            {
                // Each pellet is its own BulletAttack here, where the game's FireShotgun fires one
                // BulletAttack carrying bulletCount.
                FireBullet(damageCoefficient, force);
            }
        }
    }

    public class FireBarrage : BaseState
    {
        public static float damageCoefficient, baseDurationBetweenShots, force, bulletRadius, minSpread, maxSpread, recoilAmplitude, spreadBloomValue;
        public static int baseBulletCount;
        private int shotsFired;

        public override void OnEnter()
        {
            duration = baseBulletCount * baseDurationBetweenShots;
            FireDue();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            FireDue();
        }

        // One shot every baseDurationBetweenShots, the first at once.
        private void FireDue()
        {
            for (; shotsFired < baseBulletCount && fixedAge >= Scaled(shotsFired * baseDurationBetweenShots); shotsFired++)
            {
                FireBullet(damageCoefficient, force);
            }
        }
    }
}
