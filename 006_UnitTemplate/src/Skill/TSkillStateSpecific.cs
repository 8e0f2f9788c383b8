/*
 * Three skill state descriptors whose public fields are loaded and checked through ODX attributes.
 * The current weapon modifier changes a weapon handed to ModifyWeapon in place and holds no
 * running state of its own. The two instant attack descriptors also build the command a unit runs
 * while in the state: a damage command followed by a wait or an endless sleep, timed from the
 * state FX. The splash variant hits at the unit's own position with the unit's current weapon. The
 * melee variant deals damage with its own Weapon through a callback that reads the unit's first
 * order when the sequence runs. Each GetDoc builds the in-game description as a stack of icon and
 * text rows.
 */
using System;
using System.Linq;
using Common;
using Common.Avatar;
using Common.ODX;
using Common.Unit;
using Common.Interface;
using Common.Helper;

using Common.CommandBase;
using Common.CommandIA;
using Common.World;
using Message.Ressource;
using UnitTemplate.Common;
using UnitTemplate.UnitType;

namespace UnitTemplate.Skill
{
  #region TStateDescriptorCurrentWeaponModifier
  /// <summary>
  /// Stateless modifier: it derives from TStateDescriptorNoState and IsRunning reports false. Its
  /// whole effect is applied to whatever weapon is passed to ModifyWeapon.
  /// </summary>
  [ODXDoc(Name="Current Weapon Modifier", Tip="Modifies current weapon attack, no specific FX.")]
  public class TStateDescriptorCurrentWeaponModifier:TStateDescriptorNoState
  {
    // Increased damage
    [ODX][ODXConstraintIsDoublePositiveOrZero(Tip="Additional damage.")]
    public double AddedDamage=0;
    // Increased damage percent
    [ODX][ODXConstraintIsIntBorne(Min=-100,Max=1000,Tip="Additional damage percent.")]
    public int AddedDamagePercent=0;
    // Increased critical chances
    [ODX][ODXConstraintIsIntBorne(Min=-100,Max=100,Tip="Additional critical damage percent.")]
    public int AddedPercentCritical=0;
    // WeaponXPCategoryForIcon
    [ODX][ODXConstraintIsObjectNullOrConstraintOK(Tip="WeaponXPCategory used to choose InGame documentation icon.")]
    public TWeaponXPCategory WeaponXPCategoryForIcon=null;
    // Added kick on target
    [ODX][ODXConstraintIsDoubleBorne(Min=0, Max=5,Tip="Target units kicked at this distance.")]
    public double AddedKickDistance=0;
    // Added stun on target
    [ODX][ODXConstraintIsDoubleBorne(Min=0, Max=60,Tip="Target units stunned for this time (can't do anything).")]
    public double AddedStunTime=0;
    // Added root on target
    [ODX][ODXConstraintIsDoubleBorne(Min=0, Max=60,Tip="Target units rooted for this time (can't move).")]
    public double AddedRootTime=0;
    // Added mez on target
    [ODX][ODXConstraintIsDoubleBorne(Min=0, Max=60,Tip="Target units mesmerized for this time (can't do anything until awaken by a hit).")]
    public double AddedMesmerizeTime=0;
    // AddedSplash
    [ODX][ODXConstraintIsObjectNullOrConstraintOK(Tip="Additional splash.")]
    public TWeaponSplash AddedSplash;
    // AddedHitFX
    [ODX][ODXConstraintIsFXFinite(Tip="HitFX used instead of weapon original HitFX.")]
    public int AddedHitFX=0;
    // AddedFaileFX
    [ODX][ODXConstraintIsFXFinite(Tip="FailFX used instead of weapon original FailFX.")]
    public int AddedFailFX=0;
    // Added Charm
    [ODX][ODXConstraintIsObjectNullOrConstraintOK(Tip="Added Charm on Target.")]
    public TCharmType AddedCharmType=null;
    // constraint that uses multiple variables
    [global::Common.ODX.ODXConstraintMethod]
    public bool IsConstraintMultiOk2(out string error)
    {
      // Both damage fields are rejected when set together because ModifyWeapon uses only one of
      // them, and the percent wins. For example, AddedDamage=5 with AddedDamagePercent=20 would
      // silently drop the +5.
      if (AddedDamage!=0 && AddedDamagePercent!=0)
      {
        error="AddedDamage and AddedDamagePercent can't be defined together";
        return false;
      }
      // On success the error text is null, so callers can test it for null.
      error=null;
      return true;
    }
    public TStateDescriptorCurrentWeaponModifier() { }
    /// <summary>
    /// Only these four fields are set; the kick, stun, root, mesmerize, critical and charm values
    /// keep their default of zero or null.
    /// </summary>
    public TStateDescriptorCurrentWeaponModifier(
      int addedDamagePercent,int addedHitFX,int addedFailFX
      ,TWeaponSplash addedSplash)
    {
      AddedDamagePercent=addedDamagePercent;
      AddedHitFX=addedHitFX;AddedFailFX=addedFailFX;
      AddedSplash=addedSplash;
    }
    #region TStateDescriptor implementation
    /// <summary>
    /// Mutates the weapon object it is given. A nonzero percent scales damage by (percent+100)/100:
    /// 50 gives ×1.5 and -100 gives 0. Otherwise the flat AddedDamage is added, and zero leaves
    /// damage unchanged.
    /// </summary>
    public override void ModifyWeapon(TUnit unit, TWeapon weapon)
    {
      if (AddedDamagePercent!=0)
      {
        weapon.Damage*=(AddedDamagePercent+100)/100.0;
      }
      else
      {
        weapon.Damage+=AddedDamage;
      }
      // Minimum and maximum are shifted by the same amount, so the width of each range is kept: a
      // stun of 1–2 s with AddedStunTime=3 becomes 4–5 s.
      weapon.StunMinTime+=AddedStunTime;
      weapon.StunMaxTime+=AddedStunTime;
      weapon.KickMinDistance+=AddedKickDistance;
      weapon.KickMaxDistance+=AddedKickDistance;
      weapon.RootMinTime+=AddedRootTime;
      weapon.RootMaxTime+=AddedRootTime;
      weapon.MesmerizeMinTime+=AddedMesmerizeTime;
      weapon.MesmerizeMaxTime+=AddedMesmerizeTime; 
      // Critical percent is added with no clamping here; the field constraint limits only the
      // added value to -100..100.
      weapon.PercentCritical+=AddedPercentCritical;
      // CharmType is assigned unconditionally, so leaving AddedCharmType null clears any charm the
      // weapon already had.
      weapon.CharmType=AddedCharmType;
      
      // With no splash on the weapon, the descriptor's own AddedSplash instance is stored on it.
      // Otherwise the result of Add replaces the weapon's splash.
      if (AddedSplash!=null)
      {
        if (weapon.Splash==null)
          { weapon.Splash=AddedSplash; } else
          { weapon.Splash=weapon.Splash.Add(AddedSplash); } 
      }
      // HitFX and FailFX are replaced only on TWeaponCommon weapons. The default of 0 is assigned
      // too, so an unset field still overwrites the weapon's FX.
      if (weapon is TWeaponCommon)
      {
        TWeaponCommon weaponCommon=weapon as TWeaponCommon;
        weaponCommon.HitFX=AddedHitFX;
        weaponCommon.FailFX=AddedFailFX;
      }
    }
    // this method returns documentation, spells categories
    public override TInterfaceBuilder GetDoc(global::Common.Avatar.IGetI18NValue getI18NValue)
    {
      #region category
      // Rows are appended in a fixed order: kick, stun, root, mesmerize, damage, critical, splash,
      // charm. Each new row is stacked under the grid built so far. The result stays null when
      // nothing applies.
      TInterfaceBuilder grid=null;
      // Kick is the first possible row, so it sets the grid directly without checking for an
      // earlier one.
      if (AddedKickDistance>0)
      {
        TInterfaceBuilderImage image=new TInterfaceBuilderImage();
        image.Image=TConst.GetSingleton().Image.Unit.KickIcon;
        image.Width=20;image.Height=20;
        // The kick text is concatenated before translation, whereas the other rows pass their
        // value as a format argument.
        TInterfaceBuilderNotTranslatedText text=new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true,"Kick "+THelperRootMez.KickToText(AddedKickDistance)),true);
        grid=TInterfaceBuilderGrid.EncapsulateInAGridHorizontal(image,text);
      }      
      if (AddedStunTime>0)
      {
        TInterfaceBuilderImage image=new TInterfaceBuilderImage();
        image.Image=TConst.GetSingleton().Image.Unit.StunIcon;
        image.Width=20;image.Height=20;
        TInterfaceBuilderNotTranslatedText text=new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true,"Stun {0}s",AddedStunTime),true);
        TInterfaceBuilder toAdd=TInterfaceBuilderGrid.EncapsulateInAGridHorizontal(image,text);
        if (grid==null) { grid=toAdd; }
        else { grid=TInterfaceBuilderGrid.EncapsulateInAGridVertical(grid,toAdd); }
      }
      if (AddedRootTime>0)
      {
        TInterfaceBuilderImage image=new TInterfaceBuilderImage();
        image.Image=TConst.GetSingleton().Image.Unit.RootIcon;
        image.Width=20;image.Height=20;
        TInterfaceBuilderNotTranslatedText text=new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true,"Root {0}s",AddedRootTime),true);
        TInterfaceBuilder toAdd=TInterfaceBuilderGrid.EncapsulateInAGridHorizontal(image,text);
        if (grid==null) { grid=toAdd; }
        else { grid=TInterfaceBuilderGrid.EncapsulateInAGridVertical(grid,toAdd); }
      }
      if (AddedMesmerizeTime>0)
      {
        TInterfaceBuilderImage image=new TInterfaceBuilderImage();
        image.Image=TConst.GetSingleton().Image.Unit.MezIcon;
        image.Width=20;image.Height=20;
        TInterfaceBuilderNotTranslatedText text=new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true,"Mesmerize {0}s",AddedMesmerizeTime),true);
        TInterfaceBuilder toAdd=TInterfaceBuilderGrid.EncapsulateInAGridHorizontal(image,text);
        if (grid==null) { grid=toAdd; }
        else { grid=TInterfaceBuilderGrid.EncapsulateInAGridVertical(grid,toAdd); }
      }
      
      // A negative flat AddedDamage gets no row; any nonzero percent does.
      if (AddedDamage>0 || AddedDamagePercent!=0)
      {
        TInterfaceBuilderImage image=new TInterfaceBuilderImage();
        // The weapon XP category icon, when one is set, replaces the generic damage icon.
        if (WeaponXPCategoryForIcon!=null)
        {
          image.Image=WeaponXPCategoryForIcon.Icon();
        }
        else
        {
          image.Image=TConst.GetSingleton().Image.Unit.DamageIcon;
        }
        image.Width=20;image.Height=20;

        TInterfaceBuilder toAdd;
        if (AddedDamage>0)
        {
          TInterfaceBuilderNotTranslatedText text=new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true,
            "Damage +{0}",AddedDamage),true);
          toAdd=TInterfaceBuilderGrid.EncapsulateInAGridHorizontal(image,text);
        }
        else
        {
          TInterfaceBuilderNotTranslatedText text;
          // The percent is shown as a total: +50 prints "Damage 150%" and -30 prints "Damage 70%".
          // At -99 or below no text is built and the row is skipped.
          if (AddedDamagePercent>=0)
          {
            text=new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue
              (true,"Damage {0}%",100+AddedDamagePercent),true);
          }
          else if (AddedDamagePercent<=-99)
          {
            text=null;
          }
          else
          {
            text=new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue
              (true,"Damage {0}%",100+AddedDamagePercent),true);
          }
          if (text!=null)
          {
            toAdd=TInterfaceBuilderGrid.EncapsulateInAGridHorizontal(image,text);
          }
          else 
          { toAdd=null; }
        }
        // toAdd may be null here. A null grid then stays null, and a null row is never stacked.
        if (grid==null)
        { grid=toAdd; } else if (toAdd!=null)
        { grid=TInterfaceBuilderGrid.EncapsulateInAGridVertical(grid,toAdd); }
      }
      
      if (AddedPercentCritical>0)
      {
        TInterfaceBuilderImage image=new TInterfaceBuilderImage();
        image.Image=TConst.GetSingleton().Image.Unit.CriticalDamageIcon;
        image.Width=20;image.Height=20;
        
        TInterfaceBuilderNotTranslatedText text=new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true,
          "Critical +{0}%",AddedPercentCritical.ToString("F0")),true);
        TInterfaceBuilder toAdd=TInterfaceBuilderGrid.EncapsulateInAGridHorizontal(image,text);
        if (grid==null)
        { grid=toAdd; } else
        { grid=TInterfaceBuilderGrid.EncapsulateInAGridVertical(grid,toAdd); }
      }
      // The splash and charm rows come from their own GetDoc output rather than from an icon and
      // text built here.
      if (AddedSplash!=null)
      {
        if (grid!=null) 
        {
          grid=TInterfaceBuilderGrid.EncapsulateInAGridVertical(grid,AddedSplash.GetDoc(getI18NValue)); 
        }
        else
        {
          grid=AddedSplash.GetDoc(getI18NValue);
        }
      }
      if (AddedCharmType!=null) { if (grid!=null) 
        { 
          grid=TInterfaceBuilderGrid.EncapsulateInAGridVertical(grid,AddedCharmType.GetDoc(getI18NValue));
        } else { grid=AddedCharmType.GetDoc(getI18NValue); } }
      return grid;      
      #endregion
    }

    /// <summary>
    /// Always reports not running, with zero remaining time.
    /// </summary>
    public override bool IsRunning(TSkill skill,TUnit unit,out double remainingTimeOrZeroForInfinite)
    {
      remainingTimeOrZeroForInfinite=0;
      return false;
    }
    #endregion
  }
  #endregion
  #region TStateDescriptorInstantSplashAttack
  /// <summary>
  /// Unlike the modifier, this descriptor requires AddedSplash to be non-null and valid, and its FX
  /// sets how long the state lasts. It has no flat damage or critical field.
  /// </summary>
  [ODXDoc(Name="Current Weapon Instant Attack",Tip="Instant splash attack with current weapon.")]
  public class TStateDescriptorInstantSplashAttack:TStateDescriptor
  {
    // FX
    [ODX][ODXConstraintIsFXInfiniteOrConstantAndNotZero(Tip="FX to play on unit, implies duration of state.")]
    public int FX=0;
    // Increased damage
    [ODX][ODXConstraintIsIntBorne(Min=-100,Max=1000,Tip="Added damage percent")]
    public int AddedDamagePercent=0;
    // Added kick on target
    [ODX][ODXConstraintIsDoubleBorne(Min=0, Max=5,Tip="Target units kicked at this distance.")]
    public double AddedKickDistance=0;
    // Added stun on target
    [ODX][ODXConstraintIsDoubleBorne(Min=0, Max=60,Tip="Target units stunned for this time (can't do anything).")]
    public double AddedStunTime=0;
    // Added root on target
    [ODX][ODXConstraintIsDoubleBorne(Min=0, Max=60,Tip="Target units rooted for this time (can't move).")]
    public double AddedRootTime=0;
    // Added mez on target
    [ODX][ODXConstraintIsDoubleBorne(Min=0, Max=60,Tip="Target units mesmerized for this time (can't do anything until awaken by a hit).")]
    public double AddedMesmerizeTime=0;
    // AddedSplash
    [ODX][ODXConstraintIsObjectNotNullAndConstraintOK(Tip="Additional splash.")]
    public TWeaponSplash AddedSplash;
    // AddedHitFX
    [ODX][ODXConstraintIsFXFinite(Tip="HitFX used instead of weapon original HitFX")]
    public int AddedHitFX=0;
    // AddedFaileFX
    [ODX][ODXConstraintIsFXFinite(Tip="FailFX used instead of weapon original FailFX")]
    public int AddedFailFX=0;
    // Added Charm
    [ODX][ODXConstraintIsObjectNullOrConstraintOK(Tip="Added Charm on Target.")]
    public TCharmType AddedCharmType=null;
    public TStateDescriptorInstantSplashAttack() {}
    /// <summary>
    /// Kick, stun, root, mesmerize, damage percent and charm keep their zero or null defaults.
    /// </summary>
    public TStateDescriptorInstantSplashAttack(int fx,TWeaponSplash addedSplash,int addedHitFX,int addedFailFX)
    {
      FX=fx;AddedSplash=addedSplash;AddedHitFX=addedHitFX;AddedFailFX=addedFailFX;
    }

    // this method returns documentation, spells categories
    public override TInterfaceBuilder GetDoc(global::Common.Avatar.IGetI18NValue getI18NValue)
    {
      #region category
      // The row order and grid stacking are the same as in the modifier's GetDoc, but there is no
      // critical row.
      TInterfaceBuilder grid=null;
      if (AddedKickDistance>0)
      {
        TInterfaceBuilderImage image=new TInterfaceBuilderImage();
        image.Image=TConst.GetSingleton().Image.Unit.KickIcon;
        image.Width=20;image.Height=20;
        TInterfaceBuilderNotTranslatedText text=new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true,"Kick "+THelperRootMez.KickToText(AddedKickDistance)),true);
        grid=TInterfaceBuilderGrid.EncapsulateInAGridHorizontal(image,text);
      }
      if (AddedStunTime>0)
      {
        TInterfaceBuilderImage image=new TInterfaceBuilderImage();
        image.Image=TConst.GetSingleton().Image.Unit.StunIcon;
        image.Width=20;image.Height=20;
        TInterfaceBuilderNotTranslatedText text=new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true,"Stun {0}s",AddedStunTime),true);
        TInterfaceBuilder toAdd=TInterfaceBuilderGrid.EncapsulateInAGridHorizontal(image,text);
        if (grid==null) { grid=toAdd; }
        else { grid=TInterfaceBuilderGrid.EncapsulateInAGridVertical(grid,toAdd); }
      }
      if (AddedRootTime>0)
      {
        TInterfaceBuilderImage image=new TInterfaceBuilderImage();
        image.Image=TConst.GetSingleton().Image.Unit.RootIcon;
        image.Width=20;image.Height=20;
        TInterfaceBuilderNotTranslatedText text=new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true,"Root {0}s",AddedRootTime),true);
        TInterfaceBuilder toAdd=TInterfaceBuilderGrid.EncapsulateInAGridHorizontal(image,text);
        if (grid==null) { grid=toAdd; }
        else { grid=TInterfaceBuilderGrid.EncapsulateInAGridVertical(grid,toAdd); }
      }
      if (AddedMesmerizeTime>0)
      {
        TInterfaceBuilderImage image=new TInterfaceBuilderImage();
        image.Image=TConst.GetSingleton().Image.Unit.MezIcon;
        image.Width=20;image.Height=20;
        TInterfaceBuilderNotTranslatedText text=new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true,"Mesmerize {0}s",AddedMesmerizeTime),true);
        TInterfaceBuilder toAdd=TInterfaceBuilderGrid.EncapsulateInAGridHorizontal(image,text);
        if (grid==null) { grid=toAdd; }
        else { grid=TInterfaceBuilderGrid.EncapsulateInAGridVertical(grid,toAdd); }
      }
      // The damage row is always considered, even at percent 0, which prints "Damage 100%". Only
      // -99 or below hides it.
      if (true)
      {
        TInterfaceBuilderImage image=new TInterfaceBuilderImage();
        image.Image=TConst.GetSingleton().Image.Unit.DamageIcon;
        image.Width=20;image.Height=20;
        TInterfaceBuilderNotTranslatedText text;
        if (AddedDamagePercent>0)
        {
          text=new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue
            (true,"Damage {0}%",100+AddedDamagePercent),true);
        }
        else if (AddedDamagePercent<=-99)
        {
          text=null;
        }
        else
        {
          text=new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue
            (true,"Damage {0}%",100+AddedDamagePercent),true);
        }
        TInterfaceBuilder toAdd;
        if (text!=null)
        {
          toAdd=TInterfaceBuilderGrid.EncapsulateInAGridHorizontal(image,text);
        }
        else
        { toAdd=null; }

        if (grid==null)
        { grid=toAdd; } else if (toAdd!=null)
        { grid=TInterfaceBuilderGrid.EncapsulateInAGridVertical(grid,toAdd); }
      }
      // AddedSplash is required by its constraint, so this row normally appears.
      if (AddedSplash!=null) 
      {
        if (grid==null)
        {
          grid=AddedSplash.GetDoc(getI18NValue); 
        }
        else
        {
          grid=TInterfaceBuilderGrid.EncapsulateInAGridVertical(grid,AddedSplash.GetDoc(getI18NValue)); 
        }
      }
      if (AddedCharmType!=null) { if (grid!=null) 
        { grid=TInterfaceBuilderGrid.EncapsulateInAGridVertical(grid,AddedCharmType.GetDoc(getI18NValue)); } 
        else { grid=AddedCharmType.GetDoc(getI18NValue); } }
      return grid;      
      #endregion
    }

    /// <summary>
    /// Marks this as a state with its own behaviour; SplashRange exposes the radius of the required
    /// splash.
    /// </summary>
    public override bool IsSpecificState
    {
      get 
      {
        return true;
      }
    }
    public override double SplashRange
    {
      get 
      {
        // Reads AddedSplash directly, relying on the ODX constraint that it is set.
        return AddedSplash.SplashRadius;
      }
    }
    public override bool IsSpecificWeapon
    {
      get 
      {
        return false;
      }
    }
    // return null if no waiting needed
    public override global::Common.CommandBase.TCommand ProtectedCreateWaitingCommandOnMasterOrSlaveOnly(TUnit unit, double nbSecondAlreadyElapsed, global::Common.ODX.IGetFXById getFXById)
    {
      // Only unit types that supply a weapon get an attack. The unit's current weapon is fetched
      // on each call, so its values at that moment are used.
      if  (unit.UnitType is IGetWeapon)
      {
        TWeapon weapon=(unit.UnitType as IGetWeapon).GetWeapon(unit);
        double damage=weapon.Damage;
        double damagePercentRandom=weapon.DamagePercentRandom;
        // Healing weapons send negated damage, so the same damage command restores health.
        if (weapon.IsHealingWeapon) { damage=-damage; }

        // There is no target unit; the blast is centred on the unit's own 2D position with
        // critical percent 0 and the weapon's splash, which ModifyWeapon may have merged with
        // AddedSplash.
        TCommandDamage attack=new TCommandDamage(weapon,unit,null
          ,unit.Position2D
          ,damage
          ,damagePercentRandom,0
          ,weapon.Splash
          ,0);

        TCommand fx=getFXById.GetFX(FX);
        TTimeInterval fxInterval=fx.GetScheduleData();
        // With an infinite FX, the attack is followed by an endless sleep and the state never ends
        // by timing.
        if (fxInterval.IsInfinite)
        {
          return new TCommandSequence(attack,new TCommandSleep());
        }
        // Avatars wait for whichever is longer, the state FX or their current shoot FX: 1.2 s and
        // 0.8 s give a 1.2 s wait.
        if (unit.UnitType is TUnitTemplateAvatar)
        {
          TUnitTemplateAvatar avatarTemplate=unit.UnitType as TUnitTemplateAvatar;
          TTimeInterval shootFX=avatarTemplate.CurrentFXSet(unit).ShootFX.GetShootFX(getFXById).GetScheduleData();
          return new TCommandSequence(attack,new TCommandWait(Math.Max(fxInterval.MaxDuration,shootFX.MaxDuration)));
        }
        else return new TCommandSequence(attack,new TCommandWait(fxInterval.MaxDuration));
      }

      // Units with no weapon get no attack, only the wait or sleep derived from the state FX.
      TCommand stateFX=getFXById.GetFX(FX);
      TTimeInterval stateFXInterval=stateFX.GetScheduleData();
      if (stateFXInterval.IsInfinite)
      {
        return new TCommandSleep();
      }
      return new TCommandWait(stateFXInterval.MaxDuration);
    }
    // get associated FX
    public override global::Common.CommandBase.TCommand GetFX(global::Common.ODX.IGetFXById getFXById)
    {
      // Returns the FX looked up by id, the same one used to time the waiting command.
      TCommand fx=getFXById.GetFX(FX);
      return fx;
    }
    /// <summary>
    /// Same as the modifier's ModifyWeapon but without the flat damage and critical changes; a zero
    /// percent leaves damage untouched.
    /// </summary>
    public override void ModifyWeapon(TUnit unit, TWeapon weapon)
    {
      if (AddedDamagePercent!=0)
      {
        weapon.Damage*=(AddedDamagePercent+100)/100.0;
      }
      weapon.StunMinTime+=AddedStunTime;
      weapon.StunMaxTime+=AddedStunTime;
      weapon.KickMinDistance+=AddedKickDistance;
      weapon.KickMaxDistance+=AddedKickDistance;
      weapon.RootMinTime+=AddedRootTime;
      weapon.RootMaxTime+=AddedRootTime;
      weapon.MesmerizeMinTime+=AddedMesmerizeTime;
      weapon.MesmerizeMaxTime+=AddedMesmerizeTime; 
      weapon.CharmType=AddedCharmType;

      if (AddedSplash!=null)
      {
        if (weapon.Splash==null)
          { weapon.Splash=AddedSplash; } else
          { weapon.Splash=weapon.Splash.Add(AddedSplash); } 
      }
      if (weapon is TWeaponCommon)
      {
        TWeaponCommon weaponCommon=weapon as TWeaponCommon;
        weaponCommon.HitFX=AddedHitFX;
        weaponCommon.FailFX=AddedFailFX;
      }
    }

    /// <summary>
    /// Always reports not running, with zero remaining time.
    /// </summary>
    public override bool IsRunning(TSkill skill,TUnit unit,out double remainingTimeOrZeroForInfinite)
    {
      remainingTimeOrZeroForInfinite=0;
      return false;
    }
  }
  #endregion
  #region TStateDescriptorInstantAttack
  /// <summary>
  /// Attacks with the descriptor's own melee Weapon instead of the unit's weapon, so ModifyWeapon
  /// has nothing to change.
  /// </summary>
  [ODXDoc(Name="Instant Attack",Tip="Instant attack.")]
  public class TStateDescriptorInstantAttack:TStateDescriptor
  {
    // FX
    [ODX][ODXConstraintIsFXInfiniteOrConstantAndNotZero(Tip="FX to play on unit.")]
    public int FX=0;
    // Attack Weapon
    [ODX][ODXConstraintIsObjectNotNullAndConstraintOK(Tip="Weapon.")]
    public TWeapon_Melee Weapon;
    public TStateDescriptorInstantAttack() {}

    // this method returns documentation, spells categories
    public override TInterfaceBuilder GetDoc(global::Common.Avatar.IGetI18NValue getI18NValue)
    {
      // The description is a fixed translated "Shoot" text whatever the weapon settings are.
      return new TInterfaceBuilderTranslatedText("Shoot",true,false);
    }

    public override bool IsSpecificState
    {
      get 
      {
        return true;
      }
    }
    public override bool IsSpecificWeapon
    {
      get 
      {
        return false;
      }
    }
    // return null if no waiting needed
    public override global::Common.CommandBase.TCommand ProtectedCreateWaitingCommandOnMasterOrSlaveOnly(TUnit unit, double nbSecondAlreadyElapsed, global::Common.ODX.IGetFXById getFXById)
    {
      // The attack itself is wrapped in a callback. It runs when the sequence executes, not while
      // the command is being built.
      TCommand fx=getFXById.GetFX(FX);
      TTimeInterval fxInterval=fx.GetScheduleData();

      if (fxInterval.IsInfinite)
      {
        return new TCommandSequence(
          new TCommandCallFunctionWithUnit(InstantAttack)
          ,new TCommandSleep());
      }
      else
      {
        // Avatars wait for the longer of the state FX and their shoot FX; other units wait for the
        // state FX alone.
        if (unit.UnitType is TUnitTemplateAvatar)
        {
          TUnitTemplateAvatar avatarTemplate=unit.UnitType as TUnitTemplateAvatar;
          TTimeInterval shootFX=avatarTemplate.CurrentFXSet(unit).ShootFX.GetShootFX(getFXById).GetScheduleData();
          return new TCommandSequence(
            new TCommandCallFunctionWithUnit(InstantAttack)
            ,new TCommandWait(Math.Max(fxInterval.MaxDuration,shootFX.MaxDuration)));
        }
        else return new TCommandSequence(
            new TCommandCallFunctionWithUnit(InstantAttack)
            ,new TCommandWait(fxInterval.MaxDuration));
      }
    }
    // get associated FX
    public override global::Common.CommandBase.TCommand GetFX(global::Common.ODX.IGetFXById getFXById)
    {
      // Returns the FX looked up by id, the same one used to time the waiting command.
      TCommand fx=getFXById.GetFX(FX);
      return fx;
    }
    /// <summary>
    /// Intentionally leaves the unit's weapon unchanged; damage comes only from Weapon in
    /// InstantAttack.
    /// </summary>
    public override void ModifyWeapon(TUnit unit, TWeapon weapon)
    {
    }
    #region Private
    /// <summary>
    /// Fires only when the unit's first order is a skill order whose skill is currently in this
    /// state. The order is then read as a TOrderWithAll, and the skill is found by the order's
    /// IntValue.
    /// </summary>
    private void InstantAttack(TUnit unit)
    {
      if (unit.FirstOrder!=null && unit.FirstOrder.OrderType==TAIConst.OrderSkill)
      {
        TOrderWithAll order=unit.FirstOrder as TOrderWithAll;
        TSkill skill=unit.UnitType.FindSkillOrNull(unit,order.IntValue);
        // A reference comparison, so the attack is skipped when the order belongs to a skill in
        // some other state.
        if (skill.StateOfUnit==this)
        {
          // Weapon belongs to the descriptor, so every unit using this state shares the same
          // damage values. Healing weapons send negated damage.
          double damage=Weapon.Damage;
          if (Weapon.IsHealingWeapon) { damage=-damage; }
          TCommandDamage attack;
          // An ordered target unit takes precedence and is hit at its current position; otherwise
          // the order's Destination point is used.
          if (order.UnitValue!=null)
          {
            attack=new TCommandDamage(Weapon,unit,null
              ,order.UnitValue.Position2D
              ,damage
              ,Weapon.DamagePercentRandom
              ,Weapon.PercentCritical
              ,Weapon.Splash,0);
          }
          else
          {
            attack=new TCommandDamage(Weapon,unit,null
              ,order.Destination
              ,damage
              ,Weapon.DamagePercentRandom
              ,Weapon.PercentCritical
              ,Weapon.Splash,0);
          }

          // The damage command is executed atomically right away instead of being queued as a
          // separate step.
          attack.ExecuteAtomic(unit);
        }
      }
    }
    /// <summary>
    /// Always reports not running, with zero remaining time.
    /// </summary>
    public override bool IsRunning(TSkill skill,TUnit unit,out double remainingTimeOrZeroForInfinite)
    {
      remainingTimeOrZeroForInfinite=0;
      return false;
    }
    #endregion Private
  }
  #endregion
}
