/*
 * Declares validation attributes that each check one kind of field value (an FX schedule, an
 * integer reference id, a double, a polygon string, a list, a 2D vector, a unit or faction
 * reference) and report the outcome as a bool plus an error message that is null whenever the
 * check passes. Each attribute overrides IsOk or a more specific hook such as IsFXOk,
 * IsResourceOk, IsUnitOk or IsPeopleOk. It pairs that hook with ConstraintDoc, which describes the
 * rule in words or returns null. Many integer constraints come in pairs: the "defined" form needs
 * a value above 0 and the "or null" form also accepts 0. The list constraints recurse into every
 * element through the ODX type data, so one failing nested object fails the whole list with a
 * prefixed message. The file ends with an abstract holder that groups types by category and builds
 * objects of those types through the ODX singleton.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Collections.Generic;


using Common.Base;
using Common.CommandBase;
using Common.Generic;
using Common.Geom;
using Common.Unit;
using Common.World;

using Common;

namespace Common.ODX {
    #region FX
    /// <summary>
    /// Accepts an FX only when its schedule is finite, longer than zero, and has equal minimum and
    /// maximum durations. For example, a schedule of 2 to 2 seconds passes, while 1 to 3 seconds
    /// fails as not constant.
    /// </summary>
    public class ODXConstraintIsFXConstantAndNotZeroAttribute : ODXConstraintIsFXNotNullAttribute {
        public override bool IsFXOk(TCommand command, out string error) {
            TTimeInterval scheduleData = command.GetScheduleData();
            // Both flags are tested because a schedule that is not infinite may still be able to
            // become infinite. Either case is rejected before any duration is compared.
            if (scheduleData.IsInfinite || scheduleData.CanBeInfinite) {
                error = "FX must be Finite";
                return false;
            }
            // Tested on MinDuration before the equality check, so a 0-to-0 schedule is reported as
            // zero rather than passing as constant.
            if (scheduleData.MinDuration <= 0.0) {
                error = "FX duration must not be Zero";
                return false;
            }
            // Exact double equality is used, so any difference between the two bounds fails this
            // test, however small.
            if (scheduleData.MinDuration != scheduleData.MaxDuration) {
                error = "FX duration must be constant";
                return false;
            }
            error = null;
            return true;
        }
        public override string ConstraintDoc {
            get {
                return "FX must be defined and Finite, with a constant time execution, but not instantaneous.";
            }
        }
    }

    /// <summary>
    /// Same checks as the finite constant form, except that a schedule which is definitely infinite
    /// is accepted outright.
    /// </summary>
    public class ODXConstraintIsFXInfiniteOrConstantAndNotZeroAttribute : ODXConstraintIsFXNotNullAttribute {
        public override bool IsFXOk(TCommand command, out string error) {
            TTimeInterval scheduleData = command.GetScheduleData();
            // Tested first, so an infinite schedule returns before CanBeInfinite or the durations
            // are read. A schedule that merely can be infinite falls through and is rejected
            // below, with the same message as a non-constant one.
            if (scheduleData.IsInfinite) {
                error = null;
                return true;
            }
            if (scheduleData.CanBeInfinite) {
                error = "FX duration must be infinite or constant";
                return false;
            }
            if (scheduleData.MinDuration <= 0.0){
                error = "FX duration must not be Zero";
                return false;
            }
            if (scheduleData.MinDuration != scheduleData.MaxDuration) {
                error = "FX duration must be infinite or constant";
                return false;
            }
            error = null;
            return true;
        }
        public override string ConstraintDoc {
            get {
                return "FX must be defined and infinite, or with a constant time execution, but not instantaneous.";
            }
        }
    }

    /// <summary>
    /// Accepts a finite FX whose whole duration range lies inside MinDurationInSeconds to
    /// MaxDurationInSeconds, both ends inclusive.
    /// </summary>
    public class ODXConstraintIsFXBorneAttribute : ODXConstraintIsFXNotNullAttribute {
        /// <summary>
        /// Both bounds are 0 when not set on the attribute. In that case any schedule with a
        /// positive MaxDuration fails the upper check.
        /// </summary>
        public double MinDurationInSeconds { get; set; }
        public double MaxDurationInSeconds { get; set; }
        public override bool IsFXOk(TCommand command, out string error) {
            TTimeInterval scheduleData = command.GetScheduleData();
            if (scheduleData.IsInfinite || scheduleData.CanBeInfinite) {
                error = "FX must be Finite";
                return false;
            }
            // The schedule's minimum is compared with the lower bound and its maximum with the
            // upper bound. With bounds 1 and 5, a 2-to-4 second schedule passes, 0.5-to-4 fails
            // here, and 2-to-6 fails on the next test.
            if (scheduleData.MinDuration < MinDurationInSeconds) {
                // InvariantCulture keeps the decimal separator a dot whatever the machine locale
                // is, so 1.5 never appears as 1,5 in the message or in ConstraintDoc.
                error = "FX duration must be >= " + MinDurationInSeconds.ToString(CultureInfo.InvariantCulture);
                return false;
            }
            if (scheduleData.MaxDuration > MaxDurationInSeconds) {
                error = "FX duration must be <= " + MaxDurationInSeconds.ToString(CultureInfo.InvariantCulture);
                return false;
            }
            error = null;
            return true;
        }
        public override string ConstraintDoc {
            get {
                return "FX must be defined and Finite, with a time execution between " + MinDurationInSeconds.ToString(CultureInfo.InvariantCulture) + " and " + MaxDurationInSeconds.ToString(CultureInfo.InvariantCulture) + ".";
            }
        }
    }
    #endregion //FX

    #region Artifact/Image
    /// <summary>
    /// Image ids must be strictly positive; 0 and negative ids are rejected.
    /// </summary>
    public class ODXConstraintIsImageAttribute : ODXConstraintIntAttribute {
        public override bool IsOk(int value, out string error) {
            if (value > 0) {
                error = null;
                return true;
            }else{
                error = "Image must be defined";
                return false;
            }
        }
        public override string ConstraintDoc {
            get {
                return "Image must be defined.";
            }
        }
    }
    /// <summary>
    /// Widens the parent's rule to accept 0 as well, the value the "or NULL" wording in
    /// ConstraintDoc refers to; only negative ids fail.
    /// </summary>
    public class ODXConstraintIsImageOrNullAttribute : ODXConstraintIsImageAttribute {
        public override bool IsOk(int value, out string error) {
            if (value >= 0) {
                error = null;
                return true;
            } else {
                error = "Image must be defined";
                return false;
            }
        }
        public override string ConstraintDoc {
            get {
                return "Image must be defined or NULL.";
            }
        }
    }
    /// <summary>
    /// Adds CanBeNull so code holding only the abstract type can ask whether 0 is an accepted
    /// artifact id without calling IsOk.
    /// </summary>
    public abstract class ODXConstraintIsArtifactAttribute : ODXConstraintIntAttribute {
        public abstract bool CanBeNull {
            get;
        }
    }
    /// <summary>
    /// Requires an id above 0, and CanBeNull reports false to match.
    /// </summary>
    public class ODXConstraintIsArtifactNotNullAttribute : ODXConstraintIsArtifactAttribute {
        public override bool IsOk(int value, out string error) {
            if (value > 0) {
                error = null;
                return true;
            }else{
                error = "Artifact must be defined";
                return false;
            }
        }
        public override string ConstraintDoc {
            get {
                return "Artifact must be defined.";
            }
        }
        public override bool CanBeNull {
            get {
                return false;
            }
        }
    }
    /// <summary>
    /// Accepts 0 and any positive id and rejects negatives; CanBeNull reports true to match.
    /// </summary>
    public class ODXConstraintIsArtifactOrNullAttribute : ODXConstraintIsArtifactAttribute {
        public override bool IsOk(int value, out string error) {
            if (value >= 0) {
                error = null;
                return true;
            }else{
                error = "Artifact value can't be negative";
                return false;
            }
        }
        public override string ConstraintDoc {
            get {
                return "Artifact or NULL.";
            }
        }
        public override bool CanBeNull {
            get {
                return true;
            }
        }
    }
    #endregion //IMAGE

    #region Sound

    /// <summary>
    /// Unlike the image and artifact pairs, here the base sound constraint is the permissive one
    /// that accepts 0. The derived NotNull class narrows it to ids above 0.
    /// </summary>
    public class ODXConstraintIsSoundAttribute : ODXConstraintIntAttribute {
        public override bool IsOk(int value, out string error) {
            if (value >= 0) {
                error = null;
                return true;
            }else{
                error = "Sound or NULL";
                return false;
            }
        }
        public override string ConstraintDoc {
            get {
                return "Sound or NULL.";
            }
        }
    }

    /// <summary>
    /// Overrides both IsOk and ConstraintDoc, so the parent's "0 or more" rule is not consulted at
    /// all.
    /// </summary>
    public class ODXConstraintIsSoundNotNullAttribute : ODXConstraintIsSoundAttribute {
        public override bool IsOk(int value, out string error) {
            if (value > 0)
            {
                error = null;
                return true;
            }else{
                error = "Sound must be defined";
                return false;
            }
        }
        public override string ConstraintDoc {
            get {
                return "Sound must be defined.";
            }
        }
    }
    #endregion //SOUND

    #region Resource
    /// <summary>
    /// Splits the check in two. IsOk validates the raw id, which must be above 0, while
    /// IsResourceOk validates the resolved resource and here accepts anything, null included.
    /// </summary>
    public class ODXConstraintIsResourceAttribute : ODXConstraintResourceAttribute {
        public override bool IsOk(int value, out string error) {
            if (value > 0) {
                error = null;
                return true;
            }else{
                error = "Resource must be defined";
                return false;
            }
        }
        public override string ConstraintDoc {
            get {
                return "Resource must be defined.";
            }
        }
        public override bool IsResourceOk(TResource resource, out string error) {
            error = null;
            return true;
        }
        /// <summary>
        /// KeepStable and KeepNotStable tell callers which resources this constraint admits, by
        /// stability. The base answers true to both, and each derived class turns off the kind its
        /// IsResourceOk rejects, so the two answers stay consistent.
        /// </summary>
        public virtual bool KeepStable() {
            return true;
        }
        public virtual bool KeepNotStable() {
            return true;
        }
    }
    /// <summary>
    /// Requires a non-null resource whose IsStable flag is set. Null is rejected with its own
    /// message before the flag is read.
    /// </summary>
    public class ODXConstraintIsResourceStableAttribute : ODXConstraintIsResourceAttribute {
        public override bool IsResourceOk(TResource resource, out string error) {
            if (resource == null) {
                error = "Resource must not be NULL";
                return false;
            }
            if (resource.IsStable) {
                error = null;
                return true;
            } else {
                error = "Resource must be stable";
                return false;
            }
        }
        public override bool KeepNotStable() {
            return false;
        }
    }
    /// <summary>
    /// Mirror of the stable variant: null is still rejected, and a stable resource fails.
    /// </summary>
    public class ODXConstraintIsResourceNotStableAttribute : ODXConstraintIsResourceAttribute {
        public override bool IsResourceOk(TResource resource, out string error) {
            if (resource == null) {
                error = "Resource must not be NULL";
                return false;
            }
            if (resource.IsStable) {
                error = "Resource must not be stable";
                return false;
            }else{
                error = null;
                return true;
            }
        }
        public override bool KeepStable() {
            return false;
        }
    }
    #endregion //RESOURCE

    #region Int
    /// <summary>
    /// Lower bound only: 0 and every positive int pass, and a value of -1 gets the error.
    /// </summary>
    public class ODXConstraintIsIntPositiveOrZeroAttribute : ODXConstraintIntAttribute {
        public override bool IsOk(int value, out string error) {
            if (value < 0) {
                error = "Number must be positive or zero";
                return false;
            }else{
                error = null;
                return true;
            }
        }
        public override string ConstraintDoc {
            get {
                return "Field must be a positive or zero integer.";
            }
        }
    }
    /// <summary>
    /// Rejects 0 as well as negatives, so 1 is the smallest accepted value.
    /// </summary>
    public class ODXConstraintIsIntStrictlyPositiveAttribute : ODXConstraintIntAttribute {
        public override bool IsOk(int value, out string error) {
            if (value <= 0) {
                error = "Number must be strictly positive";
                return false;
            } else {
                error = null;
                return true;
            }
        }
        public override string ConstraintDoc {
            get {
                return "Field must be a strictly positive integer.";
            }
        }
    }
    /// <summary>
    /// Inclusive range check on Min and Max: with Min 1 and Max 10, the values 1 and 10 pass while
    /// 0 and 11 fail. Both bounds are 0 when unset, which leaves 0 as the only accepted value, and
    /// when Min exceeds Max no value passes.
    /// </summary>
    public class ODXConstraintIsIntBorneAttribute : ODXConstraintIntAttribute {
        public int Min { get; set; }
        public int Max { get; set; }
        public override bool IsOk(int value, out string error) {
            if (value < Min || value > Max) {
                // The message includes the actual value, so it shows what was found next to the
                // allowed range.
                error = "Number is "+value+" but must be between " + Min.ToString(CultureInfo.InvariantCulture) +" and "+ Max.ToString(CultureInfo.InvariantCulture);
                return false;
            } else {
                error = null;
                return true;
            }
        }
        public override string ConstraintDoc {
            get {
                return "Number must be between " + Min.ToString(CultureInfo.InvariantCulture) + " and " + Max.ToString(CultureInfo.InvariantCulture) + ".";
            }
        }
    }
    #endregion //INT

    #region Animation
    /// <summary>
    /// Animation ids must be above 0; 0 is treated as undefined.
    /// </summary>
    public class ODXConstraintIsAnimationAttribute : ODXConstraintIntAttribute {
        public override bool IsOk(int value, out string error) {
            if (value > 0) {
                error = null;
                return true;
            } else {
                error = "Animation must be defined";
                return false;
            }
        }
        public override string ConstraintDoc {
            get {
                return "Animation must be defined.";
            }
        }
    }
    #endregion //ANIMATION

    #region UnitType
    /// <summary>
    /// UnitType ids must be above 0; 0 is treated as undefined.
    /// </summary>
    public class ODXConstraintIsUnitTypeAttribute : ODXConstraintIntAttribute {
        public override bool IsOk(int value, out string error) {
            if (value > 0) {
                error = null;
                return true;
            } else {
                error = "UnitType must be defined";
                return false;
            }
        }
        public override string ConstraintDoc {
            get {
                return "UnitType must be defined.";
            }
        }
    }
    #endregion //UnitType

    #region I18NKey
    /// <summary>
    /// Accepts 0 as well as positive keys; only negative values fail.
    /// </summary>
    public class ODXConstraintIsI18NKeyAttribute : ODXConstraintIntAttribute {
        public override bool IsOk(int value, out string error) {
            if (value >= 0) {
                error = null;
                return true;
            } else {
                error = "I18NKey must be defined";
                return false;
            }
        }
        public override string ConstraintDoc {
            get {
                return "UnitType must be defined.";
            }
        }
    }
    #endregion //I18NKey

    #region map
    /// <summary>
    /// IsOk checks only the id, and ids above 0 pass.
    /// </summary>
    public class ODXConstraintIsMapAttribute : ODXConstraintIntAttribute {
        public bool OnlyValidated { get; set; }
        public bool OnlyWithNoUnitNeeded { get; set; }
        public bool AllowSinglePlayer { get; set; }
        public bool AllowMultiplayer { get; set; }
        public override bool IsOk(int value, out string error) {
            if (value > 0) {
                error = null;
                return true;
            } else {
                error = "Map must be defined";
                return false;
            }
        }
        public override string ConstraintDoc {
            get {
                return "Map must be defined.";
            }
        }
    }
    #endregion //map

    #region Double
    /// <summary>
    /// Written as a negated comparison so that NaN fails the check instead of slipping through,
    /// since every ordered comparison with NaN is false. 0.0 and negative values fail too.
    /// </summary>
    public class ODXConstraintIsDoubleStrictlyPositiveAttribute : ODXConstraintDoubleAttribute {
        public override bool IsOk(double value, out string error) {
            if (!(value > 0.0)) {
                error = "Number must be strictly positive";
                return false;
            } else {
                error = null;
                return true;
            }
        }
        public override string ConstraintDoc {
            get {
                return "Number must be strictly positive.";
            }
        }
    }
    /// <summary>
    /// Uses the same NaN-rejecting form but allows 0.0. -0.0 also passes because it compares equal
    /// to 0.0.
    /// </summary>
    public class ODXConstraintIsDoublePositiveOrZeroAttribute : ODXConstraintDoubleAttribute {
        public override bool IsOk(double value, out string error) {
            if (!(value >= 0.0)) {
                error = "Number must be positive or zero";
                return false;
            } else {
                error = null;
                return true;
            }
        }
        public override string ConstraintDoc {
            get {
                return "Number must be positive or zero.";
            }
        }
    }
    /// <summary>
    /// Inclusive range on Min and Max, both 0 when unset. With Min 0.5 and Max 2.0, the values 0.5
    /// and 2.0 pass, 2.01 fails, and NaN fails because the negated conjunction is true for it.
    /// </summary>
    public class ODXConstraintIsDoubleBorneAttribute : ODXConstraintDoubleAttribute {
        public double Min { get; set; }
        public double Max { get; set; }
        public override bool IsOk(double value, out string error) {
            if (!(value >= Min && value <= Max)) {
                error = "Number is " + value.ToString(CultureInfo.InvariantCulture) + " but must be between " + Min.ToString(CultureInfo.InvariantCulture) + " and " + Max.ToString(CultureInfo.InvariantCulture);
                return false;
            } else {
                error = null;
                return true;
            }
        }
        public override string ConstraintDoc {
            get {
                return "Number must be between " + Min.ToString(CultureInfo.InvariantCulture) + " and " + Max.ToString(CultureInfo.InvariantCulture) + ".";
            }
        }
    }

    #endregion //Double

    #region Polygon
    /// <summary>
    /// Accepts null, the empty string when the parser accepts it as a polygon, or a string that
    /// parses to a closed polygon of more than two points.
    /// </summary>
    public class ODXConstraintIsPolygonAttribute : ODXConstraintStringAttribute {
        public override bool IsOk(string value, out string error) {
            // The string is converted only after IsStringAPolygon accepts it, so
            // ConvertStringToPolygon never receives text the check has rejected.
            if (TPolygon2D.IsStringAPolygon(value)) {
                // Empty text passes without conversion, so it never reaches the closed and
                // point-count tests.
                if (value == "") {
                    error = null;
                    return true;
                } else {
                    TPolygon2D polygon = TPolygon2D.ConvertStringToPolygon(value);
                    // The polygon must be closed and have at least three points. A closed
                    // two-point shape still gets the "must be closed" message.
                    if (!polygon.IsOpen && polygon.Count>2) {
                        error = null;
                        return true;
                    } else {
                        error = "Polygon must be closed";
                        return false;
                    }
                }
            } else {
                // A string the parser rejects still passes when it is null, so only non-null text
                // that is not a polygon fails.
                if (value == null){
                    error = null;
                    return true;
                } else {
                    error = "Polygon must be defined";
                    return false;
                }
            }
        }
        public override string ConstraintDoc {
            get {
                return "Polygon must be defined.";
            }
        }
    }

    /// <summary>
    /// Stricter than its parent: empty text fails before any parsing, and a string the parser
    /// rejects fails with the same "must not be NULL" message.
    /// </summary>
    public class ODXConstraintIsPolygonNotNullAttribute : ODXConstraintIsPolygonAttribute {
        public override bool IsOk(string value, out string error) {
            if (value == "") {
                error = "Polygon must not be NULL";
                return false;
            } else {
                if (TPolygon2D.IsStringAPolygon(value)) {
                    TPolygon2D polygon = TPolygon2D.ConvertStringToPolygon(value);
                    if (!polygon.IsOpen && polygon.Count > 2) {
                        error = null;
                        return true;
                    } else {
                        error = "Polygon must be closed";
                        return false;
                    }
                } else {
                    error = "Polygon must not be NULL";
                    return false;
                }
            }
        }
        public override string ConstraintDoc {
            get {
                return "Polygon must not be NULL.";
            }
        }
    }
    #endregion

    #region String

    #region Generic String
    /// <summary>
    /// Accepts every string, null included, and its ConstraintDoc is empty, so attaching it marks a
    /// field as a string without restricting it.
    /// </summary>
    public class ODXConstraintIsStringAttribute : ODXConstraintStringAttribute {
        public override bool IsOk(string value, out string error) {
            error = null;
            return true;
        }
        public override string ConstraintDoc {
            get {
                return "";
            }
        }
    }

    public class ODXConstraintIsStringNotNullAttribute : ODXConstraintStringAttribute {
        public override bool IsOk(string value, out string error) {
            // Null and the empty string are both treated as undefined; any other string passes,
            // including one made only of spaces.
            if (value != null && value!="") {
                error = null;
                return true;
            }else{
                error = "String must be defined";
                return false;
            }
        }
        public override string ConstraintDoc {
            get {
                return "String must be defined.";
            }
        }
    }
    #endregion //Generic String
    #endregion //String

    #region List
    /// <summary>
    /// Checks only that the list exists and has at least one item. The elements themselves are not
    /// inspected.
    /// </summary>
    public class ODXConstraintIsListNotEmptyAttribute : ODXConstraintListAttribute {
        public override bool IsOk(TODX odx, IGetFXById getFXByIdOrNull, IGetResourceById getResourceByIdOrNull, TWorld worldOrNull, IList list, out string error) {
            if (list == null) {
                error = "List must be defined";
                return false;
            }
            if (list.Count == 0) {
                error = "List must not be empty";
                return false;
            }
            error = null;
            return true;
        }
        public override string ConstraintDoc {
            get {
                return "List must be defined and not empty.";
            }
        }
    }
    /// <summary>
    /// After the presence and count checks, each element is validated against the constraints of
    /// its own runtime type, so a list of mixed types uses each element's own type data.
    /// </summary>
    public class ODXConstraintIsListNotEmptyAndConstraintOKAttribute : ODXConstraintListAttribute {
        public override bool IsOk(TODX odx, IGetFXById getFXByIdOrNull, IGetResourceById getResourceByIdOrNull, TWorld worldOrNull, IList list, out string error) {
            if (list == null) {
                error = "List must be defined";
                return false;
            }
            if (list.Count == 0) {
                error = "List must not be empty";
                return false;
            }
            // The loop stops at the first element that fails. Later elements are not checked, so
            // only one error is reported even when several elements are bad.
            foreach (Object o in list) {
                // Type data is looked up by the element's runtime type, so a subclass instance is
                // checked with the subclass's constraints.
                TODXTypeData typeInfo = odx.GetTypeData(o.GetType());
                bool typeInfoOk = typeInfo.CheckConstraintIsOk(o as TSuper, getFXByIdOrNull, getResourceByIdOrNull, worldOrNull, out error);
                if (!typeInfoOk) {
                    // Prefixes the nested message with the element's type name and a newline. When
                    // lists nest, each level adds its own line, giving a chain from the outer
                    // element down to the failing field.
                    error = "Bad constraint on object of type " + o.GetType().Name + ": " + Environment.NewLine + error;
                    return false;
                }
            }
            error = null;
            return true;
        }
        public override string ConstraintDoc {
            get {
                return "List must be defined and not empty, with all its content with constraints OK.";
            }
        }
    }
    /// <summary>
    /// Walks the elements the same way as the not-empty variant. The difference is that a null list
    /// passes immediately.
    /// </summary>
    public class ODXConstraintIsListNullOrConstraintOKAttribute : ODXConstraintListAttribute {
        public override bool IsOk(TODX odx, IGetFXById getFXByIdOrNull, IGetResourceById getResourceByIdOrNull, TWorld worldOrNull, IList list, out string error) {
            if (list == null) {
                error = null;
                return true;
            }
            // An empty but non-null list fails, so a field has to hold either null or at least one
            // valid element.
            if (list.Count == 0) {
                error = "List must be NULL or not be empty";
                return false;
            }
            foreach (Object o in list) {
                TODXTypeData typeInfo = odx.GetTypeData(o.GetType());
                bool typeInfoOk = typeInfo.CheckConstraintIsOk(o as TSuper, getFXByIdOrNull, getResourceByIdOrNull, worldOrNull, out error);
                if (!typeInfoOk) {
                    error = "Bad constraint on object of type " + o.GetType().Name + ": " + Environment.NewLine + error;
                    return false;
                }
            }
            error = null;
            return true;
        }
        public override string ConstraintDoc {
            get {
                return "List must be defined and not empty, with all its content with constraints OK.";
            }
        }
    }

    #endregion //List

    #region Vector2D
    /// <summary>
    /// Accepts every vector, and ConstraintDoc returns null rather than text.
    /// </summary>
    public class ODXConstraintIsVector2DAttribute : ODXConstraintVector2DAttribute {
        public override bool IsOk(TVector2D value, out string error) {
            error = null;
            return true;
        }
        public override string ConstraintDoc {
            get {
                return null;
            }
        }
    }

    /// <summary>
    /// Checks X and Y independently against inclusive bounds. With MinX 0, MinY 0, MaxX 100 and
    /// MaxY 50, the vector 100:50 passes and 100:51 fails; with every bound unset at 0, only 0:0 is
    /// valid.
    /// </summary>
    public class ODXConstraintIsVector2DBorneAttribute : ODXConstraintVector2DAttribute {
        public double MinX { get; set; }
        public double MinY { get; set; }
        public double MaxX { get; set; }
        public double MaxY { get; set; }
        public override bool IsOk(TVector2D value, out string error) {
            // Because of the negated conjunction, a NaN in either coordinate fails the check.
            if (!(value.X >= MinX && value.X <= MaxX && value.Y >= MinY && value.Y <= MaxY)) {
                error = "Vector2D is " + value.ToString() + " but must be between " + MinX.ToString(CultureInfo.InvariantCulture) + ":" + MinY.ToString(CultureInfo.InvariantCulture) + " and " + MaxX.ToString(CultureInfo.InvariantCulture) + ":" + MaxY.ToString(CultureInfo.InvariantCulture);
                return false;
            } else {
                error = null;
                return true;
            }
        }
        public override string ConstraintDoc {
            get {
                return "Vector2D must be between " + MinX.ToString(CultureInfo.InvariantCulture) + ":" + MinY.ToString(CultureInfo.InvariantCulture) + " and " + MaxX.ToString(CultureInfo.InvariantCulture) + ":" + MaxY.ToString(CultureInfo.InvariantCulture) + ".";
            }
        }
    }

    #endregion //Vector2D
    
    #region UnitList
    /// <summary>
    /// A null or empty list fails. When a world is given, each id must also name a known unit that
    /// the unit filter keeps.
    /// </summary>
    public class ODXConstraintIsUnitListWithAtLeastOneElement : ODXConstraintUnitListAttribute {
        public override bool IsOk(TODX odx, TWorld worldOrNull, TList<int> list, out string error) {
            if (list == null) {
                error = "List must be defined";
                return false;
            }
            if (list.Count == 0) {
                error = "List must have at least one element.";
                return false;
            }
            else {
                // Without a world the ids cannot be resolved, so the count check alone decides the
                // result.
                if (worldOrNull != null) {
                    foreach (int unitId in list) {
                        TUnit unit;
                        if (!worldOrNull.UnitDico.TryGetValue(unitId, out unit)){
                            error = "Unknown unit with Id=" + unitId;
                            return false;
                        }
                        // Ids are resolved first and filtered second. An unknown id is therefore
                        // reported with its number, while a known but filtered-out unit gives only
                        // "Bad unit", and the loop stops at the first failure.
                        if (!UnitFilter().KeepUnit(unit)) {
                            error = "Bad unit";
                            return false;
                        }
                    }
                    error = null;
                    return true;
                } else {
                    error = null;
                    return true;
                }
            }
        }
        public override string ConstraintDoc {
            get {
                return "List must not be empty and have at least one element.";
            }
        }
    }

    /// <summary>
    /// Same lookup and filter walk as the one-element form, but with a higher threshold: lists of 0
    /// or 1 ids fail, and 2 ids is the smallest size that passes.
    /// </summary>
    public class ODXConstraintIsUnitListWithAtLeastTwoElements : ODXConstraintUnitListAttribute {
        public override bool IsOk(TODX odx, TWorld worldOrNull, TList<int> list, out string error) {
            if (list == null) {
                error = "List must be defined";
                return false;
            }
            if (list.Count <= 1) {
                error = "List must have at least two elements.";
                return false;
            }
            else {
                if (worldOrNull != null) {
                    foreach (int unitId in list) {
                        TUnit unit;
                        if (!worldOrNull.UnitDico.TryGetValue(unitId, out unit)) {
                            error = "Unknown unit with Id=" + unitId;
                            return false;
                        }
                        if (!UnitFilter().KeepUnit(unit)) {
                            error = "Bad unit";
                            return false;
                        }
                    }
                    error = null;
                    return true;
                } else {
                    error = null;
                    return true;
                }
            }
        }
        public override string ConstraintDoc {
            get {
                return "List must not be empty and have at least two elements.";
            }
        }
    }
    #endregion //UnitList

    #region Unit
    /// <summary>
    /// Two levels of check. IsOk tests the stored id, which must be above 0, and IsUnitOk tests the
    /// resolved unit, rejecting null and any unit the filter drops.
    /// </summary>
    public class ODXConstraintIsUnitNotNull : ODXConstraintIsUnitAttribute {
        public override bool IsUnitOk(TUnit unit, out string error) {
            if (unit == null) {
                error = "Unit must be defined";
                return false;
            } else {
                if (!UnitFilter().KeepUnit(unit)) {
                    error = "Bad unit";
                    return false;
                }
                error = null;
                return true;
            }
        }
        public override string ConstraintDoc {
            get {
                return "Unit must be defined.";
            }
        }
        public override bool IsOk(int value, out string error) {
            if (value > 0) {
                error = null;
                return true;
            } else {
                error = "Unit must be defined";
                return false;
            }
        }
    }

    /// <summary>
    /// Counterpart of the not-null unit check: a missing unit passes, as does an id of 0 in IsOk,
    /// while a non-null unit must still pass the filter.
    /// </summary>
    public class ODXConstraintIsUnitOrNull : ODXConstraintIsUnitAttribute {
        public override bool IsUnitOk(TUnit unit, out string error) {
            if (unit == null) {
                error = null;
                return true;
            } else {
                if (!UnitFilter().KeepUnit(unit)) {
                    error = "Bad unit";
                    return false;
                }
                error = null;
                return true;
            }
        }
        public override string ConstraintDoc {
            get {
                return "Unit must be defined or NULL.";
            }
        }
        public override bool IsOk(int value, out string error) {
            if (value >= 0) {
                error = null;
                return true;
            }else{
                error = "Unit must be defined or null";
                return false;
            }
        }
    }
    #endregion //Unit

    #region Faction
    /// <summary>
    /// Checks the faction id in IsOk, which must be above 0, and the resolved people object in
    /// IsPeopleOk, which must be non-null. No filter is applied to the object.
    /// </summary>
    public class ODXConstraintIsPeopleNotNull : ODXConstraintIsPeopleAttribute {
        public override bool IsPeopleOk(TPeople people, out string error) {
            if (people == null) {
                error = "Faction must be defined";
                return false;
            } else {
                error = null;
                return true;
            }
        }
        public override string ConstraintDoc {
            get {
                return "Faction must be defined.";
            }
        }
        public override bool IsOk(int value, out string error) {
            if (value > 0) {
                error = null;
                return true;
            }else{
                error = "Faction must be defined";
                return false;
            }
        }
    }
    #endregion //Faction

    #region Color
    /// <summary>
    /// Accepts every color and returns a null ConstraintDoc.
    /// </summary>
    public class ODXConstraintIsColorAttribute : ODXConstraintColorAttribute {
        public override bool IsOk(TColor value, out string error) {
            error = null;
            return true;
        }
        public override string ConstraintDoc {
            get {
                return null;
            }
        }
    }
    #endregion //Colors

    /// <summary>
    /// Keeps types grouped into named categories in a fixed category order, and creates instances
    /// of them through the ODX type data.
    /// </summary>
    public abstract class TAbstractTypeControler : TSuper {

        protected readonly TSet<Type> m_AllowedTypeSet;
        /// <summary>
        /// m_CategoryList fixes the order in which categories are reported, and
        /// m_CategoryContentDico holds the types of each category, keyed by its name as a TString.
        /// Every name in the list needs an entry in the dictionary for GetAllowedTypeList to work.
        /// </summary>
        protected readonly TList<String> m_CategoryList;
        protected readonly TDictionary<TString, TList<Type>> m_CategoryContentDico;

        public TAbstractTypeControler() {
            m_AllowedTypeSet = new TSet<Type>();
            m_CategoryList = new TList<string>();
            m_CategoryContentDico = new TDictionary<TString,TList<Type>>();
        }

        /// <summary>
        /// Builds one pair per category, in list order, holding the category name and a new list of
        /// its types. Callers therefore get copies, and adding to or removing from them does not
        /// change the controller's own collections.
        /// </summary>
        public ICollection<TPair<String, ICollection<Type>>> GetAllowedTypeList() {
            TList<TPair<string, ICollection<Type>>> ret = new TList<TPair<string, ICollection<Type>>>();
            TPair<string, ICollection<Type>> item;
            foreach (String category in m_CategoryList) {
                item = new TPair<string,ICollection<Type>>();
                item.First = category;
                item.Second = new TList<Type>();
                // The string name is cast to TString so that it matches the dictionary's key type.
                foreach (Type type in m_CategoryContentDico[(TString)category]) {
                    item.Second.Add(type);
                }
                ret.Add(item);
            }
            return ret;
        }

        /// <summary>
        /// Gets the type data for the requested runtime type from the shared TODX singleton and
        /// lets it build the instance. The type argument chooses what is built, while T only fixes
        /// the static return type.
        /// </summary>
        public T CreateObject<T>(Type type) where T : TSuper {
            TODXTypeData typeData = TODX.GetSingleton().GetTypeData(type);
            T item = typeData.CreateObject<T>(true);
            return item;
        }

    }


}
