/*
 * Replaces DramaManager's GoToCombat getter with a Harmony prefix that decides the combat flag
 * itself. The host treats any wave whose ID is not 255 as combat, and clients use the synced
 * under-attack state.
 */
using Enemies;
using GameData;
using HarmonyLib;
using SNetwork;
using UnhollowerBaseLib;

namespace GarriNex
{
    public class Patch_DramaManager
    {
        public static void Inject(Harmony instance)
        {
            var dramaType = typeof(DramaManager);
            var myType = typeof(Patch_DramaManager);
            
            instance.Patch(dramaType.GetMethod("get_GoToCombat"),
                prefix: new HarmonyMethod(myType, nameof(get_GoToCombat)));
        }

        public static bool get_GoToCombat(ref bool __result)
        {
            if (SNet.IsMaster)
            {
                // Both scores must exceed 2.0. For example, a local score of 3 with a teammate
                // score of 2 gives false unless a qualifying wave is running.
                __result = HasCombatSituation() || (DramaManager.AnybodyUnderAttack && DramaManager.LocalPlayerAttackerScore > 2.0 && DramaManager.TeammatesAttackerScore > 2.0);
            }
            else
            {
                DramaManager.CheckSyncedPlayerStates(out var isUnderAttack, out _, out _);
                __result = isUnderAttack;
            }

            // Returning false skips the original getter, so __result is the final value.
            return false;
        }

        public static bool HasCombatSituation()
        {
            for (int i = 0; i < Mastermind.Current.m_events.Count; i++)
            {
                if (Mastermind.Current.m_events[i].EventType == eMastermindEventType.Wave)
                {
                    var survivalWave = Mastermind.Current.m_events[i].TryCast<SurvivalWave>();
                    // TryCast yields null for a wave event that isn't a SurvivalWave, and such an
                    // event is ignored.
                    if (survivalWave != null && survivalWave.m_settings.persistentID != 255u)
                    {
                        return true;
                    }
                    
                }
            }

            return false;
        }
        
    }
}
