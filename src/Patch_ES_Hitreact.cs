/*
 * After any hit reaction, uncloaks an enemy that carries an IronMaiden child.
 */
using HarmonyLib;
using UnhollowerBaseLib;

namespace GarriNex
{
    public class Patch_ES_Hitreact
    {
        public static void Inject(Harmony instance)
        {
            var hitreactType = typeof(ES_Hitreact);
            var myType = typeof(Patch_ES_Hitreact);
            var doHitReactMethod = hitreactType.GetMethod("DoHitReact");

            instance.Patch(doHitReactMethod, postfix: new HarmonyMethod(myType, nameof(DoHitReact)));
        }

        public static void DoHitReact(ES_Hitreact __instance)
        {
            var findResult = __instance.m_enemyAgent.transform.FindChild("ironMaiden.prefab");
            if (findResult == null)
            {
                return;
            }

            var iron = findResult.gameObject.GetComponent<IronMaiden>();
            // This check stops repeated hits from rerunning Cloak, which would replay the sound
            // and restart the fog spheres; Cloak(false) clears m_IsCloaked.
            if (iron.m_IsCloaked)
            {
                iron.Cloak(false);
            }
        }
    }
}
