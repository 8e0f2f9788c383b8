using System;
using System.Linq;
using Common;
using Common.ODX;
using Common.Generic;
using Common.CommandBase;
using Common.Unit;
using Common.Geom;
using UnitTemplate.Common;
using UnitTemplate.StateType;
using Message.Interface;
using Common.Filter;
using Message.Unit;

namespace UnitTemplate.UnitType
{
  /// <summary>
  /// ODX data for balise
  /// </summary>
  [ODXDoc(Name = "Tag", Tip = "Invisible unit, used to assign a name to a location.")]
  public class TUnitTemplateDataBalise : TUnitTemplateData
  {
    /// <summary>
    /// The image 
    /// </summary>
    [ODXAttribute]
    [ODXConstraintIsImage(Tip = "Image, will not be displayed in Game.")]
    public Int32 Image;

    /// <summary>
    /// Create a true UnitType
    /// </summary>
    protected override TUnitType CreateUnitType(TDictionary<Int32, TTimeInterval> dicoFXToTimeInterval)
    {
      // Every tag data entry builds a TUnitTemplateBalise.
      return new TUnitTemplateBalise(this, dicoFXToTimeInterval);
    }
    /// <summary>
    /// GetIconImageVer
    /// </summary>
    public override int GetIconImageVer(TUnit unitOrNull, IRessourceLoader ressourceLoader)
    {
      // The image is only used as an editor icon; tags are not drawn in game.
      return Image;
    }


  }

  /// <summary>
  /// UnitType from template for balise
  /// </summary>
  public class TUnitTemplateBalise : TGenericUnitTypeFromTemplate<TUnitTemplateDataBalise>
  {

    /// <summary>
    /// Default constructor
    /// </summary>
    public TUnitTemplateBalise()
    {
    }

    /// <summary>
    /// Name, Scale, Readyness...
    /// </summary>
    public TPropertyTypeString PropertyTypeName { get { return GetPropertyString(0); } }
    /// <summary>
    /// Constructor
    /// </summary>
    public TUnitTemplateBalise(TUnitTemplateDataBalise data, TDictionary<Int32, TTimeInterval> dicoFXToTimeInterval)
      : base(data, dicoFXToTimeInterval)
    { }

    #region Public Methods
    /// <summary>
    /// True if the Template has an collison with the ground.
    /// </summary>
    public override bool HasGroundCollision()
    {
      return false;
    }

    /// <summary>
    /// Category
    /// </summary>
    public override EUnitTypeSelectionCategory SelectionCategory()
    {
      return EUnitTypeSelectionCategory.Polygon;
    }
    /// <summary>
    /// Called once at load. Init ODX properties.
    /// </summary>
    /// <remarks>To call once in a derrived class.</remarks>
    public override void Init(IRessourceLoader ressourceLoader)
    {
      // Default value 
      IsSelectionable = false;
      // Tags cannot be selected or shot and stay visible while neutral, so they only mark a
      // location.
      IsShootable = false;
      IsAlwaysVisibleIfNeutral = true;
      TODX ODX = TODX.GetSingleton();
      // 1 Properties
      {
        // The only property is the name, which is how a tag labels a location.
        AddOrReUsePropertyString(ODX, "/CommonProperty/Name", true, "Name");
      }
    }

    /// <summary>
    /// Called in master context only.
    /// </summary>
    /// <remarks>Can use for some states all what you want. 
    /// You can also register Events. Called in master context.
    /// </remarks>
    public override void InitOnMaster()
    {
    }
    #endregion
  }
}
