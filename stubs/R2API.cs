// Small working replacement for R2API: its modules, prefab clones, content and language strings.
using System.Collections.Generic;
using BepInEx;
using EntityStates;
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace R2API
{
    [BepInPlugin("com.bepis.r2api", "R2API", "5.0.0")]
    public static class R2APIPlugin { }

    [BepInPlugin("com.bepis.r2api.prefab", "R2API.Prefab", "1.0.0")]
    public static class PrefabAPI
    {
        /// <summary>
        /// R2API's overload also takes a registerNetwork flag, true by default, and registers the
        /// clone for networking; this copy is only renamed.
        /// </summary>
        public static GameObject InstantiateClone(GameObject g, string nameToSet)
        {
            GameObject clone = Object.Instantiate(g);
            clone.name = nameToSet;
            return clone;
        }
    }

    [BepInPlugin("com.bepis.r2api.language", "R2API.Language", "1.0.0")]
    public static class LanguageAPI
    {
        public static void Add(string key, string value) => Language.strings[key] = value;
    }

    public static class ContentAddition
    {
        // Bodies and masters are refused without their component.
        public static bool AddBody(GameObject bodyPrefab) => Add<CharacterBody>(bodyPrefab, BodyCatalog.bodyPrefabs);

        public static bool AddMaster(GameObject masterPrefab) => Add<CharacterMaster>(masterPrefab, MasterCatalog.masterPrefabs);

        public static bool AddSurvivorDef(SurvivorDef survivorDef)
        {
            SurvivorCatalog.survivorDefs.Add(survivorDef);
            return true;
        }

        public static bool AddSkillDef(SkillDef skillDef) => SkillCatalog.skillDefs.Add(skillDef);

        public static bool AddSkillFamily(SkillFamily skillFamily) => SkillCatalog.skillFamilies.Add(skillFamily);

        public static SerializableEntityStateType AddEntityState<T>(out bool wasAdded) where T : EntityState
        {
            wasAdded = EntityStateCatalog.stateTypes.Add(typeof(T));
            return new SerializableEntityStateType(typeof(T));
        }

        private static bool Add<T>(GameObject prefab, List<GameObject> catalog)
        {
            if (prefab == null || prefab.GetComponent<T>() == null)
            {
                return false;
            }
            catalog.Add(prefab);
            return true;
        }
    }
}

namespace R2API.ContentManagement
{
    [BepInPlugin("com.bepis.r2api.content_management", "R2API.ContentManagement", "1.0.0")]
    public static class R2APIContentManager { }
}
