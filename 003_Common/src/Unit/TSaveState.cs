/*
 * Saved form of a unit's state: the state type as an index into the unit type's StateList, an
 * optional parameter, the entry time and the random roll. Parameter classes restore unit
 * references by id in Load; an id missing from the dictionary yields a parameter with a null unit
 * instead of failing.
 */
using System;
using Common.Geom;
using Common.Generic;
using Common.ODX;
using Common.Delaunay;

namespace Common.Unit
{
	public class TSaveState : TSuper
	{
		[ODX]
		public int StateTypeIndice;
		[ODX]
		public TSaveStateParam StateParam;
		[ODX]
		public double GameTimeEnterState;
		[ODX]
		public int RandomIntBetweenZeroAnd99;

		internal virtual void Fill(TState state)
		{
			// The index only means something against the same unit type's StateList order when the
			// state is loaded.
			StateTypeIndice = state.Unit.UnitType.StateList.IndexOf(state.StateType);
			// Without a parameter, StateParam stays null.
			if (state.StateParam != null)
			{
				StateParam = state.StateParam.Save();
			}
			GameTimeEnterState = state.GameTimeEnterState;
			RandomIntBetweenZeroAnd99 = state.RandomIntBetweenZeroAnd99;
		}
	}
	public abstract class TSaveStateParam : TSuper
	{
		internal abstract TStateParam Load(TDictionary<int, TUnit> unitDico);
	}
	public class TSaveStateParamUnit : TSaveStateParam
	{
		[ODX]
		public int UnitId;

		internal override TStateParam Load(TDictionary<int, TUnit> unitDico)
		{
			// For example, a UnitId of 7 that is absent from unitDico gives TStateParamUnit(null).
			if (unitDico.ContainsKey(UnitId))
			{
				return new TStateParamUnit(unitDico[UnitId]);
			}
			else
			{
				return new TStateParamUnit(null);
			}
		}
	}
	public class TSaveStateParamUnitAndInt : TSaveStateParam
	{
		[ODX]
		public int UnitId;
		[ODX]
		public int IntValue;

		internal override TStateParam Load(TDictionary<int, TUnit> unitDico)
		{
			if (unitDico.ContainsKey(UnitId))
			{
				return new TStateParamUnitAndInt(unitDico[UnitId], IntValue);
			}
			else
			{
				return new TStateParamUnitAndInt(null, IntValue);
			}
		}
	}
	public class TSaveStateParamPosition : TSaveStateParam
	{
		[ODX]
		public TVector2D Position;

		internal override TStateParam Load(TDictionary<int, TUnit> unitDico)
		{
			// Position needs no lookup, so unitDico goes unused here.
			return new TStateParamPosition(Position);
		}
	}
	public class TSaveStateParamAll : TSaveStateParam
	{
		[ODX]
		public int UnitId;
		[ODX]
		public int IntValue;
		[ODX]
		public TVector2D Position;
		
		internal override TStateParam Load(TDictionary<int, TUnit> unitDico)
		{
			if (unitDico.ContainsKey(UnitId))
			{
				return new TStateParamAll(unitDico[UnitId], IntValue, Position);
			}
			else
			{
				return new TStateParamAll(null, IntValue, Position);
			}
		}
	}
}
