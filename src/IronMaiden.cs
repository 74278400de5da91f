/*
 * Defines an IL2CPP-registered component that turns a rapid-fire Shooter into an enemy that stays
 * hidden while unhurt. Setup builds the armoured template once and attaches this component.
 * OnEnemySpawned then binds to the EnemyAgent on the parent, gathers its renderers and sets the
 * cloak state from health. Cloaked renderers draw only into shadow maps and the AI is held in
 * Hibernate. Cloak(false), reached from the hit-react patch, makes the renderers visible, switches
 * the AI to Agressive and starts a one-second fog-sphere burst that Update animates each frame and
 * then frees.
 */
using System;
using System.Collections.Generic;
using AK;
using Agents;
using Bootstrap.Content;
using CellSound;
using CullingSystem;
using Enemies;
using Enemies.Actions;
using Enemies.Support;
using GameData;
using HarmonyLib;
using Player;
using RarePlants;
using Shards;
using SNetwork;
using UnhollowerBaseLib;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UIElements;
using Random = UnityEngine.Random;
using static Agents.AgentMode;

namespace GarriNex
{
    internal class IronMaiden : MonoBehaviour
    {
        /// <summary>
        /// Filled in OnEnemySpawned with every child renderer except g_shadow. It is null until
        /// then, so Cloak and SyncCloakState must not run before OnEnemySpawned.
        /// </summary>
        public List<Renderer> m_RenderersToCloak;
        public EnemyAgent m_Owner;
        public FogSphereAllocator m_AdditiveSphere;
        public FogSphereAllocator m_SubtractiveSphere;
        /// <summary>
        /// Absolute Time.time at which the current fog burst ends; Cloak sets it one second ahead.
        /// </summary>
        public float m_FogSphereTimer;
        public float m_FogSphereSizeAdd;
        public float m_FogSphereSizeSub;
        public float m_FogSphereColorAdd;
        public float m_FogSphereDensitySub;
        /// <summary>
        /// Eye position captured when Cloak runs; the spheres stay at this point instead of
        /// following the enemy.
        /// </summary>
        public Vector3 m_FogSpherePos;
        public bool m_FogSphereEnabled;
        /// <summary>
        /// Read by Patch_EB_InCombat and Patch_ES_Hitreact to decide whether to hold the AI in
        /// Hibernate or to uncloak.
        /// </summary>
        public bool m_IsCloaked;
        /// <summary>
        /// Unhollower needs this pointer constructor to create the managed wrapper around the
        /// native object of an injected type.
        /// </summary>
        public IronMaiden(IntPtr value) : base(value) { }

        public static void Setup()
        {
            // this is really just a shooter on drugs
            GameObject newMaiden = GTFO.API.AssetAPI.InstantiateAsset<GameObject>(
                "Assets/AssetPrefabs/CharacterBuilder/Enemies/ShooterRapidFire/ShooterRapidFire_CB.prefab",
                "ironMaiden.prefab"); // GOTTA USE THIS NAME!

            // Armour pieces are parented to the chest and upper-arm bones so they follow the
            // animated rig; their positions and angles are local to those bones.
            var newArmor = GameObject.Instantiate(GTFO.API.AssetAPI.GetLoadedAsset("Assets/Bundle/cloaker/content/ChestArmor.prefab").TryCast<GameObject>(),
                                            newMaiden.transform.FindChild("root/Hips/Spine/Chest"));
            newArmor.transform.localPosition = new Vector3(0.02f, -0.01f, 0f);
            newArmor.transform.localEulerAngles = Vector3.zero;
            newArmor.transform.localScale = new Vector3(1.4f, 1f, 1.1f);

            var newLeftShoulder = GameObject.Instantiate(GTFO.API.AssetAPI.GetLoadedAsset("Assets/Bundle/cloaker/content/ShoulderArmor_L.prefab").TryCast<GameObject>(),
                                        newMaiden.transform.FindChild("root/Hips/Spine/Chest/LeftShoulder/LeftUpperArm"));
            newLeftShoulder.transform.localPosition = new Vector3(0.01f, 0.01f, -0.02f);
            newLeftShoulder.transform.localEulerAngles = new Vector3(42f, 167f, 173f);

            var newRightShoulder = GameObject.Instantiate(GTFO.API.AssetAPI.GetLoadedAsset("Assets/Bundle/cloaker/content/ShoulderArmor_R.prefab").TryCast<GameObject>(),
                                        newMaiden.transform.FindChild("root/Hips/Spine/Chest/RightShoulder/RightUpperArm"));
            newRightShoulder.transform.localPosition = new Vector3(-0.01f, -0.01f, -0.01f);
            newRightShoulder.transform.localEulerAngles = Vector3.zero;

            // Switches every renderer's material under the prefab to the enemy flesh shader,
            // armour and body included.
            Plugin.ReplaceShaderInAssetMaterials(newMaiden, Plugin.EnemyFlesh_CD);

            // Because the component sits on the template, any copy of the template gets its own
            // IronMaiden instance with its own fields.
            newMaiden.AddComponent<IronMaiden>();

            
            L.Debug("IronMaiden done");
            Plugin.m_IronMaiden = newMaiden;
        }

        public void OnEnemySpawned()
        {
            // The component lives on a child of the enemy, so the agent is looked up on the
            // parent; the patches find that child by the name ironMaiden.prefab.
            m_Owner = transform.parent.GetComponent<EnemyAgent>();

            // enable animator culling to allow us to hide renderers
            m_Owner.MovingCuller.m_disableAnimatorCullingWhenRenderingShadow = true;

            // remove pos culling bucket clear to hide renderers
            m_Owner.MovingCuller.Culler.Renderers.Clear();

            // enable shadows on culler
            m_Owner.MovingCuller.Culler.hasShadowsEnabled = true;

            // disable animator contribution
            m_Owner.SetAnimatorCullingEnabled(false);

            // A fresh list is made on each call, so repeated calls don't accumulate stale
            // renderers.
            m_RenderersToCloak = new List<Renderer>();
            foreach (var renderer in GetComponentsInChildren<Renderer>())
            {
                // g_shadow is skipped, so it is never cloaked or uncloaked.
                if (renderer.gameObject.name == "g_shadow") continue;
                m_RenderersToCloak.Add(renderer);
                // force the renderers to cast shadows
                renderer.castShadows = true;
                // ShadowsOnly leaves the renderer drawing into shadow maps only, so the enemy is
                // invisible but still casts a shadow.
                renderer.shadowCastingMode = ShadowCastingMode.ShadowsOnly;
                // undo enemy agent spawn function

                renderer.enabled = true;
                L.Debug(renderer.gameObject.name);
            }

            // forcing culling enabled seems to break their decision to do AI logic
            m_Owner.MovingCuller.enabled = false;
            // This value is provisional; SyncCloakState right after recomputes it from health.
            m_IsCloaked = true;

            SyncCloakState();
        }

        public void Cloak(bool doCloak)
        {
            foreach (var renderer in m_RenderersToCloak)
            {
                // make our renderers cast shadows 
                renderer.castShadows = doCloak;

                // undo enemy agent spawn function
                if (doCloak)
                {
                    renderer.shadowCastingMode = ShadowCastingMode.ShadowsOnly;
                    m_Owner.AI.Mode = AgentMode.Hibernate;
                }
                else
                {
                    renderer.shadowCastingMode = ShadowCastingMode.On;
                    m_Owner.AI.Mode = AgentMode.Agressive;
                }
            }

            // The sound is posted on every Cloak call, whether cloaking or uncloaking.
            m_Owner.Sound.Post(EVENTS.IMPLANTSEISMICBOMBTRIGGER, true);

            m_AdditiveSphere = new FogSphereAllocator();
            m_SubtractiveSphere = new FogSphereAllocator();

            // Each sphere is configured only if its allocation succeeds. The additive one is
            // yellowish at radius 1.5 around the eyes; the subtractive one is black at radius 1.0.
            if (m_AdditiveSphere.TryAllocate())
            {
                L.Debug("Additive Sphere Allocated");

                m_AdditiveSphere.SetPositionRange(m_Owner.EyePosition, 1.5f);
                m_AdditiveSphere.SetDensity(5.0f);
                m_AdditiveSphere.SetRadiance(new Color(1.0f, 1.0f, 0.25f, 1.0f), sourceIntensity: 3.0f);
            }
            if (m_SubtractiveSphere.TryAllocate())
            {
                L.Debug("Subtractive Sphere Allocated");

                m_SubtractiveSphere.SetPositionRange(m_Owner.EyePosition, 1.0f);
                m_SubtractiveSphere.SetDensity(5.0f);
                m_SubtractiveSphere.SetRadiance(Color.black, 0.0f);
            }

            // Starts a one-second burst: Update grows and recolours both spheres until Time.time
            // passes this value.
            m_FogSphereTimer = Time.time + 1.0f;
            m_FogSphereSizeAdd = 0.5f;
            m_FogSphereSizeSub = 0.0f;
            m_FogSphereDensitySub = 5.0f;
            m_FogSphereColorAdd = 1.0f;
            m_FogSphereEnabled = true;
            m_FogSpherePos = m_Owner.EyePosition;
            m_IsCloaked = doCloak;
        }

        public void SyncCloakState()
        {
            // The enemy stays cloaked only at 99% health or more. With HealthMax 100 the threshold
            // is 99, so a health of 99 stays cloaked and 98.9 does not.
            bool doCloak = m_Owner.Damage.Health >= m_Owner.Damage.HealthMax * .99f;
            m_IsCloaked = doCloak;

            // The AI mode is set inside this loop, so with an empty renderer list neither
            // visibility nor AI mode changes, though m_IsCloaked still does.
            foreach (var renderer in m_RenderersToCloak)
            {
                // make our renderers cast shadows 
                renderer.castShadows = doCloak;

                // undo enemy agent spawn function
                if (doCloak)
                {
                    renderer.shadowCastingMode = ShadowCastingMode.ShadowsOnly;
                    m_Owner.AI.Mode = AgentMode.Hibernate;
                }
                else
                {
                    renderer.shadowCastingMode = ShadowCastingMode.On;
                    m_Owner.AI.Mode = AgentMode.Agressive;
                }
            }
        }


        public void Update()
        {
            if (m_FogSphereEnabled)
            {
                // Once past the deadline, the spheres are released and the sizes reset, which ends
                // the burst until the next Cloak call.
                if (m_FogSphereTimer < Time.time)
                {
                    m_FogSphereEnabled = false;
                    m_AdditiveSphere.Deallocate();
                    m_SubtractiveSphere.Deallocate();
                    m_FogSphereColorAdd = 0;
                    m_FogSphereSizeAdd = 0;
                    m_FogSphereSizeSub = 0;
                    return;
                }

                // Growth is applied per frame and shrinks as the deadline nears. On the first
                // frame after Cloak, with about 1 s left, SizeAdd is 0.5 + 0.05 + 0.1 = 0.65,
                // SizeSub is 0 + 0.07 + 0.12 = 0.19, ColorAdd is 1.2 and DensitySub is 4.5.
                m_FogSphereSizeAdd += 0.05f + (m_FogSphereTimer - Time.time) * 0.1f;
                m_FogSphereSizeSub += 0.07f + (m_FogSphereTimer - Time.time) * 0.12f;
                m_FogSphereColorAdd += 0.2f;
                m_FogSphereDensitySub -= 0.5f;

                m_AdditiveSphere.SetPositionRange(m_FogSpherePos, m_FogSphereSizeAdd);
                // With ColorAdd at 1.2, green is max(1 - 0.3, 0) = 0.7 and intensity is max(3 -
                // 0.18, 0) = 2.82. Red rises and green falls as ColorAdd climbs, while density
                // drops to 10 - 1.2 = 8.8.
                m_AdditiveSphere.SetRadiance(
                    new Color(m_FogSphereColorAdd, Math.Max(1.0f - m_FogSphereColorAdd * 0.25f, 0.0f), 0.1f, 1.0f),
                    Math.Max(3.0f - m_FogSphereColorAdd * 0.15f, 0.0f));
                m_AdditiveSphere.SetDensity(10.0f - m_FogSphereColorAdd);

                m_SubtractiveSphere.SetPositionRange(m_FogSpherePos, m_FogSphereSizeSub);
                m_SubtractiveSphere.SetDensity(m_FogSphereDensitySub);
            }
        }
    }
}
