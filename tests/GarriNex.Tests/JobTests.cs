/*
 * Drives each job of the mod through the stubbed game calls its patches hook, and checks the
 * objects, agent modes, materials and console text that result. Each fact starts from Host.Reset,
 * so the plug-in is already loaded and the master flag, the Mastermind's event list and the drama
 * scores are fresh. Enemies come from Host.Spawn, which builds the prefab, sets its health and
 * calls Setup, so any spawn-time work has already run when the assertions look at the agent.
 */
using System.Linq;
using Agents;
using Enemies;
using GameData;
using GTFO.API;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;

namespace GarriNex.Tests
{
    /// <summary>
    /// One test a job of the mod, through the game's calls that its patches hook.
    /// </summary>
    public class JobTests
    {
        public JobTests()
        {
            // xUnit makes a new JobTests for every fact, so this reset runs before each test; the
            // first call also runs Host's static constructor, which loads the assets and the
            // plug-in.
            Host.Reset();
        }

        /// <summary>
        /// Checks the templates as the load left them, before any enemy is built from them.
        /// </summary>
        [Fact]
        public void LoadingBuildsTheFourTemplates()
        {
            // The renderer is still named g_shooter, but its mesh and texture are the siren
            // placeholder's, so the mod moved the siren art onto that body.
            var sirenBody = Plugin.m_Siren.transform.FindChild("g_shooter").GetComponent<SkinnedMeshRenderer>();
            Assert.Equal("siren", sirenBody.sharedMesh.name);
            Assert.Equal("Siren_Albedo", sirenBody.material.mainTexture.name);
            Assert.Same(Plugin.EnemyFlesh_CD, Plugin.mat_Siren.shader);
            Assert.Same(Plugin.EnemyFlesh_CD, Plugin.mat_Brawler.shader);
            // Both clones are inactive on the template; SpawningReshapesTheSirenAndBushman expects
            // the flower to be active once a siren is spawned.
            Assert.False(Plugin.m_Siren.transform.FindChild("flower(Clone)").gameObject.active);
            Assert.False(Plugin.m_Siren.transform.FindChild("root/Hips/Spine/Chest/Neck/Head/Tentacles(Clone)").gameObject.active);
            Assert.NotNull(Plugin.m_Siren.transform.FindChild("root/Hips/Spine/Chest/Collar(Clone)"));

            Assert.NotNull(Plugin.m_Bushman.transform.FindChild("root/Hips/Spine/Chest/Neck/Head/FacePlant"));
            Assert.NotNull(Plugin.m_Bushman.transform.FindChild("root/Hips/HipsPlant"));
            Assert.Equal("brawler", Plugin.m_Brawler.transform.FindChild("g_body").GetComponent<SkinnedMeshRenderer>().sharedMesh.name);

            // The armor comes from the cloaker bundle with a Standard placeholder material, so
            // finding EnemyFlesh_CD here shows the shader was swapped on the attached copy.
            var armor = Plugin.m_IronMaiden.transform.FindChild("root/Hips/Spine/Chest/ChestArmor(Clone)");
            Assert.Same(Plugin.EnemyFlesh_CD, armor.GetComponent<MeshRenderer>().materials[0].shader);
            Assert.Same(Plugin.EnemyFlesh_CD, Plugin.m_IronMaiden.transform.FindChild("g_shooter_rapidfire").GetComponent<SkinnedMeshRenderer>().material.shader);
            Assert.NotNull(Plugin.m_IronMaiden.GetComponent<IronMaiden>());

            // The bundle's moss material was made with the Standard shader, so this name shows the
            // load swapped it too.
            var moss = AssetAPI.GetLoadedAsset("Assets/Bundle/VenusWeed/content/EnemyMoss.mat").TryCast<Material>();
            Assert.Equal("Cell/Enemy/EnemyFlesh_CD", moss.shader.name);
            Assert.All(new[] { Plugin.m_Siren, Plugin.m_Bushman, Plugin.m_Brawler }, template => Assert.Equal(-1000f, template.transform.position.y));
        }

        /// <summary>
        /// Building a prefab with one of these model files and no customization puts the mod's
        /// material into the build; each material is renamed after the model file.
        /// </summary>
        [Fact]
        public void BuildingRepaintsTheSirenBushmanAndBrawler()
        {
            Assert.Contains(Plugin.mat_Siren, Host.Materials("siren.prefab"));
            Assert.Equal("siren.mat", Plugin.mat_Siren.name);
            // Host.Materials builds a fresh prefab on every call, so this also checks that the
            // shooter material is removed, not merely joined by the siren one.
            Assert.DoesNotContain(Host.Materials("siren.prefab"), material => material.name.Contains("shooter"));

            var moss = AssetAPI.GetLoadedAsset("Assets/Bundle/VenusWeed/content/EnemyMoss.mat").TryCast<Material>();
            Assert.Contains(moss, Host.Materials("bushman.prefab"));
            Assert.Equal("bushman.mat", moss.name);

            // Array equality: the brawler ends up with exactly one material, mat_Brawler.
            Assert.Equal(new[] { Plugin.mat_Brawler }, Host.Materials("brawler.prefab"));
            Assert.Equal("brawler.mat", Plugin.mat_Brawler.name);
        }

        /// <summary>
        /// The model is looked up as a child named after its model file; the lower leg expects (1,
        /// 0.9, 0.9) × 0.25 = (0.25, 0.225, 0.225).
        /// </summary>
        [Fact]
        public void SpawningReshapesTheSirenAndBushman()
        {
            var siren = Host.Spawn("siren.prefab").transform.FindChild("siren.prefab");
            Assert.Equal(new Vector3(1f, 1.4f, 1.3f), siren.FindChild("root/Hips/Spine/Chest/Neck/Head").localScale);
            Assert.Equal(new Vector3(1f, 0.9f, 0.9f) * 0.25f, siren.FindChild("root/Hips/LeftUpperLeg/LeftLowerLeg").localScale);

            // NotEmpty keeps Assert.All from passing on zero petals; the placeholder flower gives
            // two MeshColliders.
            var flower = siren.FindChild("flower(Clone)");
            Assert.True(flower.gameObject.active);
            Assert.Equal(LayerMask.NameToLayer("InvisibleWall"), flower.FindChild("Hitbox").gameObject.layer);
            var petals = flower.GetComponentsInChildren<MeshCollider>();
            Assert.NotEmpty(petals);
            Assert.All(petals, petal => Assert.Equal(LayerMask.NameToLayer("ProjectileBlocker"), petal.gameObject.layer));

            var bushman = Host.Spawn("bushman.prefab").transform.FindChild("bushman.prefab");
            Assert.Equal(new Vector3(1f, 0.6f, 0.9f), bushman.FindChild("root/Hips").localScale);
            Assert.Equal(new Vector3(0.1f, 0.1f, 0.1f), bushman.FindChild("root/Hips/Spine/Chest/RightShoulder/RightUpperArm/RightLowerArm/RightHand").localScale);
        }

        /// <summary>
        /// A full-health iron maiden spawns hibernating, out of the moving culler, and seen only
        /// through its shadow, with g_shadow as the one renderer that casts normally.
        /// </summary>
        [Fact]
        public void SpawningCloaksTheIronMaiden()
        {
            var maiden = Host.Spawn("ironMaiden.prefab");

            Assert.Equal(AgentMode.Hibernate, maiden.AI.Mode);
            Assert.Empty(maiden.MovingCuller.Culler.Renderers);
            Assert.False(maiden.MovingCuller.enabled);
            Assert.All(maiden.GetComponentsInChildren<Renderer>(), renderer =>
                Assert.Equal(renderer.gameObject.name == "g_shadow" ? ShadowCastingMode.On : ShadowCastingMode.ShadowsOnly, renderer.shadowCastingMode));
        }

        /// <summary>
        /// Health 50 is below the spawn value of 100; two hits give one "Additive Sphere Allocated"
        /// line, so only the first hit uncloaks.
        /// </summary>
        [Fact]
        public void HitUncloaksOnceAndTheFogBurstEnds()
        {
            var maiden = Host.Spawn("ironMaiden.prefab");
            var cloak = maiden.GetComponentInChildren<IronMaiden>();
            var hit = new ES_Hitreact { m_enemyAgent = maiden };
            maiden.Damage.Health = 50f;

            var output = Host.Output(() =>
            {
                hit.DoHitReact();
                hit.DoHitReact();
            });

            Assert.Equal(1, Host.Count(output, "Additive Sphere Allocated"));
            Assert.Equal(AgentMode.Agressive, maiden.AI.Mode);
            Assert.All(maiden.GetComponentsInChildren<Renderer>(), renderer => Assert.Equal(ShadowCastingMode.On, renderer.shadowCastingMode));
            Assert.True(cloak.m_AdditiveSphere.IsAllocated && cloak.m_SubtractiveSphere.IsAllocated);

            // At 0.5 s the burst still runs and its added size drives the additive sphere's range;
            // by 1.1 s it has ended and both spheres are released.
            Time.StepFrame(0.5f);
            Assert.True(cloak.m_FogSphereEnabled && cloak.m_FogSphereSizeAdd > 0.5f);
            Assert.Equal(cloak.m_FogSphereSizeAdd, cloak.m_AdditiveSphere.Range);
            Time.StepFrame(0.6f);
            Assert.False(cloak.m_FogSphereEnabled);
            Assert.False(cloak.m_AdditiveSphere.IsAllocated || cloak.m_SubtractiveSphere.IsAllocated);
        }

        /// <summary>
        /// A cloaked maiden entering combat stays hibernating, and its scream fails with no console
        /// output, so no sound is posted.
        /// </summary>
        [Fact]
        public void CombatKeepsACloakedIronMaidenHibernatingAndSilent()
        {
            var combat = new EB_InCombat { m_ai = Host.Spawn("ironMaiden.prefab").AI };

            combat.Enter();
            var output = Host.Output(() => Assert.False(combat.TryScream()));

            Assert.Equal(AgentMode.Hibernate, combat.m_ai.Mode);
            Assert.Equal("", output);
        }

        /// <summary>
        /// The dead body is moved to y -1000, and exactly one SurvivalWave with persistent ID 255
        /// is queued; Reset's fresh Mastermind makes the count exact.
        /// </summary>
        [Fact]
        public void DeathMovesTheBodyAndTriggersOneSilentWave()
        {
            var maiden = Host.Spawn("ironMaiden.prefab");

            maiden.OnDead();

            Assert.Equal(-1000f, maiden.transform.position.y);
            Assert.Equal(1, Mastermind.Current.m_events.Count);
            Assert.Equal(255u, Mastermind.Current.m_events[0].TryCast<SurvivalWave>().m_settings.persistentID);
        }

        /// <summary>
        /// A wave with persistent ID 255 writes no "post event" line; RuleTests checks that ID 7
        /// does.
        /// </summary>
        [Fact]
        public void IronMaidenWavePlaysNoSound()
        {
            var wave = new SurvivalWave { m_settings = new SurvivalWaveSettings { persistentID = 255u } };

            var output = Host.Output(() => wave.TryPlaySound(new EnemyGroup { SurvivalWave = wave }));

            Assert.DoesNotContain("post event", output);
        }

        /// <summary>
        /// Reset left every attacker score at zero, so the ID 255 wave is the only thing that could
        /// turn combat music on.
        /// </summary>
        [Fact]
        public void IronMaidenWaveStartsNoCombatMusic()
        {
            Mastermind.Current.m_events.Add(new SurvivalWave { m_settings = new SurvivalWaveSettings { persistentID = 255u } });

            Assert.False(DramaManager.GoToCombat);
        }

        /// <summary>
        /// Deactivating rose makes sure renderers under inactive children are reached; the flower
        /// root and Hitbox have no MeshRenderer, so the two petals are checked.
        /// </summary>
        [Fact]
        public void ShaderSwapDropsBlankKeywordsAndAppendsTheRestOnInactiveChildren()
        {
            var flower = Object.Instantiate(AssetAPI.GetLoadedAsset("Assets/Bundle/VenusWeed/content/Flower.prefab").TryCast<GameObject>(), null);
            flower.transform.FindChild("rose").gameObject.SetActive(false);

            // Blank and null keywords are dropped, and the second call appends B after A rather
            // than replacing it.
            Plugin.ReplaceShaderInAssetMaterials(flower, Plugin.EnemyFlesh_CD, "A", "", null);
            Plugin.ReplaceShaderInAssetMaterials(flower, Plugin.EnemyFlesh_CD, "B");

            var materials = flower.GetComponentsInChildren<MeshRenderer>(true).Select(renderer => renderer.materials[0]).ToArray();
            Assert.NotEmpty(materials);
            Assert.All(materials, material => Assert.Same(Plugin.EnemyFlesh_CD, material.shader));
            Assert.All(materials, material => Assert.Equal(new[] { "A", "B" }, material.shaderKeywords));

            // EntryPoint's method, called with only a shader, must also swap the shader on a
            // SkinnedMeshRenderer, here the game's shooter body.
            var shooterBody = Object.Instantiate(AssetAPI.GetLoadedAsset("Assets/AssetPrefabs/CharacterBuilder/Enemies/Shooter/Shooter_CB.prefab").TryCast<GameObject>(), null).transform.FindChild("g_shooter").gameObject;
            EntryPoint.ReplaceShaderInAssetMaterials(shooterBody, Plugin.EnemyFlesh_CD);
            Assert.Same(Plugin.EnemyFlesh_CD, shooterBody.GetComponent<SkinnedMeshRenderer>().material.shader);
        }
    }
}
