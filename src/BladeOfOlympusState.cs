using EntityStates.Commando.CommandoWeapon;

namespace KratosMod
{
    // Blade of Olympus — a rapid five-thrust barrage built on the vanilla barrage state.
    public class BladeOfOlympusState : FireBarrage
    {
        // The shared static fields as they were on entry, put back on exit for other users of the
        // barrage state.
        private (float, int, float, float, float, float, float, float, float) stock;

        public override void OnEnter()
        {
            stock = (damageCoefficient, baseBulletCount, baseDurationBetweenShots, force, bulletRadius, minSpread, maxSpread, recoilAmplitude, spreadBloomValue);
            // 5 shots at 1.8 is the described 5x180%.
            FireBarrage.damageCoefficient = 1.8f;
            FireBarrage.baseBulletCount = 5;
            FireBarrage.baseDurationBetweenShots = 0.16f;
            FireBarrage.force = 450f;
            FireBarrage.bulletRadius = 1.5f;
            FireBarrage.minSpread = -0.5f;
            FireBarrage.maxSpread = 0.5f;
            FireBarrage.recoilAmplitude = 0.5f;
            FireBarrage.spreadBloomValue = 6f;
            base.OnEnter();
        }

        public override void OnExit()
        {
            base.OnExit();
            (damageCoefficient, baseBulletCount, baseDurationBetweenShots, force, bulletRadius, minSpread, maxSpread, recoilAmplitude, spreadBloomValue) = stock;
        }
    }
}
