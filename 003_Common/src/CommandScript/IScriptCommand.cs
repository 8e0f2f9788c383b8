/*
 * Script command contract: check validity against a world, returning an error text through out,
 * and accept an optional log.
 */
using Common.Generic;
using Common.Helper;
using Common.Interface;
using Common.Unit;
using Common.World;

namespace Common.CommandScript
{
    public interface IScriptCommand
    {
        bool IsValid(TWorld world, out string error);
        void SetLogScript(ILog logScriptOrNull);
    }
}
