/*
 * Passes every argument unchanged to the common unit client data. The Unity world client creates
 * one for each unit, giving it the loader's resource loader for FX lookup.
 */
using UnityEngine;


using Client;

using Common.Geom;
using Common.ODX;
using Common.Unit;
using Common.World;

using Player.UnitType;

namespace Player
{
    public class TUnitClientDataUnity : TUnitClientDataCommon
    {
        public TUnitClientDataUnity(TUnit unit, ISendAIRequest sendAIRequest, bool isMovingUnit, bool isScanningUnit, bool isScannableUnit, IGetFXById getFXById)
            : base(unit, sendAIRequest, isMovingUnit, isScanningUnit, isScannableUnit, getFXById)
        {}
    }
}
