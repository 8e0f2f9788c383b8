using Common.Avatar;
using Common.Interface;
using Common.Unit;

namespace UnitTemplate.Common
{
    /// <summary>
    /// Base of the charm types of the unit templates: it shows the charm duration in the doc.
    /// </summary>
    public abstract class TCharmTypeCommon : TCharmType
    {
        /// <summary>
        /// Artifact lookup shared by every charm type, set by RegisterUnitTemplate.FinishGlobalObjects.
        /// </summary>
        public static IGetArtifactById m_GetArtifactById;

        public TCharmTypeCommon()
            : base()
        {
        }

        public TCharmTypeCommon(double durationInSeconds, int fx)
            : base(durationInSeconds, fx)
        {
        }

        /// <summary>
        /// A "Duration Ns" line, or null for an infinite charm (duration 0).
        /// </summary>
        public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue)
        {
            if (DurationInSeconds == 0)
                return null;
            return new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "Duration {0}s", DurationInSeconds), true);
        }
    }
}
