/*
 * Skill state descriptor that does nothing. It documents itself as a translated "Do Nothing" text,
 * leaves weapons unchanged and never reports itself as running.
 */
using Common.Avatar;
using Common.CommandBase;
using Common.Interface;
using Common.ODX;
using Common.Unit;
using Common;

namespace UnitTemplate.Skill
{
    [ODXDoc(Name="Do Nothing", Tip="Do Nothing.")]
    public class TStateDescriptorDoNothing : TStateDescriptorNoState
	{
        public TStateDescriptorDoNothing()
        {
        }
        
        public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue)
        {
            return new TInterfaceBuilderTranslatedText("Do Nothing", true, false);
        }
                
        public override void ModifyWeapon(TUnit unit, TWeapon weapon)
        {
        }

        /// <summary>
        /// Always reports not running and sets the remaining time to zero, because this state has
        /// no effect to track.
        /// </summary>
        public override bool IsRunning(TSkill skill, TUnit unit, out double remainingTimeOrZeroForInfinite)
        {
            remainingTimeOrZeroForInfinite = 0.0;
            return false;
        }
	}
}
