// Stand-in for the game's entity states and skills (EntityStates, RoR2.Skills, RoR2's
// EntityStateMachine and GenericSkill): state machines stepped by the simulation, skills with
// stock, recharge and overrides that start their state on the machine they name.
using System;
using System.Collections.Generic;
using System.Linq;
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace EntityStates
{
    public enum InterruptPriority { Any, Skill, PrioritySkill, Pain, Stun, Frozen, Vehicle, Death }

    public struct SerializableEntityStateType
    {
        public Type stateType;
        public SerializableEntityStateType(Type stateType) { this.stateType = stateType; }
    }

    public class EntityState
    {
        public EntityStateMachine outer;
        public float fixedAge, age;
        public GameObject gameObject => outer.gameObject;
        public Transform transform => outer.transform;
        public bool isAuthority => Util.HasEffectiveAuthority(gameObject);
        public CharacterBody characterBody => gameObject.GetComponent<CharacterBody>();
        public CharacterMotor characterMotor => gameObject.GetComponent<CharacterMotor>();
        public CharacterDirection characterDirection => gameObject.GetComponent<CharacterDirection>();
        public InputBankTest inputBank => gameObject.GetComponent<InputBankTest>();
        public SkillLocator skillLocator => gameObject.GetComponent<SkillLocator>();
        public HealthComponent healthComponent => gameObject.GetComponent<HealthComponent>();
        public ModelLocator modelLocator => gameObject.GetComponent<ModelLocator>();
        public virtual void OnEnter() { }
        public virtual void OnExit() { }
        public virtual void FixedUpdate() => fixedAge += Time.fixedDeltaTime;
        public virtual void Update() => age += Time.deltaTime;
        public virtual InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Skill;
        protected Transform GetModelTransform() => modelLocator ? modelLocator.modelTransform : null;
        protected Animator GetModelAnimator() => GetModelTransform()?.GetComponent<Animator>();

        /// <summary>
        /// Only sets the playback-rate parameter and starts no animation, unlike the game, which
        /// plays the named state on the named layer.
        /// </summary>
        protected void PlayAnimation(string layerName, string animationStateName, string playbackRateParam, float duration)
        {
            GetModelAnimator()?.SetFloat(playbackRateParam, duration);
        }
    }

    public class BaseState : EntityState
    {
        protected float damageStat, attackSpeedStat, moveSpeedStat, critStat;

        public override void OnEnter()
        {
            if (characterBody)
            {
                damageStat = characterBody.damage;
                attackSpeedStat = characterBody.attackSpeed;
                moveSpeedStat = characterBody.moveSpeed;
                critStat = characterBody.crit;
            }
        }

        protected Ray GetAimRay() => inputBank ? inputBank.GetAimRay() : new Ray(transform.position, transform.forward);
        protected void StartAimMode(Ray aimRay, float duration = 2f, bool snap = false) => characterBody?.SetAimTimer(duration);
        protected void StartAimMode(float duration = 2f, bool snap = false) => StartAimMode(GetAimRay(), duration, snap);

        /// <summary>
        /// Adds the midpoints of the two ranges, where the game's camera adds a random recoil
        /// picked within them.
        /// </summary>
        protected void AddRecoil(float verticalMin, float verticalMax, float horizontalMin, float horizontalMax)
        {
            var camera = gameObject.GetComponent<CameraTargetParams>();
            if (camera) camera.recoil += new Vector2((horizontalMin + horizontalMax) / 2, (verticalMin + verticalMax) / 2);
        }

        /// <summary>A critical hit with the body's crit chance, in percent.</summary>
        protected bool RollCrit() => characterBody && new System.Random().NextDouble() * 100 < characterBody.crit;
    }

    public class BaseSkillState : BaseState
    {
        public GenericSkill activatorSkillSlot;

        protected bool IsKeyDownAuthority()
        {
            var locator = skillLocator;
            var bank = inputBank;
            if (!locator || !bank || !activatorSkillSlot) return false;
            if (activatorSkillSlot == locator.primary) return bank.skill1.down;
            if (activatorSkillSlot == locator.secondary) return bank.skill2.down;
            if (activatorSkillSlot == locator.utility) return bank.skill3.down;
            return activatorSkillSlot == locator.special && bank.skill4.down;
        }
    }

    public class Idle : EntityState
    {
        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Any;
    }

    /// <summary>Walks along the input and executes the skills whose buttons are down.</summary>
    public class GenericCharacterMain : BaseState
    {
        /// <summary>
        /// This main state only walks and triggers skills; the game's GenericCharacterMain also
        /// handles jumping and sprinting, which never happen here.
        /// </summary>
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (characterMotor && inputBank) characterMotor.moveDirection = inputBank.moveVector;
            if (characterDirection && inputBank) characterDirection.moveVector = inputBank.moveVector;
        }

        public override void Update()
        {
            base.Update();
            if (!isAuthority || !inputBank || !skillLocator) return;
            Handle(skillLocator.primary, inputBank.skill1);
            Handle(skillLocator.secondary, inputBank.skill2);
            Handle(skillLocator.utility, inputBank.skill3);
            Handle(skillLocator.special, inputBank.skill4);
        }

        static void Handle(GenericSkill slot, InputBankTest.ButtonState button)
        {
            if (slot && slot.skillDef && button.down && (!slot.skillDef.mustKeyPress || button.justPressed)) slot.ExecuteIfReady();
        }

        public override void OnExit()
        {
            if (characterMotor) characterMotor.moveDirection = Vector3.zero;
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Any;
    }

    public class GenericCharacterDeath : BaseState
    {
        /// <summary>
        /// Has nothing but its priority; the game's death state plays the death and deals with the
        /// body, none of which happens in this stub.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
    }
}

namespace EntityStates.Commando.CommandoWeapon
{
    public class FirePistol2 : BaseState { public static float recoilAmplitude = 1.5f; }
}

namespace EntityStates.Huntress.HuntressWeapon
{
    public class FireArrow : BaseState { public static GameObject effectPrefab; }
}

namespace EntityStates.Loader
{
    public class BaseChargeFist : BaseSkillState
    {
        public static string enterSFXString = "Play_loader_shift_activate";
        public static string startChargeLoopSFXString = "Play_loader_shift_charge_loop";
        public static string endChargeLoopSFXString = "Stop_loader_shift_charge_loop";
    }
}

namespace EntityStates.FireBarrel
{
    /// <summary>Only here so that the namespace that PartingGift names exists.</summary>
    internal class Placeholder { }
}

namespace EntityStates.Engi.Mine
{
    /// <summary>Only here so that the namespace that Prefabs names exists.</summary>
    internal class Placeholder { }
}

namespace RoR2
{
    public class EntityStateMachine : MonoBehaviour
    {
        public string customName;
        public EntityStates.SerializableEntityStateType initialStateType, mainStateType;
        public EntityStates.EntityState state { get; private set; }
        EntityStates.EntityState nextState;

        static EntityStates.EntityState Make(EntityStates.SerializableEntityStateType type) => (EntityStates.EntityState)Activator.CreateInstance(type.stateType ?? typeof(EntityStates.Idle));

        void Start()
        {
            if (state == null) SetState(Make(initialStateType.stateType != null ? initialStateType : mainStateType));
        }

        public void SetNextState(EntityStates.EntityState newState) => nextState = newState;
        public void SetNextStateToMain() => SetNextState(Make(mainStateType));

        public bool CanInterruptState(EntityStates.InterruptPriority priority) => (nextState ?? state) == null || (nextState ?? state).GetMinimumInterruptPriority() <= priority;

        public void SetState(EntityStates.EntityState newState)
        {
            nextState = null;
            newState.outer = this;
            state?.OnExit();
            state = newState;
            state.OnEnter();
        }

        void FixedUpdate()
        {
            if (nextState != null) SetState(nextState);
            state?.FixedUpdate();
        }

        void Update()
        {
            if (nextState != null) SetState(nextState);
            state?.Update();
        }

        void OnDisable() => state?.OnExit();
    }

    public class GenericSkill : MonoBehaviour
    {
        public enum SkillOverridePriority { Default, Loadout, Upgrade, Contextual, Replacement, Network }

        [SerializeField] SkillFamily _skillFamily;
        SkillDef baseSkill;
        List<(object source, SkillDef skillDef, SkillOverridePriority priority)> overrides = new List<(object, SkillDef, SkillOverridePriority)>();
        public int stock;
        public float rechargeStopwatch;

        public SkillFamily skillFamily => _skillFamily;
        public SkillDef skillDef => overrides.OrderByDescending(o => o.priority).Select(o => o.skillDef).FirstOrDefault() ?? baseSkill ?? _skillFamily?.variants.FirstOrDefault().skillDef;
        /// <summary>
        /// Only the skill's baseMaxStock counts here, unlike the game, where stock bonuses from the
        /// body, such as Backup Magazine's extra secondary charges, are added.
        /// </summary>
        public int maxStock => skillDef ? skillDef.baseMaxStock : 0;
        public EntityStateMachine stateMachine => GetComponents<EntityStateMachine>().FirstOrDefault(m => m.customName == skillDef?.activationStateMachineName);

        void Start() => stock = maxStock;

        /// <summary>The loadout's choice of variant.</summary>
        public void SetBaseSkill(SkillDef newSkill) => Change(() => baseSkill = newSkill);

        public void SetSkillOverride(object source, SkillDef newSkill, SkillOverridePriority priority)
        {
            if (!overrides.Contains((source, newSkill, priority))) Change(() => overrides.Add((source, newSkill, priority)));
        }

        public void UnsetSkillOverride(object source, SkillDef newSkill, SkillOverridePriority priority)
        {
            if (overrides.Contains((source, newSkill, priority))) Change(() => overrides.Remove((source, newSkill, priority)));
        }

        void Change(Action change)
        {
            var before = skillDef;
            change();
            if (skillDef == before || !skillDef) return;
            stock = skillDef.fullRestockOnAssign ? maxStock : Math.Min(stock, maxStock);
        }

        public bool ExecuteIfReady()
        {
            var def = skillDef;
            var machine = stateMachine;
            if (!def || !machine || stock < def.requiredStock || !machine.CanInterruptState(def.interruptPriority)) return false;
            var state = (EntityStates.EntityState)Activator.CreateInstance(def.activationState.stateType);
            if (state is EntityStates.BaseSkillState skillState) skillState.activatorSkillSlot = this;
            machine.SetNextState(state);
            stock -= def.stockToConsume;
            return true;
        }

        /// <summary>Recharges rechargeStock every interval; with beginSkillCooldownOnSkillEnd, not while its state runs.</summary>
        void FixedUpdate()
        {
            // The interval is used as it is; the game scales it by the skill's cooldownScale and
            // flatCooldownReduction, so items that shorten cooldowns change nothing here.
            var def = skillDef;
            if (!def || stock >= maxStock) return;
            var machine = stateMachine;
            if (def.beginSkillCooldownOnSkillEnd && machine && machine.state?.GetType() == def.activationState.stateType)
            {
                rechargeStopwatch = 0;
                return;
            }
            rechargeStopwatch += Time.fixedDeltaTime;
            if (rechargeStopwatch >= def.baseRechargeInterval && def.rechargeStock > 0)
            {
                rechargeStopwatch -= def.baseRechargeInterval;
                stock = Math.Min(maxStock, stock + def.rechargeStock);
            }
        }
    }
}

namespace RoR2.Skills
{
    public class SkillDef : ScriptableObject
    {
        public EntityStates.SerializableEntityStateType activationState;
        public string activationStateMachineName, skillName, skillNameToken, skillDescriptionToken;
        public int baseMaxStock = 1, rechargeStock = 1, requiredStock = 1, stockToConsume = 1;
        public float baseRechargeInterval;
        public bool beginSkillCooldownOnSkillEnd, canceledFromSprinting, fullRestockOnAssign, isCombatSkill, mustKeyPress, cancelSprintingOnActivation, dontAllowPastMaxStocks;
        public EntityStates.InterruptPriority interruptPriority;
        public Sprite icon;
    }

    public class SkillFamily : ScriptableObject
    {
        public struct Variant
        {
            public SkillDef skillDef;
            public ViewablesCatalog.Node viewableNode;
        }

        public Variant[] variants = new Variant[0];
    }

    /// <summary>
    /// Empty here; the game's SkillCatalog indexes every SkillDef and SkillFamily.
    /// </summary>
    public static class SkillCatalog { }
}
