/*
 * Read-only context bundle: the world, a killed flag, a unit, a mobile, local variables and a
 * charm. Every member is a getter with no setter.
 */
using System;
using Common.Avatar;
using Common.CommandBase;
using Common.Generic;
using Common.Geom;
using Common.Interface;
using Common.RealTime;
using Common.Unit;

namespace Common.World
{
    public interface IContextGetter
    {
        TWorld World { get; }
        Boolean Killed { get; }
        TUnit Unit { get; }
        TMobile Mobile { get; }
        TLocalVariable LocalVariable { get; }
        TCharm Charm { get; }
    }
}
