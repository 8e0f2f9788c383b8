/*
 * Holds the editor-configured data for an artifact that a player Avatar can catch: how it is
 * chosen, chances for each quality tier, and whether it sits in a box or never respawns. The
 * constraint method checks rules that span several fields. CreateUnitType turns this data into a
 * TUnitTemplateArtifact unit type. The Fake subclass only swaps in a root database name supplied
 * at construction.
 */
namespace UnitTemplate.UnitType
{
    using global::Common;
    using global::Common.CommandBase;
    using global::Common.Generic;
    using global::Common.Helper;
    using global::Common.ODX;
    using global::Common.Unit;
    using Message.Base;
    using Message.Helper;
    using Message.Interface;
    using Message.Ressource;
    using Message.Unit;
    using UnitTemplate.Common;

    #region TUnitTemplateDataArtifact

    [ODXDoc(Name = "Artifact", Tip = "Artifact that can be caught by player Avatar.")]
    public class TUnitTemplateDataArtifact : TUnitTemplateData
    {
        [ODXAttribute]
        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "How artifact is chosen.")]
        public TArtifactGetter ArtifactGetter;

        [ODXAttribute]
        [ODXConstraintIsDoubleBorne(Tip = "Percent chance to spawn an Uncommon quality Artifact", Min = 0, Max = 100)]
        public double PercentUncommonQuality;

        [ODXAttribute]
        [ODXConstraintIsDoubleBorne(Tip = "Percent chance to spawn a Rare quality Artifact", Min = 0, Max = 100)]
        public double PercentRareQuality;

        [ODXAttribute]
        [ODXConstraintIsDoubleBorne(Tip = "Percent chance to spawn an Epic quality Artifact", Min = 0, Max = 100)]
        public double PercentEpicQuality;

        [ODXAttribute]
        [ODXConstraintIsBoolean(Tip = "If TRUE, Artifact is displayed as a box, which needs to be open by the Avatar.")]
        public bool IsInABox;

        [ODXAttribute]
        [ODXConstraintIsBoolean(Tip = "If TRUE, Artifact is never respawned on the map after beeing taken.")]
        public bool IsPersistent;

        /// <summary>
        /// The percentage rule runs first, so when both rules fail only the percentage error is
        /// reported.
        /// </summary>
        [ODXConstraintMethodAttribute]
        public bool IsConstraintMultiOk(out string error)
        {
            double totalPercentChanceForNonExceptionalArtifact = PercentUncommonQuality + PercentRareQuality + PercentEpicQuality;
            // Totals up to 100.01 still pass; for example 40 + 40 + 20.5 = 100.5 fails, while 50 +
            // 30 + 20.005 = 100.005 passes.
            if (totalPercentChanceForNonExceptionalArtifact > 100.01)
            {
                error = "PercentUncommonQuality + PercentRareQuality + PercentEpicQuality must be <= 100";
                return false;
            }

            // A box and persistence are mutually exclusive, so only three of the four flag
            // combinations are accepted.
            if (IsInABox && IsPersistent)
            {
                error = "IsInABox and IsPersistent can't be both true";
                return false;
            }

            // The out parameter must be set on every path; success reports a null error.
            error = null;
            return true;
        }

        protected override TUnitType CreateUnitType(TDictionary<int, TTimeInterval> dicoFXToTimeInterval)
        {
            // Passes this data object and the FX interval map to the new unit type, which keeps
            // both.
            return new TUnitTemplateArtifact(this, dicoFXToTimeInterval);
        }

        public override int GetIconImageVer(TUnit unitOrNull, IRessourceLoader ressourceLoader)
        {
            // The same editor artifact icon is returned whatever unit or loader is passed.
            return TConst.GetSingleton().Image.Editor.ArtifactIcon;
        }
    }

    #endregion

    /// <summary>
    /// Same constraints and unit type as the real artifact data; only RootDatabaseName differs.
    /// </summary>
    public class TUnitTemplateDataArtifactFake : TUnitTemplateDataArtifact
    {
        #region members

        private string m_RootDatabaseName;

        #endregion

        #region construct

        public TUnitTemplateDataArtifactFake(string rootDatabaseName)
        {
            // The name is stored as given; no check is made on it.
            m_RootDatabaseName = rootDatabaseName;
        }

        #endregion

        #region override

        public override string RootDatabaseName
        {
            get
            {
                return m_RootDatabaseName;
            }
        }

        #endregion
    }
}
