/*
 * A short self-buff: on entry it adds the war cry buff for buffDuration seconds, heals 10% of max
 * health, plays an animation and sound, and on the authority sends a chat broadcast; after 1.1 s
 * the authority returns the machine to its main state.
 */
using EntityStates;
using RoR2;

namespace KratosMod
{
    public class SpartanRageState : BaseSkillState
    {
        /// <summary>
        /// Static, so a change applies to every later activation.
        /// </summary>
        public static float buffDuration = 8f;

        private float duration = 1.1f;

        public override void OnEnter()
        {
            base.OnEnter();
            duration = 1.1f;

            base.characterBody.AddTimedBuff(RoR2.RoR2Content.Buffs.WarCryBuff, buffDuration);
            base.characterBody.healthComponent?.HealFraction(0.1f, default);

            PlayAnimation("Gesture, Additive", "FirePistol, Additive");
            Util.PlaySound("Play_commando_roll", base.gameObject);

            if (base.isAuthority)
            {
                Chat.SendBroadcastChat(new Chat.SimpleChatMessage
                {
                    baseToken = "<color=#e63946><style=cIsHealth>OHH CHRISSS!</style></color>"
                });
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (base.fixedAge >= duration && base.isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }

        public override void OnExit()
        {
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Only PrioritySkill or higher can interrupt the 1.1 s state.
            return InterruptPriority.PrioritySkill;
        }
    }
}
