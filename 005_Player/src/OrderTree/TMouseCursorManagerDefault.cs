/*
 * Picks the mouse cursor image for the current selection and the unit under the mouse. One lead
 * unit is chosen: the last avatar in the selection, or else the first unit. The kind of the lead
 * unit's template data, whether the target is usable, and whether the two peoples fight then
 * choose among arrow, hand, attack, heal and move. The class has its own GetImageIdVer signature
 * and does not override TMouseCursorManager's.
 */
using System;

using Common.Generic;

namespace Player.OrderTree
{
    using TUnit = Common.Unit.TUnit;
    using TUnitType = Common.Unit.TUnitType;

    using TMoverShooterTemplate = UnitTemplate.UnitType.TUnitTemplateMoverShooter;
    using TMoverKamikazeTemplate = UnitTemplate.UnitType.TUnitTemplateMoverKamikaze;
    using TMoverHealerTemplate = UnitTemplate.UnitType.TUnitTemplateMoverHealer;
    using TMoverTemplate = UnitTemplate.UnitType.TUnitTemplateMover;
    using TFlyerTemplate = UnitTemplate.UnitType.TUnitTemplateFlyer;

    using TTotemTemplate = UnitTemplate.UnitType.TUnitTemplateTotem;
    using TNexusTemplate = UnitTemplate.UnitType.TUnitTemplateNexus;

    using TAvatarTemplate = UnitTemplate.UnitType.TUnitTemplateAvatar;

    using TMoverShooterTemplateData = UnitTemplate.UnitType.TUnitTemplateDataMoverShooter;
    using TMoverKamikazeTemplateData = UnitTemplate.UnitType.TUnitTemplateDataMoverKamikaze;
    using TMoverHealerTemplateData = UnitTemplate.UnitType.TUnitTemplateDataMoverHealer;
    using TMoverTemplateData = UnitTemplate.UnitType.TUnitTemplateDataMover;
    using TFlyerTemplateData = UnitTemplate.UnitType.TUnitTemplateDataFlyer;
    using TTotemTemplateData = UnitTemplate.UnitType.TUnitTemplateDataTotem;
    using TNexusTemplateData = UnitTemplate.UnitType.TUnitTemplateDataNexus;
    using TAvatarTemplateData = UnitTemplate.UnitType.TUnitTemplateDataAvatar;

    using TCommonUnitTypeFromTemplate = Message.Unit.TCommonUnitTypeFromTemplate;
    using TUnitTemplateData = Message.Unit.TUnitTemplateData;



    using TMouseCursorManager = Player.Mouse.TMouseCursorManager;
    using TConst = Message.Ressource.TConst;

    public class TMouseCursorManagerDefault : TSuper
    {
        public TMouseCursorManagerDefault()
            : base()
        {
        }

        /// <summary>
        /// An empty selection always gives the arrow. A null target, or a target that is itself
        /// selected, is handled by the final else branch.
        /// </summary>
        public int GetImageIdVer(TKillableList<TUnit> selectedList, TUnit targetOrNull)
        {
            if (selectedList.Count == 0)
            {
                return TConst.GetSingleton().Image.Mouse.CursorArrow;
            }

            // The first unit is the default lead and every avatar replaces it, so the last avatar
            // wins. For [mover, avatarA, shooter, avatarB] the lead is avatarB.
            TUnit unit = selectedList[0];
            foreach (TUnit u in selectedList)
            {
                if (u.UnitType.IsAvatar())
                {
                    unit = u;
                }
            }

            // A hovered unit that is part of the selection counts as no target, so the cursor
            // shows move, or arrow for a nexus.
            if (targetOrNull != null && !selectedList.Contains(targetOrNull))
            {
                TUnitTemplateData unitTemplateData = Helper.THelperUnitType.GetUnitTemplateDataNotNull(unit.UnitType);
                // Usability is tested before hostility. A usable target shows the hand only when
                // the lead is an avatar, and the arrow for any other lead, even if the two sides
                // are at war.
                if (targetOrNull.UnitType.IsUsable)
                {
                    if (unitTemplateData is TAvatarTemplateData)
                    {
                        return TConst.GetSingleton().Image.Mouse.CursorHand;
                    }
                    else
                    {
                        return TConst.GetSingleton().Image.Mouse.CursorArrow;
                    }
                }
                else
                {
                    // Hostility comes from the lead unit's people toward the target's people. Any
                    // non-hostile, non-usable target falls to the arrow below.
                    if (unit.People.ShootAt(targetOrNull.People))
                    {
                        // `is` also matches derived classes, so the first matching branch wins.
                        // The order of these checks matters if any of the template data types
                        // derive from one another.
                        if (unitTemplateData is TMoverShooterTemplateData)
                        {
                            return TConst.GetSingleton().Image.Mouse.CursorAttack;
                        }
                        else if (unitTemplateData is TMoverKamikazeTemplateData)
                        {
                            return TConst.GetSingleton().Image.Mouse.CursorAttack;
                        }
                        else if (unitTemplateData is TAvatarTemplateData)
                        {
                            // The avatar's current weapon decides the cursor: a healing weapon
                            // shows heal, any other weapon shows attack. The cast assumes a unit
                            // with avatar template data has a TAvatarTemplate type.
                            Common.Unit.TWeapon weapon = (unit.UnitType as TAvatarTemplate).GetWeapon(unit);
                            if (weapon.IsHealingWeapon)
                            {
                                return TConst.GetSingleton().Image.Mouse.CursorHeal;
                            }
                            else
                            {
                                return TConst.GetSingleton().Image.Mouse.CursorAttack;
                            }
                        }
                        else if (unitTemplateData is TMoverHealerTemplateData)
                        {
                            // Healers, plain movers, flyers and totems cannot attack here, so they
                            // show the move cursor even over an enemy.
                            return TConst.GetSingleton().Image.Mouse.CursorMove;
                        }
                        else if (unitTemplateData is TMoverTemplateData)
                        {
                            return TConst.GetSingleton().Image.Mouse.CursorMove;
                        }
                        else if (unitTemplateData is TFlyerTemplateData)
                        {
                            return TConst.GetSingleton().Image.Mouse.CursorMove;
                        }
                        else if (unitTemplateData is TTotemTemplateData)
                        {
                            return TConst.GetSingleton().Image.Mouse.CursorMove;
                        }
                        else if (unitTemplateData is TNexusTemplateData)
                        {
                            // A nexus lead shows the arrow over an enemy, just as it does when
                            // there is no target.
                            return TConst.GetSingleton().Image.Mouse.CursorArrow;
                        }
                        else
                        {
                            // Template data of any kind not listed above falls back to the move
                            // cursor.
                            return TConst.GetSingleton().Image.Mouse.CursorMove;
                        }
                    }
                    else
                    {
                        return TConst.GetSingleton().Image.Mouse.CursorArrow;
                    }
                }
            }
            else
            {
                // No outside target: only a nexus lead keeps the arrow, and every other kind shows
                // move.
                TUnitTemplateData unitTemplateData = Helper.THelperUnitType.GetUnitTemplateDataNotNull(unit.UnitType);
                if (unitTemplateData is TNexusTemplateData)
                {
                    return TConst.GetSingleton().Image.Mouse.CursorArrow;
                }
                return TConst.GetSingleton().Image.Mouse.CursorMove;
            }
        }
    }
}
