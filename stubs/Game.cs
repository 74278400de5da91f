// Stand-in for the game itself: its stock enemy assets, the enemy prefab builder, the enemy agent
// with its AI, damage, sound and culler, combat and hit-react states, survival waves, the
// mastermind, the drama manager, the network role and the fog spheres. Only what the mod calls,
// plus LoadEnemyAssets for the host. Methods that the mod patches are never inlined, as the
// game's own are not.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Agents;
using CellSound;
using CullingSystem;
using Enemies;
using GameData;
using GTFO.API;
using UnhollowerBaseLib;
using UnityEngine;
using Object = UnityEngine.Object;

namespace AssetShards
{
    public static class AssetShardManager
    {
        internal static readonly Dictionary<string, Object> s_LoadedAssets = new Dictionary<string, Object>();

        /// <summary>
        /// Raised by the host once the enemy assets are loaded.
        /// </summary>
        public static Il2CppSystem.Action OnEnemyAssetsLoaded;

        private static readonly string[] s_Bones =
        {
            "root/Hips/LeftUpperLeg/LeftLowerLeg/LeftFoot",
            "root/Hips/RightUpperLeg/RightLowerLeg/RightFoot",
            "root/Hips/Spine/Chest/Neck/Head",
            "root/Hips/Spine/Chest/LeftShoulder/LeftUpperArm/LeftLowerArm/LeftHand",
            "root/Hips/Spine/Chest/RightShoulder/RightUpperArm/RightLowerArm/RightHand"
        };

        /// <summary>
        /// Loads the stock enemy prefabs that the mod clones, each a humanoid rig with its body
        /// renderers drawn with a plain stock shader, and registers the enemy flesh shader.
        /// </summary>
        public static void LoadEnemyAssets()
        {
            var flesh = new Shader("Cell/Enemy/EnemyFlesh_CD");
            Shader.s_Registered[flesh.name] = flesh;
            var stock = new Shader("Standard");

            LoadEnemy("Shooter", stock, "g_shooter", "shooter");
            LoadEnemy("StrikerBullrush", stock, "g_striker_bullrush", "striker_bullrush");
            LoadEnemy("Striker", stock, "g_body", "striker");
            LoadEnemy("ShooterRapidFire", stock, "g_shooter_rapidfire", "shooter_rapidfire", "g_shadow", "shadow");

            var flyer = new GameObject("Flyer_CB");
            AddBody(flyer.Child("FlyerTEMP/Tentacles"), "flyer", stock);
            s_LoadedAssets["Assets/AssetPrefabs/CharacterBuilder/Enemies/Flyer/Flyer_CB.prefab"] = flyer;
        }

        /// <summary>
        /// Renderers come in pairs: the object's name, then its material's name.
        /// </summary>
        private static void LoadEnemy(string enemy, Shader shader, params string[] renderers)
        {
            var prefab = new GameObject(enemy + "_CB");
            foreach (var bone in s_Bones)
                prefab.Child(bone);
            for (var i = 0; i < renderers.Length; i += 2)
                AddBody(prefab.Child(renderers[i]), renderers[i + 1], shader);

            s_LoadedAssets[$"Assets/AssetPrefabs/CharacterBuilder/Enemies/{enemy}/{enemy}_CB.prefab"] = prefab;
        }

        private static void AddBody(GameObject body, string materialName, Shader shader)
        {
            body.AddComponent<SkinnedMeshRenderer>().m_Materials = new[] { new Material(materialName, shader) };
        }
    }
}

namespace AK
{
    public static class EVENTS
    {
        public const uint IMPLANTSEISMICBOMBTRIGGER = 1001u;
        public const uint STICKYMINEEXPLODE = 1002u;
    }
}

namespace Agents
{
    public enum AgentMode
    {
        Off,
        Agressive,
        Hibernate
    }
}

namespace CellSound
{
    public class CellSoundPlayer
    {
        /// <summary>
        /// There is no audio here: the posted event is written to the console.
        /// </summary>
        public void Post(uint eventID, bool isGlobal)
        {
            Console.WriteLine($"[Sound  :      Game] post event {eventID}");
        }
    }
}

namespace CullingSystem
{
    public class MovingCuller
    {
        public bool enabled = true;
        public bool m_disableAnimatorCullingWhenRenderingShadow;
        public Culler Culler = new Culler();
    }

    public class Culler
    {
        public readonly List<Renderer> Renderers = new List<Renderer>();
        public bool hasShadowsEnabled;
    }
}

namespace GameData
{
    public class EnemyDataBlock
    {
        public EnemyModelData[] ModelDatas;
    }

    public class EnemyModelData
    {
        public string ModelFile;

        /// <summary>
        /// "" when unset, as the data blocks carry it.
        /// </summary>
        public string ModelCustomization = "";
    }

    public class GenericEnemyWaveData
    {
        public bool TriggerAlarm;
        public uint WavePopulation;
        public uint WaveSettings;
        public float SpawnDelay;
    }

    public class SurvivalWaveSettings
    {
        public uint persistentID;
    }
}

namespace SNetwork
{
    public static class SNet
    {
        public static bool IsMaster = true;
    }
}

namespace Enemies
{
    public class EnemyAgent : Component
    {
        public EnemyModelData MainModelData;
        public EnemyAI AI;
        public EnemyDamage Damage = new EnemyDamage();
        public CellSoundPlayer Sound = new CellSoundPlayer();
        public MovingCuller MovingCuller = new MovingCuller();
        public AIG_CourseNode CourseNode = new AIG_CourseNode();

        public Vector3 EyePosition => transform.position;

        /// <summary>
        /// The spawn: the culler takes the renderers that are showing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Setup()
        {
            MovingCuller.Culler.Renderers.AddRange(GetComponentsInChildren<Renderer>());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnDead()
        {
            Damage.Health = 0f;
        }

        /// <summary>
        /// There is no animator here to cull.
        /// </summary>
        public void SetAnimatorCullingEnabled(bool enabled)
        {
        }
    }

    public class EnemyAI
    {
        public EnemyAgent m_enemyAgent;
        public AgentMode m_mode;

        public AgentMode Mode
        {
            get => m_mode;
            set => m_mode = value;
        }
    }

    public class EnemyDamage
    {
        public float HealthMax = 100f;
        public float Health = 100f;
    }

    public class CharacterMaterialHandler : Component
    {
        public MaterialRef[] m_materialRefs;
    }

    public class MaterialRef
    {
        public Material m_material;
    }

    public static class EnemyPrefabManager
    {
        /// <summary>
        /// An agent object with an EnemyAgent, the loaded model of the first model data as a child
        /// named by its model file, and a material handler over the model's renderer materials.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static GameObject BuildEnemyPrefab(EnemyDataBlock data)
        {
            var modelData = data.ModelDatas[0];
            var prefab = new GameObject("Enemy_" + modelData.ModelFile);
            var agent = prefab.AddComponent<EnemyAgent>();
            agent.MainModelData = modelData;
            agent.AI = new EnemyAI { m_enemyAgent = agent };

            var model = Object.Instantiate(AssetAPI.GetLoadedAsset(modelData.ModelFile).TryCast<GameObject>(), prefab.transform);
            model.name = modelData.ModelFile;

            prefab.AddComponent<CharacterMaterialHandler>().m_materialRefs = model.GetComponentsInChildren<Renderer>(true)
                .SelectMany(renderer => renderer.m_Materials)
                .Select(material => new MaterialRef { m_material = material })
                .ToArray();
            return prefab;
        }
    }

    public class EB_InCombat
    {
        private const uint ScreamEvent = 2001u;

        public EnemyAI m_ai;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Enter()
        {
            m_ai.Mode = AgentMode.Agressive;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryScream()
        {
            m_ai.m_enemyAgent.Sound.Post(ScreamEvent, true);
            return true;
        }
    }

    public class EnemyGroup
    {
        public SurvivalWave SurvivalWave;
    }

    public enum eMastermindEventType
    {
        Wave
    }

    public class MastermindEvent : Il2CppObjectBase
    {
        public eMastermindEventType EventType;
    }

    public class Mastermind
    {
        public static Mastermind Current = new Mastermind();

        public Il2CppSystem.Collections.Generic.List<MastermindEvent> m_events = new Il2CppSystem.Collections.Generic.List<MastermindEvent>();
    }

    public static class DramaManager
    {
        public static bool AnybodyUnderAttack;
        public static float LocalPlayerAttackerScore;
        public static float TeammatesAttackerScore;

        /// <summary>
        /// Combat music plays while any wave runs or anybody is under attack.
        /// </summary>
        public static bool GoToCombat
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                for (var i = 0; i < Mastermind.Current.m_events.Count; i++)
                {
                    if (Mastermind.Current.m_events[i].EventType == eMastermindEventType.Wave)
                        return true;
                }
                return AnybodyUnderAttack;
            }
        }

        /// <summary>
        /// The player states as the master last synced them to this client.
        /// </summary>
        public static void CheckSyncedPlayerStates(out bool anybodyUnderAttack, out bool localPlayerAttacked, out bool teammatesAttacked)
        {
            anybodyUnderAttack = AnybodyUnderAttack;
            localPlayerAttacked = LocalPlayerAttackerScore > 0f;
            teammatesAttacked = TeammatesAttackerScore > 0f;
        }
    }

    public class AIG_CourseNode
    {
    }

    public enum SurvivalWaveSpawnType
    {
        ClosestToSuppliedNodeButNoBetweenPlayers
    }

    public static class WardenObjectiveManager
    {
        /// <summary>
        /// Starts a survival wave for each wave data, with its WaveSettings as the settings ID, and
        /// plays the wave's sound for its enemy group.
        /// </summary>
        public static void TriggerEnemyWaves(Il2CppSystem.Collections.Generic.List<GenericEnemyWaveData> waves, AIG_CourseNode courseNode, SurvivalWaveSpawnType spawnType, float delay)
        {
            for (var i = 0; i < waves.Count; i++)
            {
                var wave = new SurvivalWave { m_settings = new SurvivalWaveSettings { persistentID = waves[i].WaveSettings } };
                Mastermind.Current.m_events.Add(wave);
                wave.TryPlaySound(new EnemyGroup { SurvivalWave = wave });
            }
        }
    }
}

public class ES_Hitreact
{
    private const uint HitReactEvent = 2002u;

    public EnemyAgent m_enemyAgent;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DoHitReact()
    {
        m_enemyAgent.Sound.Post(HitReactEvent, false);
    }
}

public class SurvivalWave : MastermindEvent
{
    private const uint WaveStartEvent = 2003u;

    private readonly CellSoundPlayer m_sound = new CellSoundPlayer();

    public SurvivalWaveSettings m_settings;

    public SurvivalWave()
    {
        EventType = eMastermindEventType.Wave;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void TryPlaySound(EnemyGroup group)
    {
        m_sound.Post(WaveStartEvent, true);
    }
}

/// <summary>
/// A fog sphere from a small fixed pool: TryAllocate is false when no slot is free.
/// </summary>
public class FogSphereAllocator
{
    private static readonly bool[] s_Taken = new bool[8];
    private int m_Slot = -1;

    public bool IsAllocated => m_Slot >= 0;
    public Vector3 Position { get; private set; }
    public float Range { get; private set; }
    public float Density { get; private set; }
    public Color Radiance { get; private set; }
    public float Intensity { get; private set; }

    public bool TryAllocate()
    {
        m_Slot = Array.IndexOf(s_Taken, false);
        if (m_Slot >= 0)
            s_Taken[m_Slot] = true;
        return m_Slot >= 0;
    }

    public void Deallocate()
    {
        if (m_Slot >= 0)
            s_Taken[m_Slot] = false;
        m_Slot = -1;
    }

    public void SetPositionRange(Vector3 position, float range)
    {
        Position = position;
        Range = range;
    }

    public void SetDensity(float density)
    {
        Density = density;
    }

    public void SetRadiance(Color color, float sourceIntensity)
    {
        Radiance = color;
        Intensity = sourceIntensity;
    }
}

namespace Bootstrap.Content
{
    public static class ContentAPI
    {
    }
}

namespace Enemies.Actions
{
    internal static class Placeholder
    {
    }
}

namespace Enemies.Support
{
    internal static class Placeholder
    {
    }
}

namespace Player
{
    internal static class Placeholder
    {
    }
}

namespace RarePlants
{
    internal static class Placeholder
    {
    }
}

namespace Shards
{
    internal static class Placeholder
    {
    }
}
