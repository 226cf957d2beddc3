/*
 * Builds a playable survivor by cloning the Mercenary body and master prefabs, retuning the
 * clone's stats and texture, and giving each of its four skill slots a new single-variant family
 * whose skill def starts one of this mod's entity states. Awake keeps a fixed order: the clone
 * must exist before the body, master and survivor are registered, since RegisterContent reads
 * BodyPrefab. The skill defs sit in static fields because their icons are filled in later, once
 * game content has loaded, by copying the Mercenary's slot icons.
 */
using System;
using BepInEx;
using EntityStates;
using R2API;
using R2API.ContentManagement;
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace KratosMod
{
    /// <summary>
    /// BepInEx loads this plugin only after the four listed R2API modules, and skips it if any is
    /// absent, since each is a hard dependency.
    /// </summary>
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    [BepInDependency("com.bepis.r2api", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("com.bepis.r2api.content_management", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("com.bepis.r2api.prefab", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("com.bepis.r2api.language", BepInDependency.DependencyFlags.HardDependency)]
    public sealed class KratosPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// These identify the plugin to BepInEx; the name is also reused as the survivor's cached
        /// name and English display name.
        /// </summary>
        public const string PluginGUID = "com.evrerex.kratos";
        public const string PluginName = "Kratos";
        public const string PluginVersion = "1.1.1";

        /// <summary>
        /// Set by CreateBodyAndMaster and null before it runs or if the Mercenary prefabs fail to
        /// load.
        /// </summary>
        public static GameObject BodyPrefab { get; private set; }
        public static GameObject MasterPrefab { get; private set; }

        /// <summary>
        /// Stay null when CreateBodyAndMaster returns early, which is why AssignSkillIcons checks
        /// each one.
        /// </summary>
        private static SkillDef _axeThrow, _bladesOfChaos, _spartanRage, _bladeOfOlympus;

        public void Awake()
        {
            CreateBodyAndMaster();
            RegisterContent();
            RegisterStates();
            RegisterLanguage();
            // Subscribed rather than called so the icon copy waits until the body catalog can
            // resolve MercenaryBody by name.
            RoR2Application.onLoad += AssignSkillIcons;
            Log.Info($"{PluginName} v{PluginVersion} loaded.");
        }

        private static void CreateBodyAndMaster()
        {
            GameObject merc = Resources.Load<GameObject>("Prefabs/CharacterBodies/MercenaryBody");
            GameObject mercMaster = Resources.Load<GameObject>("Prefabs/CharacterMasters/MercenaryMaster");
            // Without either stock prefab nothing is cloned, so the body, master and skill fields
            // stay null.
            if (merc == null || mercMaster == null)
            {
                Log.Fatal("Could not load Mercenary prefabs from resources — aborting Kratos registration.");
                return;
            }

            // The clones get new names, and every edit below changes only the copies, leaving the
            // stock Mercenary as it was.
            BodyPrefab = PrefabAPI.InstantiateClone(merc, "KratosBody");
            MasterPrefab = PrefabAPI.InstantiateClone(mercMaster, "KratosMaster");

            CharacterBody body = BodyPrefab.GetComponent<CharacterBody>();
            body.baseNameToken = "KRATOS_NAME";
            body.subtitleNameToken = "KRATOS_SUBTITLE";
            // Base values apply at level 1 and each level field is the growth per level, so
            // health, regen, damage and attack speed scale while shield, move speed, armor and
            // crit stay flat.
            body.baseMaxHealth = 180f;
            body.levelMaxHealth = 33f;
            body.baseRegen = 2.5f;
            body.levelRegen = 0.5f;
            body.baseMaxShield = 0f;
            body.baseMoveSpeed = 8.2f;
            body.levelMoveSpeed = 0f;
            body.baseAcceleration = 110f;
            body.baseJumpPower = 21f;
            body.baseJumpCount = 1;
            body.baseDamage = 15f;
            body.levelDamage = 2.7f;
            body.baseAttackSpeed = 1.1f;
            body.levelAttackSpeed = 0.026f;
            body.baseArmor = 20f;
            body.levelArmor = 0f;
            body.baseCrit = 1f;
            body.levelCrit = 0f;
            body.baseVisionDistance = 100f;

            // Runs on the clone before its skills are set; it only swaps textures and leaves the
            // look unchanged if the embedded image can't be loaded.
            KratosVisuals.ApplyChris(BodyPrefab);

            // Replace the mercenary's combat kit with Kratos' arsenal.
            SkillLocator skills = BodyPrefab.GetComponent<SkillLocator>();
            // All four skills run on the Weapon state machine; the interrupt priority decides
            // which running states each can cut short, and the float is the cooldown in seconds.
            _axeThrow = MakeSkill("KratosAxeThrow", "KRATOS_AXE", new SerializableEntityStateType(typeof(AxeThrowState)), "Weapon", 1.0f, InterruptPriority.Any);
            _bladesOfChaos = MakeSkill("KratosBladesOfChaos", "KRATOS_BLADES", new SerializableEntityStateType(typeof(BladesOfChaosState)), "Weapon", 3.5f, InterruptPriority.Skill);
            _spartanRage = MakeSkill("KratosSpartanRage", "KRATOS_RAGE", new SerializableEntityStateType(typeof(SpartanRageState)), "Weapon", 14f, InterruptPriority.PrioritySkill);
            _bladeOfOlympus = MakeSkill("KratosBladeOfOlympus", "KRATOS_OLYMPUS", new SerializableEntityStateType(typeof(BladeOfOlympusState)), "Weapon", 10f, InterruptPriority.Skill);

            // Each slot gets a family of its own, so that slot offers only this variant while the
            // stock Mercenary, which shares the original families, keeps its own.
            ReplaceSlot(skills.primary, _axeThrow);
            ReplaceSlot(skills.secondary, _bladesOfChaos);
            ReplaceSlot(skills.utility, _spartanRage);
            ReplaceSlot(skills.special, _bladeOfOlympus);

            // Points the cloned master at the cloned body; as copied, it still referenced the
            // stock Mercenary body.
            MasterPrefab.GetComponent<CharacterMaster>().bodyPrefab = BodyPrefab;
        }

        private static void RegisterContent()
        {
            // Adds the clones to the game's content so the body and master catalogs include them.
            ContentAddition.AddBody(BodyPrefab);
            ContentAddition.AddMaster(MasterPrefab);

            SurvivorDef survivor = ScriptableObject.CreateInstance<SurvivorDef>();
            survivor.cachedName = PluginName;
            survivor.displayNameToken = "KRATOS_NAME";
            survivor.descriptionToken = "KRATOS_DESCRIPTION";
            survivor.bodyPrefab = BodyPrefab;
            survivor.displayPrefab = BodyPrefab;
            survivor.primaryColor = new Color32(200, 60, 60, 255);
            survivor.desiredSortPosition = 12.5f;
            ContentAddition.AddSurvivorDef(survivor);
        }

        private static void RegisterStates()
        {
            // Each state type is registered so the skill defs' SerializableEntityStateType
            // references resolve at run time; the out result is discarded.
            ContentAddition.AddEntityState<AxeThrowState>(out _);
            ContentAddition.AddEntityState<BladesOfChaosState>(out _);
            ContentAddition.AddEntityState<SpartanRageState>(out _);
            ContentAddition.AddEntityState<BladeOfOlympusState>(out _);
        }

        private static void RegisterLanguage()
        {
            // MakeSkill builds token names by appending _NAME and _DESC, so KRATOS_AXE becomes
            // KRATOS_AXE_NAME and KRATOS_AXE_DESC; the keys added here must match that pattern.
            LanguageAPI.Add("KRATOS_NAME", PluginName);
            LanguageAPI.Add("KRATOS_SUBTITLE", "The Chris Enjoyer");
            LanguageAPI.Add("KRATOS_DESCRIPTION", "<style=cIsHealth>180 HP</style> and <style=cIsHealing>+20 armor</style> from a life of pushing things around.\n" +
                "<style=cIsDamage>Leviathan Axe</style>: heavy thrown axe.\n" +
                "<style=cIsDamage>Blades of Chaos</style>: wide chain sweep.\n" +
                "<style=cIsUtility>OHH CHRISSS</style>: bellow for your beloved Chris — attack speed and speed.\n" +
                "<style=cIsDamage>Blade of Olympus</style>: divine barrage.");

            LanguageAPI.Add("KRATOS_AXE_NAME", "Leviathan Axe");
            LanguageAPI.Add("KRATOS_AXE_DESC", "<style=cIsDamage>620%</style> damage. Throws the Leviathan Axe in a heavy, unerring arc.");
            LanguageAPI.Add("KRATOS_BLADES_NAME", "Blades of Chaos");
            LanguageAPI.Add("KRATOS_BLADES_DESC", "Sweep the chained blades in a wide arc for <style=cIsDamage>8x140%</style> damage.");
            LanguageAPI.Add("KRATOS_RAGE_NAME", "OHH CHRISSS");
            LanguageAPI.Add("KRATOS_RAGE_DESC", "<style=cIsUtility>Bellow for your beloved Chris.</style> Gain <style=cIsDamage>+50% attack speed</style> and <style=cIsUtility>movement speed</style> for 8 seconds, and mend 10% of max health.");
            LanguageAPI.Add("KRATOS_OLYMPUS_NAME", "Blade of Olympus");
            LanguageAPI.Add("KRATOS_OLYMPUS_DESC", "Five thrusts of the god-killing blade for <style=cIsDamage>5x180%</style> damage.");
        }

        /// <summary>
        /// Every skill made here holds one charge, restocks one at a time, and starts its cooldown
        /// only when its state ends, so the 14 s utility timer begins after the 1.1 s rage state
        /// finishes, about 15.1 s after activation.
        /// </summary>
        private static SkillDef MakeSkill(string skillName, string token, SerializableEntityStateType state, string machine, float cooldown, InterruptPriority priority)
        {
            SkillDef skill = ScriptableObject.CreateInstance<SkillDef>();
            skill.skillName = skillName;
            skill.skillNameToken = token + "_NAME";
            skill.skillDescriptionToken = token + "_DESC";
            skill.keywordTokens = Array.Empty<string>();
            // Left empty here; AssignSkillIcons fills it after load.
            skill.icon = null;
            skill.activationState = state;
            skill.activationStateMachineName = machine;
            skill.interruptPriority = priority;
            skill.baseRechargeInterval = cooldown;
            skill.baseMaxStock = 1;
            skill.rechargeStock = 1;
            skill.requiredStock = 1;
            skill.stockToConsume = 1;
            skill.attackSpeedBuffsRestockSpeed = false;
            skill.resetCooldownTimerOnUse = true;
            skill.fullRestockOnAssign = true;
            skill.dontAllowPastMaxStocks = true;
            skill.beginSkillCooldownOnSkillEnd = true;
            skill.cancelSprintingOnActivation = true;
            skill.canceledFromSprinting = false;
            skill.forceSprintDuringState = false;
            skill.isCombatSkill = true;
            skill.mustKeyPress = false;
            // Registered with content so the game's skill catalog includes the def.
            ContentAddition.AddSkillDef(skill);
            return skill;
        }

        /// <summary>
        /// Gives the slot a new family holding only this def and sets the base skill so the body uses
        /// the new def right away.
        /// </summary>
        private static void ReplaceSlot(GenericSkill slot, SkillDef def)
        {
            SkillFamily family = ScriptableObject.CreateInstance<SkillFamily>();
            family.variants = new[] { new SkillFamily.Variant { skillDef = def, unlockableName = string.Empty } };
            family.defaultVariantIndex = 0;
            // The family is registered too, so the skill family catalog includes it.
            ContentAddition.AddSkillFamily(family);
            slot.skillFamily = family;
            slot.SetBaseSkill(def);
        }

        private static void AssignSkillIcons()
        {
            // If the stock body can't be found, the new skills keep the null icons set in
            // MakeSkill.
            GameObject mercPrefab = BodyCatalog.FindBodyPrefab("MercenaryBody");
            if (mercPrefab == null)
            {
                Log.Warn("MercenaryBody not found for icon assignment; skills will use blank icons.");
                return;
            }

            SkillLocator skills = mercPrefab.GetComponent<SkillLocator>();
            // Each skill takes the icon of the Mercenary skill in the matching slot, primary to
            // primary and so on.
            if (_axeThrow != null) { _axeThrow.icon = skills.primary.skillDef.icon; }
            if (_bladesOfChaos != null) { _bladesOfChaos.icon = skills.secondary.skillDef.icon; }
            if (_spartanRage != null) { _spartanRage.icon = skills.utility.skillDef.icon; }
            if (_bladeOfOlympus != null) { _bladeOfOlympus.icon = skills.special.skillDef.icon; }
        }
    }
}
