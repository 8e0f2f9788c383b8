/*
 * Pairs a category name and a type name with a level; TCaracteristics.SkillValuesAlreadyIncreased
 * adds up these levels.
 */
using Common.Generic;
using Common.ODX;

namespace Common.Avatar
{
    public class TBonusAndSkillLevel : TSuper
    {
        [ODX]
        public string CategoryNameToTranslate;

        [ODX]
        public string TypeNameToTranslate;

        [ODX]
        public int Level;

        public TBonusAndSkillLevel()
        {
        }
    }
}
