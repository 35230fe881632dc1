/*
 * Performs a short dash as the utility skill. OnEnter hides the model, disables hurtboxes and
 * fixes the dash direction from the aim. On the authority it also drops a VoidSpike straight down
 * from the feet. FixedUpdate moves the body through root motion for 0.2 s, then the authority
 * returns to main and fires a stunning blast where the dash ended. OnExit shows the blink end and
 * undoes the counters. It grants SlashBuff and BugWings on the server and sprinting on the
 * authority.
 */
namespace Imp
{
    using UnityEngine;
    using UnityEngine.Assertions;
    using UnityEngine.Networking;
    using RoR2.Projectile;
    using RoR2;
    using EntityStates;

    public class BleedUtil : BaseState
    {
        private Vector3 blinkVector = Vector3.zero;

        Transform modelTransform;

        public static GameObject blinkPrefab;

        [SerializeField]
        public float duration = 0.2f;

        float stopwatch;

        [SerializeField]
        public string beginSoundString;
        [SerializeField]
        public string endSoundString;
        [SerializeField]
        public float speedCoefficient = 11f;

        CharacterModel characterModel;
        HurtBoxGroup hurtboxGroup;

        public override void OnEnter()
        {
            base.OnEnter();
            Util.PlaySound(EntityStates.ImpMonster.BlinkState.beginSoundString, base.gameObject);
            this.modelTransform = base.GetModelTransform();

            if (this.modelTransform)
            {
                this.characterModel = this.modelTransform.GetComponent<CharacterModel>();
                this.hurtboxGroup = this.modelTransform.GetComponent<HurtBoxGroup>();
            }

            if (this.characterModel)
            {
                this.characterModel.invisibilityCount++;
            }

            if (this.hurtboxGroup)
            {
                this.hurtboxGroup.hurtBoxesDeactivatorCounter++;
            }
            // The direction is read once here, so turning during the dash does not steer it.
            this.blinkVector = this.GetBlinkVector();
            this.CreateBlinkEffect(Util.GetCorePosition(base.gameObject));

            if (base.isAuthority)
            {
                // The spike reuses BleedSec's coefficient, 0.7 × damageStat.
                ProjectileManager.instance.FireProjectile(Imp.VoidSpike, base.characterBody.footPosition, Util.QuaternionSafeLookRotation(Vector3.down), base.gameObject, this.damageStat * BleedSec.damageCoefficient, 0f, Util.CheckRoll(this.critStat, base.characterBody.master), DamageColorIndex.Default, null, -1f);

            }
        }

        /// <summary>
        /// Virtual so a subclass can supply another dash direction; here it is the current aim
        /// direction.
        /// </summary>
        protected virtual Vector3 GetBlinkVector()
        {
            return base.inputBank.aimDirection;
        }

        private void CreateBlinkEffect(Vector3 origin)
        {
            EffectData effectData = new EffectData();
            effectData.rotation = Util.QuaternionSafeLookRotation(this.blinkVector);
            effectData.origin = origin;
            EffectManager.SpawnEffect(EntityStates.ImpMonster.BlinkState.blinkPrefab, effectData, false);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            this.stopwatch += Time.fixedDeltaTime;

            // Without a motor or direction component the body stays put, but the state still ends
            // after 0.2 s.
            if (base.characterMotor && base.characterDirection)
            {
                base.characterMotor.velocity = Vector3.zero;
                // Velocity is zeroed every tick, so only the root-motion step moves the body. With
                // moveSpeed 7 and coefficient 11 that is 77 units per second, about 15.4 units
                // over 0.2 s for a unit-length direction.
                base.characterMotor.rootMotion += this.blinkVector * (this.moveSpeedStat * this.speedCoefficient * Time.fixedDeltaTime);
            }

            if (this.stopwatch >= this.duration && base.isAuthority)
            {
                this.outer.SetNextStateToMain();
                this.detonate();
            }
        }

        public override void OnExit()
        {
            // When the state machine is being destroyed, the sound, effect and overlay are
            // skipped, but the counters below are still restored.
            if (!this.outer.destroying)
            {
                Util.PlaySound(EntityStates.ImpMonster.BlinkState.endSoundString, base.gameObject);
                this.CreateBlinkEffect(Util.GetCorePosition(base.gameObject));

                this.modelTransform = base.GetModelTransform();

                if (this.modelTransform)
                {
                    TemporaryOverlay temporaryOverlay = this.modelTransform.gameObject.AddComponent<TemporaryOverlay>();
                    // A 0.6 s destealth fade from full to zero alpha.
                    temporaryOverlay.duration = 0.6f;
                    temporaryOverlay.animateShaderAlpha = true;
                    temporaryOverlay.alphaCurve = AnimationCurve.EaseInOut(0f, 1f, 1f, 0f);
                    temporaryOverlay.destroyComponentOnEnd = true;
                    temporaryOverlay.originalMaterial = EntityStates.ImpMonster.BlinkState.destealthMaterial;
                    temporaryOverlay.AddToCharacerModel(this.modelTransform.GetComponent<CharacterModel>());
                }
            }
            if (this.characterModel)
            {
                this.characterModel.invisibilityCount--;
            }
            if (this.hurtboxGroup)
            {
                this.hurtboxGroup.hurtBoxesDeactivatorCounter--;
            }


            if (NetworkServer.active)
            {
                // SlashBuff lasts 5 s and makes BleedPrim's next swing deal 1.25x damage. Only the
                // server grants these buffs; the authority sets sprinting.
                base.characterBody.AddTimedBuff(Imp.SlashBuff, 5f);
                // BugWings lasts 1 s after the dash.
                base.characterBody.AddTimedBuff(RoR2.BuffIndex.BugWings, 1f);
            }
            if (isAuthority)
            {
                // Sprinting starts as soon as the dash ends.
                base.characterBody.isSprinting = true;
                
            }

            base.OnExit();
        }

        /// <summary>
        /// 1 × damageStat in a radius of 5, with no falloff, a 1 s stun and proc coefficient 1,
        /// never hitting the user. At damageStat 12 that is 12 damage.
        /// </summary>
        protected BlastAttack.Result detonate()
        {
            BlastAttack blastAttack = new BlastAttack();
            blastAttack.attacker = base.gameObject;
            blastAttack.inflictor = base.gameObject;
            blastAttack.teamIndex = TeamComponent.GetObjectTeam(blastAttack.attacker);
            blastAttack.baseDamage = damageStat;
            blastAttack.procCoefficient = 1f;
            blastAttack.damageType = DamageType.Stun1s;
            blastAttack.crit = Util.CheckRoll(base.characterBody.crit, base.characterBody.master);
            blastAttack.position = base.characterBody.transform.position;
            blastAttack.radius = 5f;
            blastAttack.falloffModel = BlastAttack.FalloffModel.None;
            blastAttack.attackerFiltering = AttackerFiltering.NeverHitSelf;
            return blastAttack.Fire();
        }


        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Stun;
        }
    }
}
