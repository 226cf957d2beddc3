// Stand-in for the game (RoR2, RoR2.Skills), with the stock Mercenary as the game ships it.
using System;
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using RoR2.Skills;
using UnityEngine;

namespace RoR2
{
    public static class RoR2Application
    {
        public static Action onLoad;

        // The game starting: every catalog and record is emptied and the stock content laid out.
        public static void Boot()
        {
            onLoad = null;
            Resources.assets.Clear();
            BodyCatalog.bodyPrefabs.Clear();
            MasterCatalog.masterPrefabs.Clear();
            SurvivorCatalog.survivorDefs.Clear();
            SkillCatalog.skillDefs.Clear();
            SkillCatalog.skillFamilies.Clear();
            EntityStateCatalog.stateTypes.Clear();
            Language.strings.Clear();
            Chat.log.Clear();
            Util.playedSounds.Clear();
            EntityState.playedAnimations.Clear();
            BulletAttack.fired.Clear();
            StockContent.Build();
        }

        public static void FinishLoad() => onLoad?.Invoke();
    }

    public static class BodyCatalog
    {
        public static readonly List<GameObject> bodyPrefabs = new List<GameObject>();

        public static GameObject FindBodyPrefab(string bodyName) => bodyPrefabs.FirstOrDefault(b => b.name == bodyName);
    }

    public static class MasterCatalog
    {
        public static readonly List<GameObject> masterPrefabs = new List<GameObject>();

        public static GameObject FindMasterPrefab(string masterName) => masterPrefabs.FirstOrDefault(m => m.name == masterName);
    }

    public static class SurvivorCatalog
    {
        public static readonly List<SurvivorDef> survivorDefs = new List<SurvivorDef>();
    }

    public static class Language
    {
        internal static readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        public static string GetString(string token) => strings.TryGetValue(token, out string text) ? text : token;
    }

    public class CharacterBody : MonoBehaviour
    {
        public string baseNameToken, subtitleNameToken;
        public float baseMaxHealth, levelMaxHealth, baseRegen, levelRegen, baseMaxShield, baseMoveSpeed, levelMoveSpeed;
        public float baseAcceleration, baseJumpPower, baseDamage, levelDamage, baseAttackSpeed, levelAttackSpeed;
        public float baseArmor, levelArmor, baseCrit, levelCrit, baseVisionDistance;
        public int baseJumpCount;
        public float level = 1f;
        public bool hasEffectiveAuthority = true;

        /// <summary>
        /// Read fresh from base and level stats alone; RoR2 sets these in RecalculateStats, which
        /// also counts items and buffs.
        /// </summary>
        public float maxHealth => baseMaxHealth + (level - 1f) * levelMaxHealth;
        public float damage => baseDamage + (level - 1f) * levelDamage;
        public float attackSpeed => baseAttackSpeed + (level - 1f) * levelAttackSpeed;

        public HealthComponent healthComponent => GetComponent<HealthComponent>();

        // Made on the first buff, so copies of a body share none.
        public Dictionary<BuffDef, float> timedBuffs { get; private set; }

        /// <summary>
        /// A second buff of the same kind overwrites the duration; RoR2 keeps a list of timed buffs
        /// and can stack them.
        /// </summary>
        public void AddTimedBuff(BuffDef buffDef, float duration) =>
            (timedBuffs ?? (timedBuffs = new Dictionary<BuffDef, float>()))[buffDef] = duration;
    }

    public class HealthComponent : MonoBehaviour
    {
        public float health;

        public float fullHealth => GetComponent<CharacterBody>().maxHealth;

        /// <summary>
        /// The mask is ignored and no item scales the amount, as the game's Heal would.
        /// </summary>
        public void HealFraction(float fraction, ProcChainMask procChainMask) => health = Math.Min(fullHealth, health + fraction * fullHealth);
    }

    public struct ProcChainMask { }

    public class BuffDef : ScriptableObject { }

    public static class RoR2Content
    {
        public static class Buffs
        {
            public static readonly BuffDef WarCryBuff = new BuffDef { name = "bdWarCry" };
        }
    }

    public class SkillLocator : MonoBehaviour
    {
        public GenericSkill primary, secondary, utility, special;
    }

    public class GenericSkill : MonoBehaviour
    {
        public SkillFamily skillFamily;

        public SkillDef skillDef { get; private set; }

        public void SetBaseSkill(SkillDef skillDef) => this.skillDef = skillDef;

        // No stock or cooldown is kept: ready means the machine takes the skill's state.
        public bool ExecuteIfReady() => EntityStateMachine.FindByCustomName(gameObject, skillDef.activationStateMachineName)
            .SetInterruptState(EntityStateCatalog.InstantiateState(skillDef.activationState), skillDef.interruptPriority);
    }

    public class SurvivorDef : ScriptableObject
    {
        public string cachedName, displayNameToken, descriptionToken;
        public GameObject bodyPrefab, displayPrefab;
        public Color32 primaryColor;
        public float desiredSortPosition;
    }

    public class CharacterMaster : MonoBehaviour
    {
        public GameObject bodyPrefab;

        // Spawns a copy of the body prefab at full health, each state machine in its main state.
        public CharacterBody SpawnBody()
        {
            // RoR2's SpawnBody takes a position and rotation and spawns over the network; this one
            // only copies the prefab.
            CharacterBody body = UnityEngine.Object.Instantiate(bodyPrefab).GetComponent<CharacterBody>();
            body.healthComponent.health = body.healthComponent.fullHealth;
            foreach (EntityStateMachine machine in body.gameObject.GetComponents<EntityStateMachine>())
            {
                machine.SetNextStateToMain();
                machine.FixedUpdate();
            }
            return body;
        }
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform;
    }

    public static class Chat
    {
        public static readonly List<string> log = new List<string>();

        public class SimpleChatMessage
        {
            public string baseToken;
        }

        /// <summary>
        /// Only records the resolved text; the game sends the message to every player over the
        /// network.
        /// </summary>
        public static void SendBroadcastChat(SimpleChatMessage message) => log.Add(Language.GetString(message.baseToken));
    }

    public static class Util
    {
        public static readonly List<string> playedSounds = new List<string>();

        /// <summary>
        /// Only records the sound name; the game posts the event to its sound engine.
        /// </summary>
        public static void PlaySound(string soundString, GameObject gameObject) => playedSounds.Add(soundString);
    }

    public class BulletAttack
    {
        public static readonly List<BulletAttack> fired = new List<BulletAttack>();

        public float damage, force;

        /// <summary>
        /// Records the attack without tracing any hit, where the game casts rays and deals damage.
        /// </summary>
        public void Fire() => fired.Add(this);
    }

    internal static class StockContent
    {
        public static void Build()
        {
            GameObject body = new GameObject("MercenaryBody");
            CharacterBody stats = body.AddComponent<CharacterBody>();
            stats.baseMaxHealth = 110f;
            body.AddComponent<HealthComponent>();

            GenericSkill[] skills = new[] { "Primary", "Secondary", "Utility", "Special" }.Select(slot =>
            {
                SkillDef def = ScriptableObject.CreateInstance<SkillDef>();
                def.icon = new Sprite { name = "texMerc" + slot + "Icon" };
                GenericSkill skill = body.AddComponent<GenericSkill>();
                skill.skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
                skill.skillFamily.variants = new[] { new SkillFamily.Variant { skillDef = def } };
                skill.SetBaseSkill(def);
                return skill;
            }).ToArray();
            SkillLocator locator = body.AddComponent<SkillLocator>();
            locator.primary = skills[0];
            locator.secondary = skills[1];
            locator.utility = skills[2];
            locator.special = skills[3];

            GameObject model = new GameObject("mdlMerc");
            model.transform.SetParent(body.transform);
            Material skin = new Material { name = "matMerc" }, sword = new Material { name = "matMercSword" };
            skin.SetTexture("_MainTex", new Texture { name = "texMercDiffuse" });
            sword.SetTexture("_MainTex", new Texture { name = "texMercSwordDiffuse" });
            model.AddComponent<Renderer>().sharedMaterials = new[] { skin, sword };
            body.AddComponent<ModelLocator>().modelTransform = model.transform;

            EntityStateMachine weapon = body.AddComponent<EntityStateMachine>();
            weapon.customName = "Weapon";
            weapon.mainStateType = new SerializableEntityStateType(typeof(Idle));

            GameObject master = new GameObject("MercenaryMaster");
            master.AddComponent<CharacterMaster>().bodyPrefab = body;

            Resources.assets["Prefabs/CharacterBodies/MercenaryBody"] = body;
            Resources.assets["Prefabs/CharacterMasters/MercenaryMaster"] = master;
            BodyCatalog.bodyPrefabs.Add(body);
            MasterCatalog.masterPrefabs.Add(master);
            EntityStateCatalog.stateTypes.Add(typeof(Idle));
        }
    }
}

namespace RoR2.Skills
{
    public static class SkillCatalog
    {
        public static readonly HashSet<SkillDef> skillDefs = new HashSet<SkillDef>();
        public static readonly HashSet<SkillFamily> skillFamilies = new HashSet<SkillFamily>();
    }

    public class SkillDef : ScriptableObject
    {
        public string skillName, skillNameToken, skillDescriptionToken, activationStateMachineName;
        public string[] keywordTokens;
        public Sprite icon;
        public SerializableEntityStateType activationState;
        public InterruptPriority interruptPriority;
        public float baseRechargeInterval;
        public int baseMaxStock, rechargeStock, requiredStock, stockToConsume;
        public bool attackSpeedBuffsRestockSpeed, resetCooldownTimerOnUse, fullRestockOnAssign, dontAllowPastMaxStocks;
        public bool beginSkillCooldownOnSkillEnd, cancelSprintingOnActivation, canceledFromSprinting, forceSprintDuringState;
        public bool isCombatSkill, mustKeyPress;
    }

    public class SkillFamily : ScriptableObject
    {
        public Variant[] variants;
        public uint defaultVariantIndex;

        public struct Variant
        {
            public SkillDef skillDef;
            public string unlockableName;
        }
    }
}
