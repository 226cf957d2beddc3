using EntityStates.Commando.CommandoWeapon;

namespace KratosMod
{
    // Blades of Chaos — a wide, multi-hit chain sweep built on the vanilla shotgun state.
    public class BladesOfChaosState : FireShotgun
    {
        // The shared static fields as they were on entry, put back on exit for other users of the
        // shotgun state.
        private (float, int, float, float, float, float, float) stock;

        public override void OnEnter()
        {
            stock = (damageCoefficient, bulletCount, baseMaxDuration, baseMinDuration, force, recoilAmplitude, spreadBloomValue);
            FireShotgun.damageCoefficient = 1.4f;   // per pellet
            // 8 pellets at 1.4 each gives the described 8x140%.
            FireShotgun.bulletCount = 8;
            FireShotgun.baseMaxDuration = 0.9f;
            FireShotgun.baseMinDuration = 0.55f;
            FireShotgun.force = 180f;
            FireShotgun.recoilAmplitude = 0.4f;
            FireShotgun.spreadBloomValue = 8f;
            base.OnEnter();
        }

        public override void OnExit()
        {
            base.OnExit();
            (damageCoefficient, bulletCount, baseMaxDuration, baseMinDuration, force, recoilAmplitude, spreadBloomValue) = stock;
        }
    }
}
