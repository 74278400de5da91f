/*
 * Prefixes SurvivalWave.TryPlaySound to skip the sound for waves whose settings ID is 255, the
 * same ID that HasCombatSituation ignores.
 */
using HarmonyLib;
using UnhollowerBaseLib;

namespace GarriNex
{
    public class Patch_SurvivalWave
    {
        public static void Inject(Harmony instance)
        {
            var waveType = typeof(SurvivalWave);
            var myType = typeof(Patch_SurvivalWave);
            
            var tryPlaySoundMethod = waveType.GetMethod("TryPlaySound");

            instance.Patch(tryPlaySoundMethod, prefix: new HarmonyMethod(myType, nameof(TryPlaySound)));
        }

        public static bool TryPlaySound(Enemies.EnemyGroup group, SurvivalWave __instance)
        {
            // 0xff equals 255; returning true lets the original run for every other ID.
            if (group.SurvivalWave.m_settings.persistentID != 0xff)
            {
                return true;
            }
            
            L.Debug("This is an iron maiden spawn! dont play any sound please and thank you");
            return false;
        }
    }
}
