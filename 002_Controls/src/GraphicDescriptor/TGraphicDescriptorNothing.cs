/*
 * A descriptor type that adds nothing to TGraphicDescriptor.
 */
using Player.UnitType;

namespace GraphicDescriptor
{
  public class TGraphicDescriptorNothing : TGraphicDescriptor 
  {
  }
}
