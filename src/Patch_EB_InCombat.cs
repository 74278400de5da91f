/*
 * Adjusts in-combat behaviour for any enemy with an ironMaiden.prefab child. A postfix on Enter
 * returns it to Hibernate while cloaked, and a prefix on TryScream suppresses screaming.
 */
using Agents;
using HarmonyLib;
using UnhollowerBaseLib;

namespace GarriNex
{
    public class Patch_EB_InCombat
    {
        public static void Inject(Harmony instance)
        {
            var inCombatType = typeof(Enemies.EB_InCombat);
            var myType = typeof(Patch_EB_InCombat);
            
            var enter = inCombatType.GetMethod("Enter");
            var tryscream = inCombatType.GetMethod("TryScream");

            instance.Patch(enter, postfix: new HarmonyMethod(myType, nameof(Enter)));
            instance.Patch(tryscream, prefix: new HarmonyMethod(myType, nameof(TryScream)));
        }
        public static void Enter(Enemies.EB_InCombat __instance)
        {
            var findResult = __instance.m_ai.m_enemyAgent.transform.FindChild("ironMaiden.prefab");
            if (findResult == null)
            {
                return;
            }
            
            if (findResult.GetComponent<IronMaiden>().m_IsCloaked)
            {
                // This runs after the original Enter, so it overrides whatever mode Enter set.
                __instance.m_ai.m_mode = AgentMode.Hibernate;
            }
        }

        public static bool TryScream(Enemies.EB_InCombat __instance)
        {
            if (__instance.m_ai.m_enemyAgent.transform.FindChild("ironMaiden.prefab") != null)
            {
                // Returning false skips the original TryScream for these enemies whether they are
                // cloaked or not; other enemies keep it.
                return false;
            }
            return true;
        }
        
    }
}
