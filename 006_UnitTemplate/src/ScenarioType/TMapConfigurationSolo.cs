/*
 * Defines the solo map configuration, which scores experience from a list of weighted parts. IsOk
 * checks the list before it is used. CalculateXP turns each part's completion into points.
 * GetDocumentation builds the objective text that the scenario's GetInstructions returns. The
 * parts' percents act as weights and must add up to exactly 100. A solo map never reports itself
 * as already completed.
 */
namespace UnitTemplate.ScenarioType
{
    using System;
    using global::Common.Generic;
    using global::Common.ODX;
    using global::Common.Unit;
    using global::Common.World;
    using UnitTemplate.Common;

    [ODXDoc(Name = "Solo", Tip = "Default for solo map.")]
    public class TMapConfigurationSolo : TMapConfiguration
    {
        [ODXAttribute]
        [ODXConstraintIsListNotEmptyAndConstraintOK(Tip = "XP part list, Total must be 100%.")]
        public TList<TXPPart> XPPartList;

        public TMapConfigurationSolo()
        {
        }

        /// <summary>
        /// Checks run in this order: a null or empty list fails first, then the first part whose
        /// own IsOk fails (its error is passed out), and only then the percent total. For example,
        /// parts of 40 and 50 are each valid but sum to 90, so the total error is returned.
        /// </summary>
        public override bool IsOk(out string error)
        {
            if (XPPartList == null || XPPartList.Count == 0)
            {
                error = "XPPartList must constain elements";
                return false;
            }

            var total = 0;
            foreach (var xpPart in XPPartList)
            {
                total += xpPart.Percent;
                if (!xpPart.IsOk(out error))
                {
                    return false;
                }
            }

            if (total == 100)
            {
                error = null;
                return true;
            }

            error = "Total percent must be 100%.";
            return false;
        }

        public override TXPResult CalculateXP(TWorld world, TPeople playerPeople)
        {
            var xpResult = new TXPResult();

            var xp = 0;
            foreach (var xpPart in this.XPPartList)
            {
                // Floors the completion proportion times 10 times the part's percent. A part that
                // is 0.5 done with 40 percent gives floor(0.5 * 10 * 40) = 200. Parts summing to
                // 100 percent, each at a proportion of 1.0, give 1000 in total.
                var xpCategory = Convert.ToInt32(Math.Floor(xpPart.ProportionDone(world, playerPeople) * 10 * xpPart.Percent));
                var xpResultLine = new TXPResultLine(xpPart.Category, xpCategory, xpPart.Percent, xpPart.Best);
                xp += xpCategory;
            }

            xpResult.SetXP(xp);
            return xpResult;
        }

        public override string GetDocumentation(TScenarioType scenarioType)
        {
            var docu = "Objectives:" + Environment.NewLine + Environment.NewLine + scenarioType.MainObjective() + Environment.NewLine;
            var firstPart = true;
            foreach (var xpPart in XPPartList)
            {
                // A newline is added before every part except the first, so no separator comes
                // before the first part's text.
                if (!firstPart)
                {
                    docu += Environment.NewLine;
                }

                docu += xpPart.GetDocumentation();
                firstPart = false;
            }

            return docu;
        }

        /// <summary>
        /// Solo maps report no prior completion and zero diamonds to win.
        /// </summary>
        public override bool AlreadyCompletedAtThisDifficulty(out int diamondToWin)
        {
            diamondToWin = 0;
            return false;
        }
    }
}
