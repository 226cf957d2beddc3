/*
 * xUnit tests that load the plugin into a freshly booted game and check what it registers and how
 * its skills behave, read back from the catalogs and the static records of shots, buffs, sounds,
 * animations and chat. xUnit builds a new class instance per test, so the constructor resets the
 * game, the log and the plugin's non-public statics before each one. Load keeps the loader's order
 * of Awake, FinishLoad, then a spawn, and Use runs one skill to its end on the Weapon machine.
 */
using System.Linq;
using System.Reflection;
using BepInEx;
using EntityStates;
using EntityStates.Commando.CommandoWeapon;
using RoR2;
using RoR2.Skills;
using UnityEngine;
using Xunit;
using Logger = BepInEx.Logging.Logger;

namespace KratosMod.Tests
{
    public class KratosTests
    {
        // Each test starts on a new game, an empty log and the plugin's statics cleared.
        public KratosTests()
        {
            RoR2Application.Boot();
            Logger.Messages.Clear();
            // Reference fields become null, so a prefab cached during one test is not reused by
            // the next.
            foreach (FieldInfo field in typeof(KratosPlugin).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
            {
                field.SetValue(null, null);
            }
        }

        private static CharacterBody Load()
        {
            new KratosPlugin().Awake();
            RoR2Application.FinishLoad();
            // The null-conditional gives null when Awake added no KratosMaster, which the
            // fatal-load test relies on.
            return MasterCatalog.FindMasterPrefab("KratosMaster")?.GetComponent<CharacterMaster>().SpawnBody();
        }

        private static GenericSkill[] Skills(GameObject body)
        {
            SkillLocator skills = body.GetComponent<SkillLocator>();
            return new[] { skills.primary, skills.secondary, skills.utility, skills.special };
        }

        private static Material[] Materials(string body) =>
            BodyCatalog.FindBodyPrefab(body).GetComponent<ModelLocator>().modelTransform.GetComponentsInChildren<Renderer>()[0].sharedMaterials;

        // Gives the state the skill entered, ticked while it runs.
        private static EntityState Use(CharacterBody body, int slot)
        {
            Assert.True(Skills(body.gameObject)[slot].ExecuteIfReady());
            EntityState state = EntityStateMachine.FindByCustomName(body.gameObject, "Weapon").state;
            // The cap of 1000 ticks, 20 s at the 0.02 s step, hands back a state that never ends
            // itself instead of looping forever; the no-authority test depends on it.
            for (int tick = 0; tick < 1000 && state.outer.state == state; tick++)
            {
                state.outer.FixedUpdate();
            }
            return state;
        }

        [Fact]
        public void Load_NamesThePlugin_AndAwakeLogsLoaded()
        {
            BepInPlugin info = typeof(KratosPlugin).GetCustomAttribute<BepInPlugin>();
            Assert.Equal(("com.evrerex.kratos", "Kratos", "1.1.1"), (info.GUID, info.Name, info.Version.ToString()));

            Load();

            Assert.Equal("[Info:KratosMod] Kratos v1.1.1 loaded.", Logger.Messages.Last());
        }

        [Fact]
        public void Survivor_IsAClonedMercenaryWithItsOwnStats()
        {
            CharacterBody kratos = Load();

            SurvivorDef survivor = Assert.Single(SurvivorCatalog.survivorDefs);
            Assert.Equal((12.5f, 200), (survivor.desiredSortPosition, (int)survivor.primaryColor.r));
            Assert.Same(BodyCatalog.FindBodyPrefab("KratosBody"), survivor.bodyPrefab);
            Assert.Equal(("KratosBody", 180f, 15f), (kratos.gameObject.name, kratos.healthComponent.health, kratos.damage));
            kratos.level = 3f;
            // maxHealth is baseMaxHealth plus (level − 1) × levelMaxHealth, so 246 at level 3 is
            // 180 + 2 × 33; the third argument compares to three decimals to absorb float error.
            Assert.Equal(246f, kratos.maxHealth, 3);
            kratos.level = 11f;
            Assert.Equal(1.36f, kratos.attackSpeed, 3);
            GameObject merc = BodyCatalog.FindBodyPrefab("MercenaryBody");
            // The Mercenary prefab keeps its own health and icons, so cloning changed only the
            // copy.
            Assert.Equal(110f, merc.GetComponent<CharacterBody>().baseMaxHealth);
            Assert.All(Skills(merc), s => Assert.StartsWith("texMerc", Assert.Single(s.skillFamily.variants).skillDef.icon.name));
        }

        [Fact]
        public void Survivor_WithoutMercenaryPrefabs_LogsFatalAndAddsNoBody()
        {
            Resources.assets.Clear();

            Assert.Null(Load());

            Assert.StartsWith("[Fatal:KratosMod]", Logger.Messages[0]);
            Assert.Null(BodyCatalog.FindBodyPrefab("KratosBody"));
        }

        [Fact]
        public void Names_EveryTokenResolves()
        {
            CharacterBody body = Load();

            // GetString hands back the token itself when no string is registered, so inequality
            // means each token resolves.
            Assert.All(Skills(KratosPlugin.BodyPrefab).SelectMany(s => new[] { s.skillDef.skillNameToken, s.skillDef.skillDescriptionToken })
                .Concat(new[] { body.baseNameToken, body.subtitleNameToken, SurvivorCatalog.survivorDefs[0].descriptionToken }),
                token => Assert.NotEqual(token, Language.GetString(token)));
        }

        [Fact]
        public void Skills_EachSlotOffersOnlyItsKratosSkill_WhoseStateResolves()
        {
            Load();

            Assert.Equal(new[]
            {
                ("KRATOS_AXE_DESC", 1f, InterruptPriority.Any, typeof(AxeThrowState)),
                ("KRATOS_BLADES_DESC", 3.5f, InterruptPriority.Skill, typeof(BladesOfChaosState)),
                ("KRATOS_RAGE_DESC", 14f, InterruptPriority.PrioritySkill, typeof(SpartanRageState)),
                ("KRATOS_OLYMPUS_DESC", 10f, InterruptPriority.Skill, typeof(BladeOfOlympusState)),
            }, Skills(KratosPlugin.BodyPrefab).Select(s => (s.skillDef.skillDescriptionToken, s.skillDef.baseRechargeInterval,
                s.skillDef.interruptPriority, EntityStateCatalog.InstantiateState(s.skillDef.activationState).GetType())));
            // Each family holds exactly one variant, the slot's own def, and both def and family
            // must sit in the skill catalogs.
            Assert.All(Skills(KratosPlugin.BodyPrefab), s => Assert.Equal((s.skillDef, "Weapon", 1, true),
                (Assert.Single(s.skillFamily.variants).skillDef, s.skillDef.activationStateMachineName, s.skillDef.baseMaxStock,
                SkillCatalog.skillDefs.Contains(s.skillDef) && SkillCatalog.skillFamilies.Contains(s.skillFamily))));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Icons_AtLoad_AreTheStockMercenarys_OrWithoutItInTheCatalogStayEmpty(bool mercenaryInCatalog)
        {
            GameObject merc = BodyCatalog.FindBodyPrefab("MercenaryBody");
            new KratosPlugin().Awake();
            // The predicate is false throughout when mercenaryInCatalog is true, so nothing is
            // removed; otherwise the Mercenary leaves the catalog after Awake but before
            // FinishLoad, where the icons are expected to be copied.
            BodyCatalog.bodyPrefabs.RemoveAll(b => !mercenaryInCatalog && b == merc);

            RoR2Application.FinishLoad();

            // Each Kratos icon is the very sprite of the Mercenary's same slot, or null when the
            // lookup found nothing.
            Assert.Equal(Skills(merc).Select(s => mercenaryInCatalog ? s.skillDef.icon : null), Skills(KratosPlugin.BodyPrefab).Select(s => s.skillDef.icon));
            Assert.Equal(!mercenaryInCatalog, Logger.Messages.Last().StartsWith("[Warning:KratosMod] MercenaryBody not found"));
        }

        [Fact]
        public void Retexture_SwapsTheStockDiffuseOnACopy_AndNothingElse()
        {
            Material[] stock = Materials("MercenaryBody");

            Load();

            Material[] kratos = Materials("KratosBody");
            // The stock texture has width 0, so 4 shows the first slot now holds a newly loaded
            // image.
            Assert.Equal(4, kratos[0].GetTexture("_MainTex").width);
            // sharedMaterials hands out copies of the array but the same Material objects, so Same
            // shows the second material was left in place.
            Assert.Same(stock[1], kratos[1]);
            // The stock material still holds its diffuse, so the new texture went onto a copy.
            Assert.Equal("texMercDiffuse", Materials("MercenaryBody")[0].GetTexture("_MainTex").name);
            // Swapped once, the model has nothing left to swap.
            KratosVisuals.ApplyChris(KratosPlugin.BodyPrefab);
            Assert.Equal(kratos, Materials("KratosBody"));
        }

        /// <summary>
        /// Body damage is 15, so the primary's one shot deals 6.2 × 15 = 93, the secondary's eight
        /// deal 21 each and the special's five 27 each.
        /// </summary>
        [Theory]
        [InlineData(0, 1, 6.2f * 15f, 900f)]
        [InlineData(1, 8, 1.4f * 15f, 180f)]
        [InlineData(3, 5, 1.8f * 15f, 450f)]
        public void Attacks_FireTheirShotsAtTheirShareOfTheBodysDamage_ThenReturnToMain(int slot, int shots, float damage, float force)
        {
            CharacterBody kratos = Load();

            Assert.IsType<Idle>(Use(kratos, slot).outer.state);

            Assert.Equal(Enumerable.Repeat((damage, force), shots), BulletAttack.fired.Select(shot => (shot.damage, shot.force)));
            // The stock states keep their settings.
            Assert.Equal(0, FireShotgun.bulletCount + FireBarrage.baseBulletCount);
        }

        [Fact]
        public void SpartanRage_BuffsHealsAndShouts_HoldingOffSkillsForItsDuration()
        {
            CharacterBody kratos = Load();
            kratos.healthComponent.health = 100f;

            EntityState state = Use(kratos, 2);

            Assert.IsType<Idle>(state.outer.state);
            // The state ends on the first tick at or past 1.1 s, so fixedAge can overshoot by up
            // to one step.
            Assert.InRange(state.fixedAge, 1.1f, 1.1f + Time.fixedDeltaTime);
            // 118 is 100 plus a heal of 18, a tenth of the 180 full health, still under the cap.
            Assert.Equal((8f, 118f), (kratos.timedBuffs[RoR2Content.Buffs.WarCryBuff], kratos.healthComponent.health));
            Assert.Equal(("Gesture, Additive: FirePistol, Additive", "Play_commando_roll"), (EntityState.playedAnimations[0], Util.playedSounds[0]));
            Assert.Contains("OHH CHRISSS!", Chat.log[0]);
            // Idle accepts the rage again, and the rage now running refuses the secondary's
            // request.
            Assert.True(Skills(kratos.gameObject)[2].ExecuteIfReady());
            Assert.False(Skills(kratos.gameObject)[1].ExecuteIfReady());
        }

        [Fact]
        public void SpartanRage_WithoutAuthority_NeitherShoutsNorEndsItself()
        {
            CharacterBody kratos = Load();
            kratos.hasEffectiveAuthority = false;

            // Without authority the rage never hands back to main, so Use stops at its 1000-tick
            // cap with the rage still running.
            Assert.IsType<SpartanRageState>(Use(kratos, 2).outer.state);
            Assert.Empty(Chat.log);
        }
    }
}
