/*
 * Harmony postfixes on EnemyAgent that reshape some enemy models after the game's own setup has
 * run, and that turn an iron-maiden enemy's death into a relocation plus an enemy wave. Inject
 * must be given a Harmony instance before any of this runs. It attaches Setup and OnDead as
 * postfixes, so each receives the agent the original method ran on. Both branch on the agent's
 * MainModelData.ModelFile string, so only the siren, bushman and ironMaiden models are changed,
 * and any other model passes through untouched.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using HarmonyLib;
using GameData;
using Il2CppSystem.Collections.Generic;
using Enemies;
using SNetwork;

namespace GarriNex
{
    public class Patch_EnemyAgent
    {
        public static void Inject(Harmony instance)
        {
            // method to setup harmony patches on EnemyAgent
            Type classtype = typeof(EnemyAgent);
            Type patchtype = typeof(Patch_EnemyAgent);
            // GetMethod by name alone expects exactly one public method with that name. The
            // HarmonyMethod name must match a static method in this class, whose __instance
            // parameter Harmony fills with the patched agent.
            instance.Patch(classtype.GetMethod("Setup"), postfix: new HarmonyMethod(patchtype, nameof(Setup)));
            instance.Patch(classtype.GetMethod("OnDead"), postfix: new HarmonyMethod(patchtype, nameof(OnDead)));
        }

        /// <summary>
        /// Runs after EnemyAgent.Setup, so the model hierarchy already exists under the agent's
        /// transform when the bones are rescaled here.
        /// </summary>
        public static void Setup(EnemyAgent __instance)
        {
            // Each FindChild path is relative to the agent's transform and is expected to exist,
            // since the result is used without a null check. Because localScale is relative to the
            // parent bone, scales multiply down the chain.
            if (__instance.MainModelData.ModelFile == "siren.prefab")
            {
                __instance.transform.FindChild("siren.prefab/root/Hips/LeftUpperLeg").localScale = new Vector3(1.35f, 1.1f, 1.1f);
                L.Debug("LeftUpperLeg");
                // The lower leg gets (1, 0.9, 0.9) * 0.25 = (0.25, 0.225, 0.225). Under the upper
                // leg's (1.35, 1.1, 1.1), that ends up at roughly (0.34, 0.25, 0.25) of the
                // original size, setting bone rotation aside.
                __instance.transform.FindChild("siren.prefab/root/Hips/LeftUpperLeg/LeftLowerLeg").localScale = new Vector3(1f, 0.9f, 0.9f) * 0.25f;
                L.Debug("LeftLowerLeg");

                __instance.transform.FindChild("siren.prefab/root/Hips/RightUpperLeg").localScale = new Vector3(1.35f, 1.1f, 1.1f);
                L.Debug("RightUpperLeg");
                __instance.transform.FindChild("siren.prefab/root/Hips/RightUpperLeg/RightLowerLeg").localScale = new Vector3(1f, 0.9f, 0.9f) * 0.25f;
                L.Debug("RightLowerLeg");

                __instance.transform.FindChild("siren.prefab/root/Hips/Spine").localScale = new Vector3(1.1f, 0.9f, 0.9f);
                L.Debug("Spine");
                __instance.transform.FindChild("siren.prefab/root/Hips/Spine/Chest").localScale = new Vector3(0.95f, 1.1f, 1.1f);
                L.Debug("Chest");

                __instance.transform.FindChild("siren.prefab/root/Hips/Spine/Chest/Neck").localScale = new Vector3(1f, 0.7f, 0.8f);
                L.Debug("Neck");
                __instance.transform.FindChild("siren.prefab/root/Hips/Spine/Chest/Neck/Head").localScale = new Vector3(1f, 1.4f, 1.3f);
                L.Debug("Head");

                // Moves the flower's hitbox onto the InvisibleWall layer, so it collides by that
                // layer's rules rather than the one it had before.
                __instance.transform.FindChild("siren.prefab/flower(Clone)/Hitbox").gameObject.layer = LayerMask.NameToLayer("InvisibleWall");
                L.Debug("invisible wall setup");
                // The true argument includes inactive colliders. The flower is only activated
                // below, so its petals may still be inactive at this point.
                foreach (MeshCollider petal in __instance.transform.FindChild("siren.prefab/flower(Clone)/rose").GetComponentsInChildren<MeshCollider>(true))
                {
                    petal.gameObject.layer = LayerMask.NameToLayer("ProjectileBlocker");
                    L.Debug("Rose Petal hitbox setup");
                }
                // Activation comes last, so the flower appears with its hitbox and petal layers
                // already set.
                __instance.transform.FindChild("siren.prefab/flower(Clone)").gameObject.SetActive(true);
            }
            else if (__instance.MainModelData.ModelFile == "bushman.prefab")
            {
                // The hips scale is inherited by every bone below it, so the legs, spine, arms and
                // head below all stack on top of (1, 0.6, 0.9).
                __instance.transform.FindChild("bushman.prefab/root/Hips").localScale         = new Vector3(1f, 0.6f, 0.9f);
                L.Debug("Hips");

                __instance.transform.FindChild("bushman.prefab/root/Hips/LeftUpperLeg").localScale                  = new Vector3(1.25f, 1.5f, 0.75f);
                L.Debug("LeftUpperLeg");
                __instance.transform.FindChild("bushman.prefab/root/Hips/LeftUpperLeg/LeftLowerLeg").localScale    = new Vector3(1f, 1f, 0.5f);
                L.Debug("LeftLowerLeg");
                // Traced through the chain, the foot ends up at x 0.1*1*1.25*1 = 0.125, y
                // 0.1*1*1.5*0.6 = 0.09 and z 0.1*0.5*0.75*0.9 = 0.03375 of its original size.
                __instance.transform.FindChild("bushman.prefab/root/Hips/LeftUpperLeg/LeftLowerLeg/LeftFoot").localScale = new Vector3(0.1f, 0.1f, 0.1f);
                L.Debug("LeftFoot");
                
                __instance.transform.FindChild("bushman.prefab/root/Hips/RightUpperLeg").localScale = new Vector3(1.25f, 1.5f, 0.75f);
                L.Debug("RightUpperLeg");
                __instance.transform.FindChild("bushman.prefab/root/Hips/RightUpperLeg/RightLowerLeg").localScale = new Vector3(1f, 1f, 0.5f);
                L.Debug("RightLowerLeg");
                __instance.transform.FindChild("bushman.prefab/root/Hips/RightUpperLeg/RightLowerLeg/RightFoot").localScale = new Vector3(0.1f, 0.1f, 0.1f);
                L.Debug("RightFoot");

                __instance.transform.FindChild("bushman.prefab/root/Hips/Spine").localScale = new Vector3(1f, 1.5f, 0.8f);
                L.Debug("Spine");
                __instance.transform.FindChild("bushman.prefab/root/Hips/Spine/Chest").localScale = new Vector3(1f, 1f, 1.5f);
                L.Debug("Chest");

                __instance.transform.FindChild("bushman.prefab/root/Hips/Spine/Chest/LeftShoulder/LeftUpperArm").localScale = new Vector3(1.25f, 0.75f, 0.75f);
                L.Debug("LeftUpperArm");
                __instance.transform.FindChild("bushman.prefab/root/Hips/Spine/Chest/LeftShoulder/LeftUpperArm/LeftLowerArm").localScale = new Vector3(1f, 0.75f, 0.75f);
                L.Debug("LeftLowerArm");
                __instance.transform.FindChild("bushman.prefab/root/Hips/Spine/Chest/LeftShoulder/LeftUpperArm/LeftLowerArm/LeftHand").localScale = new Vector3(0.1f, 0.1f, 0.1f);
                L.Debug("LeftHand");

                __instance.transform.FindChild("bushman.prefab/root/Hips/Spine/Chest/RightShoulder/RightUpperArm").localScale = new Vector3(1.25f, 0.75f, 0.75f);
                L.Debug("RightUpperArm");
                __instance.transform.FindChild("bushman.prefab/root/Hips/Spine/Chest/RightShoulder/RightUpperArm/RightLowerArm").localScale = new Vector3(1f, 0.75f, 0.75f);
                L.Debug("RightLowerArm");
                __instance.transform.FindChild("bushman.prefab/root/Hips/Spine/Chest/RightShoulder/RightUpperArm/RightLowerArm/RightHand").localScale = new Vector3(0.1f, 0.1f, 0.1f);
                L.Debug("RightHand");

                __instance.transform.FindChild("bushman.prefab/root/Hips/Spine/Chest/Neck").localScale = new Vector3(1.2f, 1f, 1.3f);
                L.Debug("Neck");
                __instance.transform.FindChild("bushman.prefab/root/Hips/Spine/Chest/Neck/Head").localScale = new Vector3(0.7f, 1f, 0.6f);
                L.Debug("Head");
            }
            else if (__instance.MainModelData.ModelFile == "ironMaiden.prefab")
            {
                // This model gets no rescaling. It only notifies the IronMaiden component on its
                // model child that the enemy has spawned.
                __instance.transform.FindChild("ironMaiden.prefab").GetComponent<IronMaiden>().OnEnemySpawned();
            }
        }

        /// <summary>
        /// Runs after EnemyAgent.OnDead, and only acts on ironMaiden agents.
        /// </summary>
        public static void OnDead(EnemyAgent __instance)
        {
            // The y check makes this a one-time action per agent. The agent is moved to y = -1000
            // further down, so any later OnDead call on it fails this test and returns early.
            if (__instance.MainModelData.ModelFile != "ironMaiden.prefab" || __instance.transform.position.y < -500f)return;
            L.Debug("A Cloaker just died");            
            // GetComponentInChildren searches the agent and its children. If no IronMaiden is
            // found, the cloak call is skipped and the rest still runs.
            IronMaiden cloak = __instance.GetComponentInChildren<IronMaiden>();
            if (cloak != null)
            {
                cloak.Cloak(true);
            }

            __instance.Sound.Post(AK.EVENTS.STICKYMINEEXPLODE, true);
            // Relocating the agent far below the level also arms the y guard above.
            __instance.transform.position = new Vector3(0f, -1000f, 0f);

            // One wave that does not raise the alarm. The population, settings and delay values
            // are passed on as given.
            GenericEnemyWaveData wave = new GenericEnemyWaveData
            {
                TriggerAlarm = false,
                WavePopulation = 255u,
                WaveSettings = 255u,
                SpawnDelay = 360f
            };
            List<GenericEnemyWaveData> waves = new List<GenericEnemyWaveData>();
            waves.Add(wave);
            // The wave is requested only where SNet.IsMaster is true, so it is not requested by
            // every connected client.
            if (SNet.IsMaster)
            {
                // Spawns relative to the dead agent's course node, using the spawn type that keeps
                // spawns out from between players, with a 0 final argument.
                WardenObjectiveManager.TriggerEnemyWaves(waves, __instance.CourseNode, SurvivalWaveSpawnType.ClosestToSuppliedNodeButNoBetweenPlayers, 0f);
            }
        }
    }
}
