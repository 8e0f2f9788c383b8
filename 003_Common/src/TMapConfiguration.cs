/*
 * Defines what a map configuration must supply (validation, XP and diamond reward, documentation
 * text and a completion check), plus a campaign variant that returns fixed values given at
 * construction instead of computing anything from the world.
 */
using Common.Base;
using System. Text;
using Common. ODX ;
using Common. Unit ;

namespace Common. World
{
    public abstract class TMapConfiguration : TSuper
    {
        #region virtual methods.
        #region real methods
        public abstract bool IsOk(out string error);
        public abstract TXPResult CalculateXP(TWorld world, TPeople playerPeople);
        public abstract string GetDocumentation(TScenarioType scenarioType);
        public abstract bool AlreadyCompletedAtThisDifficulty(out int diamondToWin);
        #endregion
        #endregion
    }

    public class TMapConfigurationCampaign : TMapConfiguration
    {
        #region members
        int m_XP;
        int m_DiamondWon;
        public bool IsAttemptToCompleteCampaign;
        #endregion

        #region Constructor
        public TMapConfigurationCampaign(int xp, int diamondWon, bool isAttemptToCompleteCampaign)
        {
            m_XP = xp;
            m_DiamondWon = diamondWon;
            IsAttemptToCompleteCampaign = isAttemptToCompleteCampaign;
        }
        #endregion

        #region
        /// <summary>
        /// The campaign variant has nothing to validate, so it always reports success with a null
        /// error.
        /// </summary>
        public override bool IsOk(out string error)
        {
            error = null;
            return true;
        }

        /// <summary>
        /// World and people are ignored; the result carries exactly the XP and diamond counts
        /// passed to the constructor.
        /// </summary>
        public override TXPResult CalculateXP(TWorld world, TPeople playerPeople)
        {
            TXPResult result = new TXPResult();
            result.SetXP(m_XP);
            result.SetDiamondWon(m_DiamondWon);
            return result;
        }

        public override string GetDocumentation(TScenarioType scenarioType)
        {
            return "";
        }

        /// <summary>
        /// Reports completed when no diamonds remain to be won: with m_DiamondWon 0 it returns true
        /// and diamondToWin 0; with 5 it returns false and diamondToWin 5.
        /// </summary>
        public override bool AlreadyCompletedAtThisDifficulty(out int diamondToWin)
        {
            diamondToWin = m_DiamondWon;
            return (m_DiamondWon == 0);
        }
        #endregion
    }
}
