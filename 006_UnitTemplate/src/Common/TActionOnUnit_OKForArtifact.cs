/*
 * Adds no members to TActionOnUnit, so it differs from its base only as a distinct type.
 */
namespace UnitTemplate.Common
{
  public abstract class TActionOnUnit_OKForArtifact : TActionOnUnit
  {
    public TActionOnUnit_OKForArtifact()
    {
    }
  }
}
