/*
 * Tunes the inherited FireFMJ shot: each field is set on the instance before base.OnEnter runs,
 * giving a 0.6 s, 620% shot with no spread.
 */
using EntityStates.Commando.CommandoWeapon;

namespace KratosMod
{
    public class AxeThrowState : FireFMJ
    {
        public override void OnEnter()
        {
            base.baseDuration = 0.6f;
            base.damageCoefficient = 6.2f;
            base.force = 900f;
            base.minSpread = 0f;
            base.maxSpread = 0f;
            base.recoilAmplitude = 0.8f;
            base.bloom = 0f;
            base.OnEnter();
        }
    }
}
