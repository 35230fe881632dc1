/*
 * Runs a special skill with two outcomes, chosen by how long skill4 is held. OnEnter hides the
 * character, disables its hurtboxes, raises baseJumpPower to 26, spawns blink effects and looks up
 * the nearest ground node. If the button is up during the first 0.25 s, attacktype becomes 1: the
 * motor is frozen while five small blasts go off 0.2 s apart. Otherwise the held button keeps a
 * short BugWings buff refreshed until release or 2.5 s, when one large blast fires. OnExit
 * restores jump power 18 and re-enables the motor.
 */
namespace Imp
{
    using UnityEngine;
    using UnityEngine.Assertions;
    using UnityEngine.Networking;
    using RoR2.Projectile;
    using RoR2;
    using EntityStates;
    using EntityStates.ImpMonster;
    using RoR2.Navigation;
    using RoR2.CharacterAI;
    using UnityEngine.AI;

    public class BleedSpecial : BaseState
    {
        private Vector3 blinkDestination = Vector3.zero;
        private Vector3 blinkStart = Vector3.zero;
        Transform modelTransform;
        public static GameObject blinkPrefab;
        public static Material destealthMaterial;
        public static float duration = 1f;
        public static string beginSoundString;
        public static string endSoundString;

        Animator animator;
        CharacterModel characterModel;
        HurtBoxGroup hurtboxGroup;
        public BlastAttack blast;

        public float stopWatch;

        public float stopwatchBetweenShots;

        public float durationBetweenShots;

        public float blastCount;

        public float totalBlastsFired;

        public int attacktype;

        public override void OnEnter()
        {
            base.OnEnter();
            Util.PlaySound(EntityStates.ImpMonster.BlinkState.beginSoundString, base.gameObject);
            this.modelTransform = base.GetModelTransform();

            if (this.modelTransform)
            {
                this.animator = this.modelTransform.GetComponent<Animator>();
                this.characterModel = this.modelTransform.GetComponent<CharacterModel>();
                this.hurtboxGroup = this.modelTransform.GetComponent<HurtBoxGroup>();
            }

            if (this.characterModel)
            {
                // Invisibility and the hurtbox counter are lowered in OnExit, however the state
                // ends.
                this.characterModel.invisibilityCount++;
            }

            if (this.hurtboxGroup)
            {
                this.hurtboxGroup.hurtBoxesDeactivatorCounter++;
            }

            this.attacktype = 0;

            this.blastCount = 5;

            // 1 s over 5 blasts gives 0.2 s between them.
            this.durationBetweenShots = duration / blastCount;


            this.blinkDestination = base.transform.position;
            this.blinkStart = base.transform.position;
            // The node position is only used to orient the blink effect from the current position
            // toward it; the character is not moved there.
            NodeGraph groundNodes = SceneInfo.instance.groundNodes;
            NodeGraph.NodeIndex closestNode = groundNodes.FindClosestNode(base.transform.position, base.characterBody.hullClassification);
            groundNodes.GetNodePosition(closestNode, out blinkDestination);

            this.CreateBlinkEffect(Util.GetCorePosition(base.gameObject));
            EffectManager.SpawnEffect(Resources.Load<GameObject>("Prefabs/effects/ImpBossBlink"), new EffectData
            {
                origin = base.transform.position,
                scale = 2.5f
            }, true);

            // The raised jump power lasts for the whole state; OnExit sets it back to 18.
            base.characterBody.baseJumpPower = 26f;
        }

        private void CreateBlinkEffect(Vector3 origin)
        {
            EffectData effectData = new EffectData();
            effectData.rotation = Util.QuaternionSafeLookRotation(this.blinkDestination - this.blinkStart);
            effectData.origin = origin;
            EffectManager.SpawnEffect(EntityStates.ImpMonster.BlinkState.blinkPrefab, effectData, false);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            this.stopWatch += Time.fixedDeltaTime;
            this.stopwatchBetweenShots += Time.fixedDeltaTime;

            // Only an early release selects the blast-chain branch. While the button stays up
            // under 0.25 s, this runs every tick and spawns a blink effect each time. If skill4 is
            // already up on the first tick, the branch is chosen at once.
            if(base.isAuthority && !base.inputBank.skill4.down && this.stopWatch < 0.25f)
            {
                this.attacktype = 1;
                this.CreateBlinkEffect(Util.GetCorePosition(base.gameObject));
            }
            
            if(this.attacktype ==0 && base.isAuthority && this.stopWatch > 0.25 && base.inputBank.skill4.down)
            {
                // A 0.1 s BugWings buff is renewed every tick while the button is held, so it
                // lapses shortly after release.
                this.characterBody.AddTimedBuff(RoR2.BuffIndex.BugWings, 0.1f);
            }

            // The XOR fires when exactly one side holds: the button was released this tick, or 2.5
            // s have passed with no release on that tick. The big blast therefore goes off on
            // release, or automatically at 2.5 s.
            if ((base.inputBank.skill4.justReleased ^ this.stopWatch >= 2.5f) && base.isAuthority
                && this.attacktype == 0 && this.stopWatch >=0.26)
            {
                EffectManager.SpawnEffect(Resources.Load<GameObject>("Prefabs/effects/ImpBossGroundSlam"), new EffectData
                {
                    origin = base.transform.position,
                    scale = 7.5f
                }, true);
                // The blast is centred where the character stands on release.
                detonate();
                Util.PlaySound(EntityStates.ImpMonster.BlinkState.endSoundString, base.gameObject);
                this.CreateBlinkEffect(Util.GetCorePosition(base.gameObject));

                this.modelTransform = base.GetModelTransform();

                if (this.modelTransform && EntityStates.ImpMonster.BlinkState.destealthMaterial)
                {
                    // The destealth overlay goes on the animator's object and fades from full to
                    // zero over 1 s.
                    TemporaryOverlay temporaryOverlay = this.animator.gameObject.AddComponent<TemporaryOverlay>();
                    temporaryOverlay.duration = 1f;
                    temporaryOverlay.destroyComponentOnEnd = true;
                    temporaryOverlay.originalMaterial = EntityStates.ImpMonster.BlinkState.destealthMaterial;
                    temporaryOverlay.inspectorCharacterModel = this.animator.gameObject.GetComponent<CharacterModel>();
                    temporaryOverlay.alphaCurve = AnimationCurve.EaseInOut(0f, 1f, 1f, 0f);
                    temporaryOverlay.animateShaderAlpha = true;
                }
                Util.PlaySound(EntityStates.ImpBossMonster.GroundPound.initialAttackSoundString, base.gameObject);
                this.outer.SetNextStateToMain();
                return;
            }

            // Blasts need attacktype 1. stopwatchBetweenShots counts from entry, so the first
            // blast can fire on the same tick the early release is seen if 0.2 s have already
            // passed.
            if(this.stopwatchBetweenShots >= this.durationBetweenShots && this.totalBlastsFired < this.blastCount 
                && this.attacktype == 1)
            {
                Util.PlaySound(EntityStates.ImpBossMonster.GroundPound.initialAttackSoundString, base.gameObject);
                // The motor stays disabled across all five blasts and is enabled again in OnExit.
                base.characterMotor.enabled = false;

                // Subtracting the interval instead of zeroing keeps the leftover time, so blasts
                // stay 0.2 s apart on average.
                this.stopwatchBetweenShots -= this.durationBetweenShots;

                Transform modelTransform = base.GetModelTransform();

                if (modelTransform)
                {
                    // Each blast adds its own 5 s fire overlay, so several can be layered at once.
                    TemporaryOverlay temporaryOverlay = modelTransform.gameObject.AddComponent<TemporaryOverlay>();
                    temporaryOverlay.duration = 5f;
                    temporaryOverlay.animateShaderAlpha = true;
                    temporaryOverlay.alphaCurve = AnimationCurve.EaseInOut(0f, 1f, 1f, 0f);
                    temporaryOverlay.destroyComponentOnEnd = true;
                    temporaryOverlay.originalMaterial = Resources.Load<Material>("Materials/matOnFire");
                    temporaryOverlay.AddToCharacerModel(modelTransform.GetComponent<CharacterModel>());
                }


                detonate2();


                EffectManager.SpawnEffect(Resources.Load<GameObject>("Prefabs/effects/ImpBossGroundSlam"), new EffectData
                {
                    origin = base.transform.position,
                    scale = 7.5f
                }, true);
                // The gesture length matches the 0.2 s spacing.
                base.PlayAnimation("Gesture, Override", "DoubleSlash", "DoubleSlash.playbackRate", BleedSpecial.duration / this.blastCount);

                this.totalBlastsFired++;

                // After the fifth blast the state returns to the main state.
                if(this.totalBlastsFired == this.blastCount && base.isAuthority)
                {
                    this.outer.SetNextStateToMain();
                    return;
                }

            }




        }
        /// <summary>
        /// Single large blast: 7.5 × damageStat in a radius of 7.5, with no falloff, never hitting
        /// the user. At damageStat 12 that is 90.
        /// </summary>
        protected BlastAttack.Result detonate()
        {
            BlastAttack blastAttack = new BlastAttack();
            blastAttack.attacker = base.gameObject;
            blastAttack.inflictor = base.gameObject;
            blastAttack.teamIndex = TeamComponent.GetObjectTeam(blastAttack.attacker);
            blastAttack.baseDamage = damageStat * 7.5f;
            blastAttack.procCoefficient = 1.01f;
            blastAttack.damageType = DamageType.Generic;
            blastAttack.crit = Util.CheckRoll(base.characterBody.crit, base.characterBody.master);
            blastAttack.position = base.characterBody.transform.position;
            blastAttack.radius = 7.5f;
            blastAttack.falloffModel = BlastAttack.FalloffModel.None;
            blastAttack.attackerFiltering = AttackerFiltering.NeverHitSelf;
            return blastAttack.Fire();
        }

        /// <summary>
        /// Smaller blast for the chain: 2 × damageStat at the same radius. Five of them total 10 ×
        /// damageStat, against 7.5 × for the single blast.
        /// </summary>
        protected BlastAttack.Result detonate2()
        {
            BlastAttack blastAttack = new BlastAttack();
            blastAttack.attacker = base.gameObject;
            blastAttack.inflictor = base.gameObject;
            blastAttack.teamIndex = TeamComponent.GetObjectTeam(blastAttack.attacker);
            blastAttack.baseDamage = damageStat * 2f;
            blastAttack.procCoefficient = 1.01f;
            blastAttack.damageType = DamageType.Generic;
            blastAttack.crit = Util.CheckRoll(base.characterBody.crit, base.characterBody.master);
            blastAttack.position = base.characterBody.transform.position;
            blastAttack.radius = 7.5f;
            blastAttack.falloffModel = BlastAttack.FalloffModel.None;
            blastAttack.attackerFiltering = AttackerFiltering.NeverHitSelf;
            return blastAttack.Fire();
        }

        /// <summary>
        /// Each decrement is guarded like its increment in OnEnter, so a missing model component
        /// leaves the counts balanced.
        /// </summary>
        public override void OnExit()
        {
            base.characterBody.baseJumpPower = 18f;
            if (characterModel)
            {
                this.characterModel.invisibilityCount--;
            }
            if (this.hurtboxGroup)
            {
                this.hurtboxGroup.hurtBoxesDeactivatorCounter--;
            }
            base.characterMotor.enabled = true;

            base.PlayAnimation("Gesture, Additive", "BlinkEnd");
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Vehicle;
        }
    }
}
