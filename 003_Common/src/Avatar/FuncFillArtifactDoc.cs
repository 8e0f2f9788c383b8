/*
 * Delegate that returns a TInterfaceBuilder for an artifact, given a localizer, mode flags and an
 * echelon.
 */
using Common.Interface;

namespace Common.Avatar
{
    public delegate TInterfaceBuilder FuncFillArtifactDoc(TArtifact artifact, IGetI18NValue getI18NValue, bool isArcadeMode, bool isSmall, int echelon);
}
