/*
 * Declares a graphic descriptor with no members of its own; all of its behavior comes from
 * TGraphicDescriptor.
 */
using Client.Loader;
using Client.View;
using Common.CommandBase;
using Common.Generic;
using Common.Unit;
using Player.UnitType;

namespace GraphicDescriptor
{
    public class TGraphicDescriptorBalise : TGraphicDescriptor
    {
        #region Methods
        #endregion
    }
}
