/*
 * Checks the conditions each job depends on: model customization, spawn health, master status, the
 * wave's persistent ID and the drama scores. Each fact pairs the case where a job must not fire
 * with what still happens there, starting from Host.Reset.
 */
using Agents;
using Enemies;
using GameData;
using SNetwork;
using Xunit;

namespace GarriNex.Tests
{
    /// <summary>
    /// The branches that the mod's jobs rest on.
    /// </summary>
    public class RuleTests
    {
        public RuleTests()
        {
            Host.Reset();
        }

        /// <summary>
        /// A customized siren keeps its shooter material, and the iron maiden keeps
        /// shooter_rapidfire.
        /// </summary>
        [Fact]
        public void OnlyUncustomizedSirenBushmanAndBrawlerAreRepainted()
        {
            Assert.Contains(Host.Materials("siren.prefab", "Customized"), material => material.name == "shooter");
            Assert.Contains(Host.Materials("ironMaiden.prefab"), material => material.name == "shooter_rapidfire");
        }

        /// <summary>
        /// At 98 health, below the default 100, the maiden spawns uncloaked and aggressive, and
        /// entering combat does not send it back to hibernate.
        /// </summary>
        [Fact]
        public void DamagedIronMaidenSpawnsUncloakedAndFightsInCombat()
        {
            var maiden = Host.Spawn("ironMaiden.prefab", health: 98f);
            Assert.False(maiden.GetComponentInChildren<IronMaiden>().m_IsCloaked);
            Assert.Equal(AgentMode.Agressive, maiden.AI.Mode);

            new EB_InCombat { m_ai = maiden.AI }.Enter();
            Assert.Equal(AgentMode.Agressive, maiden.AI.Mode);
        }

        /// <summary>
        /// A second OnDead on the same agent queues nothing, and on a client (IsMaster false) a
        /// death queues no wave either.
        /// </summary>
        [Fact]
        public void OnlyTheMastersFirstDeathTriggersAWave()
        {
            var maiden = Host.Spawn("ironMaiden.prefab");
            maiden.OnDead();
            maiden.OnDead();
            Assert.Equal(1, Mastermind.Current.m_events.Count);

            SNet.IsMaster = false;
            Host.Spawn("ironMaiden.prefab").OnDead();
            Assert.Equal(1, Mastermind.Current.m_events.Count);
        }

        /// <summary>
        /// One "post event" line each: the siren's scream and the ID 7 wave's sound.
        /// </summary>
        [Fact]
        public void OtherEnemiesScreamAndOtherWavesPlaySound()
        {
            var combat = new EB_InCombat { m_ai = Host.Spawn("siren.prefab").AI };
            var wave = new SurvivalWave { m_settings = new SurvivalWaveSettings { persistentID = 7u } };

            var output = Host.Output(() =>
            {
                Assert.True(combat.TryScream());
                wave.TryPlaySound(new EnemyGroup { SurvivalWave = wave });
            });

            Assert.Equal(2, Host.Count(output, "post event"));
        }

        /// <summary>
        /// With no wave queued and only the local score at 2.5, there is no combat; adding 2.5 for
        /// teammates turns it on; on a client it stays on even after the teammates' score returns
        /// to 0.
        /// </summary>
        [Fact]
        public void CombatMusicFollowsOtherWavesAttackersAndTheSyncedState()
        {
            Mastermind.Current.m_events.Add(new SurvivalWave { m_settings = new SurvivalWaveSettings { persistentID = 7u } });
            Assert.True(DramaManager.GoToCombat);

            Mastermind.Current = new Mastermind();
            DramaManager.AnybodyUnderAttack = true;
            DramaManager.LocalPlayerAttackerScore = 2.5f;
            Assert.False(DramaManager.GoToCombat);
            DramaManager.TeammatesAttackerScore = 2.5f;
            Assert.True(DramaManager.GoToCombat);

            DramaManager.TeammatesAttackerScore = 0f;
            SNet.IsMaster = false;
            Assert.True(DramaManager.GoToCombat);
        }
    }
}
