/*
 * Extension helpers on the framework's EntityComponent: they show soldiers, cities and effects in
 * their entity groups with their data, hand out ids and count the entities in a group.
 */
using GameFramework;
using GameFramework.Event;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace PrivoNix
{
    public static class EntityExtension
    {
        /// <summary>
        /// Shared counter for every generated id; it starts at 0 and grows by one per call, so ids
        /// differ within a run and restart at 0 on a new one.
        /// </summary>
        private static int _entityId = 0;
        public static void ShowSoldier(this EntityComponent entityComponent,string soldierName,SoldierData data)
        {
            string entityAsset = AssetUtility.GetEntityAsset(soldierName);
            entityComponent.ShowEntity(data.Id, typeof(Soldier), entityAsset, "Soldier", data);
        }

        public static void ShowCity(this EntityComponent entityComponent, string cityName, CityData data)
        {
            string entityAsset = AssetUtility.GetEntityAsset(cityName);
            // Cities are shown with priority 0; soldiers and effects use the overload without it.
            entityComponent.ShowEntity(data.Id, typeof(City), entityAsset, "City", 0, data);
        }

        public static void ShowEffect(this EntityComponent entityComponent, string effectName, EffectData data)
        {
            string entityAsset = AssetUtility.GetEffectAsset(effectName);
            entityComponent.ShowEntity(data.Id, typeof(DeathEffect), entityAsset, "Effect", data);
        }

        public static int GenerateId(this EntityComponent entityComponent)
        {
            return _entityId++;
        }
        public static int GetEnityGroupCount(this EntityComponent entityComponent, string groupName)
        {
            var group = entityComponent.GetEntityGroup(groupName);
            // A missing group counts as zero entities.
            if (group is null)
            {
                return 0;
            }
            return group.EntityCount;
        }
    }
}
