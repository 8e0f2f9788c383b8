/*
 * Returns the TCommand for an FX, given an idFXVer integer.
 */
using System;
using Common.CommandBase;

namespace Common.ODX
{
    public interface IGetFXById
    {
        TCommand GetFX(Int32 idFXVer);
    }
}
