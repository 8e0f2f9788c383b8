/*
 * Holds the editor-configured data for a mover-talker unit: icon, speed, vision radius, and rest
 * and move FX, each range-checked through its ODX attribute. Overrides expose these values to the
 * engine and always report the unit as light. Validation adds a size limit on top of the base
 * checks. CreateUnitType builds a TUnitTemplateMoverTalker from this data and the FX timing table.
 */
using Common.CommandBase;
using Common.Generic;
using Common.Geom;
using Common.ODX;
using Common.Unit;
using Message.Ressource;
using Message.Unit;

namespace UnitTemplate.UnitType {

[ODXDoc(Name="Mover Talker", Tip="Invulnerable unit who can talk to player.")]
public class TUnitTemplateDataMoverTalker : TUnitTemplateData {

    [ODXAttribute, ODXConstraintIsImage(Tip="User interface icon for unit.")]public int Icon;
    /// <summary>
    /// The attribute limits Speed to 0.1–10, and GetSpeed returns it for every unit regardless of
    /// state.
    /// </summary>
    [ODXAttribute, ODXConstraintIsDoubleBorne(Min=0.1, Max=10.0, Tip="Movement speed.\nIndicative values:\n- Human: 1~3\n- Vehicle: 0.5~3\n")]public double Speed;
    [ODXAttribute, ODXConstraintIsDoubleBorne(Min=0.0, Max=15.0, Tip="Only units within this radius can be seen, from center of unit.")]public double VisionRadius;
    [ODXAttribute, ODXConstraintIsFXInfinite(Tip="FX played when unit is not doing anothing.")]public int RestFX;
    [ODXAttribute, ODXConstraintIsFXInfinite(Tip="FX played when unit is moving.")]public int MoveFX;

    public TUnitTemplateDataMoverTalker() {
    }

    public override int GetIconImageVer(TUnit unit, Message.Interface.IRessourceLoader ressourceLoader) {
        return Icon;
    }
    public override double GetSpeed(TUnit unit) {
        return Speed;
    }
    public override double GetVisionRadius() {
        return VisionRadius;
    }

    /// <summary>
    /// Returns true unconditionally for this data type.
    /// </summary>
    public override bool IsALightUnit() {
        return true;
    }

    public override bool IsOk(out string error, IGetFXById getFXById, IGetResourceById getResourceByIdOrNull) {
        // An error from the base check is returned unchanged. The size rule runs only after the
        // base check passes.
        bool _ok = base.IsOk(out error, getFXById, getResourceByIdOrNull);
        if (_ok) {
            // Each axis is checked on its own. Example: a DefaultSize of 4:2 fails with the
            // message below, while 3:3 passes.
            if (DefaultSize.X > 3 || DefaultSize.Y > 3) {
                error = "DefaultSize is "+DefaultSize.ToString()+" but moving units should not exceed 3:3";
                return false;
            }
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// The FX-to-time-interval table is handed to the new unit type unchanged.
    /// </summary>
    protected override TUnitType CreateUnitType(TDictionary<int, TTimeInterval> dicoFXToTimeInterval) {
        return new TUnitTemplateMoverTalker(this, dicoFXToTimeInterval);
    }

    /// <summary>
    /// Returns the same value as GetVisionRadius.
    /// </summary>
    public double GetVisionRange() {
        return this.VisionRadius;
    }
}
}
