/*
 * Turns editor-configured order settings into runtime orders for a unit. Each descriptor offers
 * IsValid, which checks its referenced unit ids against a world and reports an error message. Each
 * also offers CreateOrder, which builds the order from the shared templates in TAIConst and
 * resolves the ids again at that moment. CreateOrder returns null when a referenced unit is gone,
 * and the Do Nothing descriptor returns null for every unit.
 */
using System;
using Common.ODX;
using Common.Unit;
using Common.Geom;
using Common.World;

namespace UnitTemplate.Common
{
	public abstract class TOrderDescriptor : TSuper
	{
		public TOrderDescriptor()
			:base()
		{
			
		}
		
		/// <summary>
		/// In every subclass here, error is null on success and on failure is a message naming the
		/// offending id.
		/// </summary>
		public abstract bool IsValid(TWorld world, out string error);
		public abstract TOrder CreateOrder(TUnit unit);
	}
	
	[ODXDoc(Name="Do Nothing",Tip="Cancel all orders.")]
	public class TOrderDescriptorDoNothing : TOrderDescriptor
	{
		public TOrderDescriptorDoNothing()
			:base()
		{
		}
		
		public override bool IsValid(TWorld world, out string error)
		{
			error = null;
			return true;
		}
	
		public override TOrder CreateOrder(TUnit unit)
		{
			return null;	// do nothing
		}
		
		
	}
	
	[ODXDoc(Name="Hold Position",Tip="Units will hold position: no move is allowed.")]
	public class TOrderDescriptorHoldPosition : TOrderDescriptor
	{
		public TOrderDescriptorHoldPosition()
			:base()
		{
		}
		
		public override bool IsValid(TWorld world, out string error)
		{
			error = null;
			return true;
		}
	
		public override TOrder CreateOrder(TUnit unit)
		{
			// Anchors the hold at the unit's position at the moment the order is built, not at any
			// configured point.
			return global::Common.TAIConst.OrderHoldPosition.CreateOrderWithDestination(unit.Position2D);
		}
	}

	[ODXDoc(Name="Guard Position",Tip="Units will guard position: if unit moves, unit will come back.")]
	public class TOrderDescriptorGuardPosition : TOrderDescriptor
	{
		public TOrderDescriptorGuardPosition()
			:base()
		{
		}
		
		public override bool IsValid(TWorld world, out string error)
		{
			error = null;
			return true;
		}
	
		public override TOrder CreateOrder(TUnit unit)
		{
			// As with holding, the guarded point is the unit's position when the order is built.
			return global::Common.TAIConst.OrderGuardPosition.CreateOrderWithDestination(unit.Position2D);
		}
	}

	[ODXDoc(Name="Move",Tip="Move to a destination.")]
	public class TOrderDescriptorMove : TOrderDescriptor
	{
		[ODXConstraintIsUnitNotNull(Tip="Location to move to.",UnitFilterType=typeof(UnitTemplate.CommandScript.TUnitFilterTag))]
		[ODX]
		public int Destination;

		[ODX]
		[ODXConstraintIsBoolean(Tip="True of unit can stop to shoot at enemies.")]
		public bool CanStopToShootAtEnemies;

		public TOrderDescriptorMove()
			:base()
		{
		}
		
		/// <summary>
		/// Requires Destination to exist in the world and to be a TUnitTemplateBalise. The error
		/// message tells apart an unknown id from one that is not a tag.
		/// </summary>
		public override bool IsValid(TWorld world, out string error)
		{
			TUnit unit;
			if (!world.UnitDico.TryGetValue(Destination,out unit))
			{
				error = "Unknown Location with Id="+Destination;
				return false;
			}
			if (!(unit.UnitType is UnitTemplate.UnitType.TUnitTemplateBalise))
			{
				error = "Location with Id="+Destination+" is not a Tag";
				return false;
			}
			error = null;
			return true;
		}
		
		public override TOrder CreateOrder(TUnit unit)
		{
			// Looks the destination up again because the world can change after validation; if it
			// is gone, no order is issued.
			if (unit.World.UnitDico.ContainsKey(Destination))
			{
				TVector2D target = unit.World.UnitDico[Destination].Position2D;
				
				// True selects the move-and-attack template and false a plain move; both head for
				// the same point.
				if (CanStopToShootAtEnemies)
				{
					return global::Common.TAIConst.OrderMoveAndAttackWithDestination.CreateOrderWithDestination(target); // move and shoot order
				}
				else
				{
					return global::Common.TAIConst.OrderMoveWithDestination.CreateOrderWithDestination(target);	// move order
				}
			}
			
			return null;
		}
	}

	[ODXDoc(Name="Attack Unit",Tip="Attack a given unit.")]
	public class TOrderDescriptorAttackUnit : TOrderDescriptor
	{
		[ODX]
		[ODXConstraintIsUnitNotNull(Tip="Target unit.",UnitFilterType=typeof(UnitTemplate.CommandScript.TUnitFilterShootable))]
		public int TargetUnit;

		public TOrderDescriptorAttackUnit()
			:base()
		{
		}
		
		/// <summary>
		/// Checks only that the target id exists, not the shootable filter named on the field.
		/// </summary>
		public override bool IsValid(TWorld world, out string error)
		{
			if (!world.UnitDico.ContainsKey(TargetUnit))
			{
				error = "Unknown Unit with Id="+TargetUnit;
				return false;
			}
			
			error = null;
			return true;
		}
		
		public override TOrder CreateOrder(TUnit unit)
		{
			if (unit.World.UnitDico.ContainsKey(TargetUnit))
			{
				TUnit target = unit.World.UnitDico[TargetUnit];
				
				// Passes both the target unit and its position at this moment to the order
				// template.
				return global::Common.TAIConst.OrderAttackUnit.CreateOrderWithUnit(target,target.Position2D);
			}
			
			return null;
		}
	}

	[ODXDoc(Name="Use Skill",Tip="Use a skill of unit.")]
	public class TOrderDescriptorUseSkill : TOrderDescriptor
	{
		/// <summary>
		/// CreateOrder returns null when FindSkillOrNull finds no skill at this zero-based index.
		/// </summary>
		[ODXConstraintIsIntPositiveOrZero(Tip="Index of Skill in SkillList, starting from 0")]
		[ODX]
		public int SkillIndex;
		
		/// <summary>
		/// TargetUnit and Destination use 0 for none, which IsValid accepts without any lookup.
		/// </summary>
		[ODXConstraintIsUnitOrNull(Tip="Optional target unit.",UnitFilterType=typeof(UnitTemplate.CommandScript.TUnitFilterShootable))]
		[ODX]
		public int TargetUnit;
		
		[ODX]
		[ODXConstraintIsUnitOrNull(Tip="Optional destination.",UnitFilterType=typeof(UnitTemplate.CommandScript.TUnitFilterTag))]
		public int Destination;
		
		public TOrderDescriptorUseSkill()
			:base()
		{
		}

		/// <summary>
		/// Each optional id is checked only when nonzero: TargetUnit must exist, and Destination
		/// must exist and be a tag.
		/// </summary>
		public override bool IsValid(TWorld world, out string error)
		{
			if (TargetUnit!=0 && !world.UnitDico.ContainsKey(TargetUnit))
			{
				error = "Unknown Unit with Id="+TargetUnit;
				return false;
			}

			if (Destination!=0)
			{
				TUnit unit;
				if (!world.UnitDico.TryGetValue(Destination,out unit))
				{
					error = "Unknown Location with Id="+Destination;
					return false;
				}
				if (!(unit.UnitType is UnitTemplate.UnitType.TUnitTemplateBalise))
				{
					error = "Location with Id="+Destination+" is not a Tag";
					return false;
				}
			}

			error = null;
			return true;
		}
		
		public override TOrder CreateOrder(TUnit unit)
		{
			// An unresolved id leaves target null and its position at TVector2D.Zero, and these
			// values are passed on rather than causing a failure.
			TUnit target = null;
			TVector2D targetPos = TVector2D.Zero;
			TVector2D destination = TVector2D.Zero;
			if (unit.World.UnitDico.ContainsKey(TargetUnit))
			{
				target = unit.World.UnitDico[TargetUnit];
				targetPos = target.Position2D;
			}
			
			if (unit.World.UnitDico.ContainsKey(Destination))
				destination = unit.World.UnitDico[Destination].Position2D;
			
			// The order is built only when the unit type has a skill at SkillIndex, and that same
			// index is handed to the order.
			if (unit.UnitType.FindSkillOrNull(unit,SkillIndex)!=null)
				return global::Common.TAIConst.OrderSkill.CreateOrderWithAll(target,targetPos,SkillIndex,destination);
			
			return null;
		}
	}
}
