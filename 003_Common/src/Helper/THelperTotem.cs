/*
 * Reports whether a unit carries the totem marker property; only the property's presence is
 * checked.
 */
using Common.Base;
using Common.Unit;

namespace Common.Helper
{
    public class THelperTotem : THelperProperty
    {
        public static bool IsTotem(TUnit unit)
        {
            return DoesPropertyExists(unit, (TString)"/Totem/IsTotem");
        }
    }
}
