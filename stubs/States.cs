// Stand-in for the game's entity states (namespace EntityStates): the state machines that run a
// body's states each tick, the base states that the plug-in's skills derive from, and the game's
// own states whose static fields (sounds, effects, materials) the skills read; those hold blanks.
using System;
using System.Linq;
using RoR2;
using UnityEngine;

namespace EntityStates
{
    public enum InterruptPriority { Any, PrioritySkill, Stun, Frozen, Vehicle }

    public struct SerializableEntityStateType
    {
        public Type stateType;

        public SerializableEntityStateType(Type stateType) { this.stateType = stateType; }
    }

    public class EntityStateMachine : MonoBehaviour
    {
        public string customName;
        public SerializableEntityStateType mainStateType = new SerializableEntityStateType(typeof(Idle));
        public bool destroying;

        public EntityState state { get; private set; }
        private EntityState nextState;

        public static EntityStateMachine FindByCustomName(GameObject gameObject, string customName)
        {
            return gameObject.GetComponents<EntityStateMachine>().FirstOrDefault(machine => machine.customName == customName);
        }

        public void SetState(EntityState newState)
        {
            nextState = null;
            newState.outer = this;
            state?.OnExit();
            state = newState;
            state.OnEnter();
        }

        public void SetNextState(EntityState newNextState) { nextState = newNextState; }

        public void SetNextStateToMain() { SetNextState(EntityStateCatalog.InstantiateState(mainStateType)); }

        // The new state is taken only where the current one allows that priority.
        public bool SetInterruptState(EntityState newNextState, InterruptPriority interruptPriority)
        {
            if ((nextState ?? state).GetMinimumInterruptPriority() > interruptPriority) return false;
            SetNextState(newNextState);
            return true;
        }

        internal void FixedUpdate()
        {
            if (nextState != null) SetState(nextState);
            state.FixedUpdate();
        }
    }

    public class EntityState
    {
        public EntityStateMachine outer;
        public float fixedAge;

        protected GameObject gameObject { get { return outer.gameObject; } }
        protected Transform transform { get { return outer.transform; } }
        protected CharacterBody characterBody { get { return outer.GetComponent<CharacterBody>(); } }
        protected CharacterMotor characterMotor { get { return outer.GetComponent<CharacterMotor>(); } }
        protected CharacterDirection characterDirection { get { return outer.GetComponent<CharacterDirection>(); } }
        protected InputBankTest inputBank { get { return outer.GetComponent<InputBankTest>(); } }
        protected HealthComponent healthComponent { get { return outer.GetComponent<HealthComponent>(); } }

        // One local player: every body is run by this machine's authority.
        protected bool isAuthority { get { return true; } }

        public virtual void OnEnter() { }

        public virtual void OnExit() { }

        public virtual void FixedUpdate() { fixedAge += Time.fixedDeltaTime; }

        public virtual InterruptPriority GetMinimumInterruptPriority() { return InterruptPriority.Any; }

        protected static void Destroy(UnityEngine.Object obj) { UnityEngine.Object.Destroy(obj); }

        protected Transform GetModelTransform()
        {
            ModelLocator modelLocator = outer.GetComponent<ModelLocator>();
            return modelLocator ? modelLocator.modelTransform : null;
        }

        protected Animator GetModelAnimator()
        {
            Transform modelTransform = GetModelTransform();
            return modelTransform ? modelTransform.GetComponent<Animator>() : null;
        }

        protected void PlayAnimation(string layerName, string animationStateName)
        {
            PlayAnimation(layerName, animationStateName, "", 1f);
        }

        protected void PlayAnimation(string layerName, string animationStateName, string playbackRateParam, float duration)
        {
            Animator animator = GetModelAnimator();
            if (animator) animator.Play(animationStateName, duration);
        }

        protected Ray GetAimRay()
        {
            return new Ray(characterBody.aimOriginTransform.position, inputBank.aimDirection);
        }
    }

    // Copies the body's stats when it starts.
    public class BaseState : EntityState
    {
        protected float damageStat;
        protected float attackSpeedStat;
        protected float critStat;
        protected float moveSpeedStat;

        public override void OnEnter()
        {
            base.OnEnter();
            damageStat = characterBody.damage;
            attackSpeedStat = characterBody.attackSpeed;
            critStat = characterBody.crit;
            moveSpeedStat = characterBody.moveSpeed;
        }
    }

    // The main state of every machine here: it does nothing and any skill may interrupt it.
    public class Idle : EntityState { }
}

namespace EntityStates.ImpMonster
{
    public class DoubleSlash : BaseState
    {
        public static GameObject hitEffectPrefab = new GameObject("ImpSwipeHit");
        public static GameObject swipeEffectPrefab = new GameObject("ImpSwipe");
        public static string enterSoundString = "";
        public static string slashSoundString = "";
        public static float forceMagnitude = 16f;
    }

    public class BlinkState : BaseState
    {
        public static GameObject blinkPrefab = new GameObject("ImpBlinkEffect");
        public static Material destealthMaterial = new Material();
        public static string beginSoundString = "";
        public static string endSoundString = "";
    }
}

namespace EntityStates.ImpBossMonster
{
    public class FireVoidspikes : BaseState
    {
        public static GameObject swipeEffectPrefab = new GameObject("ImpBossSwipe");
        public static string enterSoundString = "";
        public static string attackSoundString = "";
    }

    public class GroundPound : BaseState
    {
        public static string initialAttackSoundString = "";
    }
}

namespace EntityStates.GolemMonster
{
    public class FireLaser : BaseState
    {
        public static GameObject hitEffectPrefab = new GameObject("GolemLaserHit");
        public static string attackSoundString = "";
    }
}

namespace EntityStates.LemurianBruiserMonster
{
    public class ChargeMegaFireball : BaseState
    {
        public static GameObject chargeEffectPrefab = new GameObject("ChargeMegaFireball");
    }
}

namespace EntityStates.Commando
{
    public class DodgeState : BaseState
    {
        public static string dodgeSoundString = "";
    }
}
