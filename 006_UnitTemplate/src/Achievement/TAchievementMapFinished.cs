/*
 * Counts completed maps of one difficulty toward NumberOfMaps. Three flags choose the difficulty,
 * and the constraint method requires exactly one of them to be set. A completion event adds one to
 * Done only when its difficulty flag is true and the achievement keeps that difficulty. GetDoc
 * picks its text from the same flags. Each qualifying event adds one, with no check that the map
 * differs from earlier ones.
 */
using Common.Avatar;
using Common.Interface;
using Common.ODX;

namespace UnitTemplate.Achievement
{
    [ODXDoc(Name = "Map Finished", Tip = "Map Finished  (only once per map).")]
    public class TAchievementMapFinished : TAchievementCommon
    {
        /// <summary>
        /// Number of map 
        /// </summary>
        [ODXAttribute, ODXConstraintIsIntStrictlyPositive(Tip = "Number of maps (only once per map).")]
        public int NumberOfMaps;

        /// <summary>
        /// Keep Easy ?
        /// </summary>
        [ODXAttribute, ODXConstraintIsBoolean(Tip = "Are Easy maps counted.")]
        public bool KeepEasy;

        /// <summary>
        /// Keep Normal ?
        /// </summary>
        [ODXAttribute, ODXConstraintIsBoolean(Tip = "Are Normal maps counted.")]
        public bool KeepNormal;

        /// <summary>
        /// Keep Hard?
        /// </summary>
        [ODXAttribute, ODXConstraintIsBoolean(Tip = "Are Hard maps counted.")]
        public bool KeepHard;

        /// <summary>
        /// Multi-Constraint
        /// </summary>
        /// <param name="error">error</param>
        /// <returns>ok?</returns>
        [ODXConstraintMethod]
        public bool IsConstraintMultiOk(out string error)
        {
            // Counts how many flags are set; the result must be exactly one.
            int checkForOne = 0;
            if (this.KeepEasy)
            {
                checkForOne++;
            }
            if (this.KeepNormal)
            {
                checkForOne++;
            }
            if (this.KeepHard)
            {
                checkForOne++;
            }
            // Both zero flags and two or three flags fail. For example, Easy plus Hard gives 2 and
            // the error text, and no flags gives 0 and the same error.
            if (checkForOne != 1)
            {
                error = "One and only one Easy/Normal/Hard mode must be selected";
                return false;
            }
            // On success, error is set to null, since an out parameter must be assigned on every
            // path.
            error = null;
            // all done, no error
            return true;
        }

        public TAchievementMapFinished()
        {
        }

        public override bool IsMax()
        {
            return false;
        }

        public override bool IsCompleted(int done, out double proportionDone, out int toDo)
        {
            // calculate proportion
            proportionDone = CalculateProportionDone(done, NumberOfMaps);
            toDo = NumberOfMaps;
            return done >= NumberOfMaps;
        }

        public override bool OnMapCompleted(TUserAchievement userAchievement, bool easy, bool normal, bool hard)
        {
            // The checks run Easy, then Normal, then Hard, and the first kept difficulty whose
            // event flag is set adds one and returns. With only KeepHard set, an event with hard
            // true counts, while an event with only easy true falls through to false.
            if (this.KeepEasy)
            {
                if (easy)
                {
                    return this.ReturnCommonPlusOne(userAchievement);
                }
            }
            if (this.KeepNormal)
            {
                if (normal)
                {
                    return this.ReturnCommonPlusOne(userAchievement);
                }
            }
            if (this.KeepHard)
            {
                if (hard)
                {
                    return this.ReturnCommonPlusOne(userAchievement);
                }
            }

            // No kept difficulty matched, so Done is untouched and no progress message is sent.
            return false;
        }

        public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue, global::Common.Unit.IGetUnitTypeById getUnitTypeById, IGetArtifactById getArtifactById)
        {
            // Relies on exactly one flag being set; with no flags set, the code falls through to
            // the Hard text.
            if (this.KeepEasy)
            {
                return new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "Complete {0} maps in Easy mode", this.NumberOfMaps), true);
            }
            if (this.KeepNormal)
            {
                return new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "Complete {0} maps in Normal mode", this.NumberOfMaps), true);
            }
            return new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "Complete {0} maps in Hard mode", this.NumberOfMaps), true);

        }
    }
}
