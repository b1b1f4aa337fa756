/*
 * Defines the chassis component, which adds one canalizing skill to the base component and turns
 * that skill's value and the base weight into speed, acceleration and reliability figures.
 * Improvement data raises the canalizing level after the base copy has run. getType and Clone hide
 * the base members with new, so calls made through an MQRComponent reference reach the base
 * versions.
 */
namespace common.model
{
    public class MQRAerodynamic : MQRComponent
    {
        public const float MIN_CANALIZING = 10f;
        public const float MAX_CANALIZING = 100f;
        public const float CANALIZING_VALUE_ADAPTER = 2500;
        public const float WEIGHT_VALUE_ADAPTER = 1300;
        public const float CANALIZING_TIME_ADAPTER = 9;
        public const float WEIGHT_TIME_ADAPTER = 7;

        public MQRAerodynamic() : base()
        {
            this.addSkill(new MSkill("canalizing", 1, string.Empty));
            this.Name = "Chassis";
        }

        new public MQRAerodynamic Clone()
        {
            return (MQRAerodynamic)base.Clone();
        }

        protected override MQRComponent copyImproveData(MQRComponent c)
        {
            base.copyImproveData(c);

            MSkill sk = base.getSkillByName("canalizing");

            if (sk != null && c.ImproveData != null)
            {            
                sk.setLevel(sk.Level + c.ImproveData.Canalizing);
            }

            return this;

        }

        new public MQRComponent.CompType getType()
        {
            return CompType.Chassis;
        }

        /// <summary>
        /// Scales the weighted maximum by canalizing over 100: canalizing 50 with maxSpeed 200 and
        /// weight 0.5 gives 50 * 100 / 100 = 50.
        /// </summary>
        public float getMaxSpeed(float maxSpeed, float speedWeight)
        {
            return getSkillByName("canalizing").getValue() * ( (maxSpeed * speedWeight) / MAX_CANALIZING );
        }

        public float getMaxAcceleration(float maxAcc, float accWeight)
        {
            return getSkillByName("canalizing").getValue() * ( (maxAcc * accWeight) / MAX_CANALIZING );
        }

        public float getReliability(float maxRel, float relWeight)
        {
            return getWeight() * ((maxRel * relWeight) / MAX_WEIGHT);
        }

        /// <summary>
        /// A zero cutRate becomes 1 so the division never divides by zero, and switcher is
        /// truncated to int, so 1.9 picks the positive branch. With canalizing 60, minRelCut 10 and
        /// cutRate 2, positive gives 70/2/100 = 0.35 and negative gives 50/2/100 = 0.25.
        /// </summary>
        public float getSpeedFactor(float minRelCut, float cutRate, float switcher) {
            cutRate = cutRate!=0 ? cutRate : 1;
            return ( (int)switcher == 1 ? getPositiveSpeedFactor(minRelCut, cutRate) : getNegativeSpeedFactor(minRelCut, cutRate) );
        }

        private float getPositiveSpeedFactor(float minRel, float cutRate) {
            return  ( getSkillByName("canalizing").getValue() + minRel) / cutRate / 100;
        }

        private float getNegativeSpeedFactor(float minRel, float cutRate) {
            return  ( 100 - getSkillByName("canalizing").getValue() + minRel) / cutRate / 100;
        }

        /// <summary>
        /// Same shape as getSpeedFactor, but driven by the base weight instead of canalizing.
        /// </summary>
        public float getRelFactor(float minRel, float cutRate, float switcher) {
            cutRate = cutRate!=0 ? cutRate : 1;
            return ( (int)switcher == 1 ? getPositiveRelFactor(minRel, cutRate) : getNegativeRelFactor(minRel, cutRate) );
        }

        private float getPositiveRelFactor(float minRel, float relCut) {
            return  ( getWeight() + minRel) / relCut / 100;
        }

        private float getNegativeRelFactor(float minRel, float relCut) {
            return  ( 100 - getWeight() + minRel) / relCut / 100;
        }

    }
}
