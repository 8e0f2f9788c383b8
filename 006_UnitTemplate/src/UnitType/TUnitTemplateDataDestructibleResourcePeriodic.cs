/*
 * Holds the editor-set settings of a destructible unit that gives a resource to its owner at set
 * intervals. Each field carries ODX attributes that bound or type-check its value. CreateUnitType
 * turns this data into a TUnitTemplateDestructibleResourcePeriodic, which does the runtime work.
 * The interface icon is taken from the WaitFX effect through GetImageVerFromFX.
 */
using System.Linq;
using Common;
using Common.CommandBase;
using Common.Generic;
using Common.ODX;
using Common.Unit;
using Message.Unit;
using Message.Interface;

namespace UnitTemplate.UnitType
{
// external class -----------   

[ODXDoc(Name = "Destructible Periodic Resource", Tip = "Has impact on unit vision and movement. Periodically increase a resource if owner is not neutral. Can be destroyed.")]
    public class TUnitTemplateDataDestructibleResourcePeriodic : TUnitTemplateDataWithPV
    {
    // property

    [ODXAttribute] [ODXConstraintIsImage(Tip = "User interface icon for unit.")]
    public int Icon;

    [ODXAttribute] [ODXConstraintIsFXInfinite(Tip = "FX between distributions.")]
    public int WaitFX;
    
    /// <summary>
    /// The constraint keeps the interval between 1 and 120 seconds, so a value of 0 or of 300 fails
    /// the check.
    /// </summary>
    [ODXAttribute] [ODXConstraintIsDoubleBorne(Max = 120, Min = 1, Tip = "Waiting time in seconds between distributions.")]
    public double WaitingTimeBetweenDistributions;

    [ODXAttribute] [ODXConstraintIsFXConstant(Tip = "FX before distribution.")]
    public int PreDistributionFX;
    
    [ODXAttribute] [ODXConstraintIsFXConstant(Tip = "FX after distribution.")]
    public int PostDistributionFX;
    
    [ODXAttribute] [ODXConstraintIsFXInfinite(Tip = "FX when there is no more resource stock to distribute.")]
    public int EmptyFX;
    
    /// <summary>
    /// Must be a resource type that passes the not-stable constraint; other resource types fail the
    /// check.
    /// </summary>
    [ODXAttribute] [ODXConstraintIsResourceNotStable(Tip = "Resource type given to proprietary people each period, if it is not neutral.")]
    public int ResourceType;
    
    /// <summary>
    /// Strictly positive, so the smallest valid quantity per period is 1.
    /// </summary>
    [ODXAttribute] [ODXConstraintIsIntStrictlyPositive(Tip = "Resource quantity given to proprietary people each period, if it is not neutral.")]
    public int DefaultResourceQuantity;
    
    /// <summary>
    /// Strictly positive like the per-period quantity, so a stock of 0 fails the check.
    /// </summary>
    [ODXAttribute] [ODXConstraintIsIntStrictlyPositive(Tip = "Total Resource stock.")]
    public int DefaultResourceTotalStock;
    
    [ODXAttribute] [ODXConstraintIsBoolean(Tip = "Can proprietary change?")]
    public bool CanProprietaryChange;
    
    /// <summary>
    /// Stored as polygon text and checked by the polygon constraint, like VisionBlockedPolygon
    /// below.
    /// </summary>
    [ODXAttribute] [ODXConstraintIsPolygon(Tip = "Ground occupation of unit.")]
    public string GroundCollision;
    
    [ODXAttribute] [ODXConstraintIsBoolean(Tip = "Can light units pass through?")]
    public bool IsGroundBlockedForLightUnit;
    
    [ODXAttribute] [ODXConstraintIsPolygon(Tip = "Vision occupation of unit.")]
    public string VisionBlockedPolygon;

    /// <summary>
    /// Only this boolean is stored here; how it combines with VisionBlockedPolygon is left to the
    /// runtime type.
    /// </summary>
    [ODXAttribute] [ODXConstraintIsBoolean(Tip = "Can a unit seeing from inside and close to the border see outside?")]
    public bool IsVisionFullyBlocked;
    
    // UnitCreator
    protected override TUnitType CreateUnitType(TDictionary<int, TTimeInterval> dicoFXToTimeInterval)  { return new TUnitTemplateDestructibleResourcePeriodic(this, dicoFXToTimeInterval); }

    // T_GameTemplateData implementation
    public override int GetIconImageVer(TUnit unitOrNull, IRessourceLoader ressourceLoader)           { return GetImageVerFromFX(WaitFX, ressourceLoader); }
    }
}
