/*
 * Snapshot classes for unit orders, one per order shape. The base Fill copies the common fields
 * (type, id, grouped unit ids as a string, received time), and each subclass calls it before
 * adding its own payload. CreateOrder rebuilds a live order, turning saved unit ids back into
 * units through the supplied id-to-unit dictionary.
 */
using Common.Geom;
using Common.Generic;
using Common.ODX;
using Common.Helper;

namespace Common.Unit
{
	public class TSaveOrder : TSuper
	{
		[ODX]
		public TOrderType OrderType;
		[ODX]
		public int Id;
		[ODX]
		public string OtherUnitInOrderGroupOrNull_AsString;
		[ODX]
		public double ReceivedTime;

		internal virtual void Fill(TOrder order)
		{
			OrderType = order.OrderType;
			Id = order.Id;
			// The group id list is stored only when present and non-empty; otherwise the string
			// stays null.
			if (order.OtherUnitInOrderGroupOrNull != null && order.OtherUnitInOrderGroupOrNull.Count > 0)
			{
				OtherUnitInOrderGroupOrNull_AsString = THelperUniqueIdList.GetIdListAsString(order.OtherUnitInOrderGroupOrNull);
			}
			ReceivedTime = order.ReceivedTime;
		}

		/// <summary>
		/// The rebuilt base order receives only OrderType.
		/// </summary>
		internal virtual TOrder CreateOrder(TDictionary<int, TUnit> unitDico)
		{
			TOrder tOrder = new TOrder(OrderType);
			return tOrder;
		}
	}
	public class TSaveOrderWithUnit : TSaveOrder
	{
		[ODX]
		public int UnitId;
		[ODX]
		TVector2D UnitPositionIfKilled;

		internal override void Fill(TOrder order)
		{
			base.Fill(order);
			// The order must be a TOrderWithUnit; with any other order the as cast gives null and
			// the member access throws.
			if ((order as TOrderWithUnit).UnitValue != null)
			{
				UnitId = (order as TOrderWithUnit).UnitValue.Id;
				UnitPositionIfKilled = (order as TOrderWithUnit).UnitPositionIfKilled;
			}
			else
			{
				// Id 0 stands for no unit; the position is saved in both branches.
				UnitId = 0;
				UnitPositionIfKilled = (order as TOrderWithUnit).UnitPositionIfKilled;
			}
		}

		internal override TOrder CreateOrder(TDictionary<int, TUnit> unitDico)
		{
			// The lookup has no ContainsKey guard here, so UnitId must be a key of unitDico.
			return new TOrderWithUnit(OrderType)
			{
				UnitValue = unitDico[UnitId],
				UnitPositionIfKilled = UnitPositionIfKilled
			};
		}
	}
	public class TSaveOrderWithUnitAndInt : TSaveOrder
	{
		[ODX]
		public int UnitId;
		[ODX]
		TVector2D UnitPositionIfKilled;
		[ODX]
		public int IntValue;

		internal override void Fill(TOrder order)
		{
			base.Fill(order);
			if ((order as TOrderWithUnitAndInt).UnitValue != null)
			{
				UnitId = (order as TOrderWithUnitAndInt).UnitValue.Id;
				UnitPositionIfKilled = (order as TOrderWithUnitAndInt).UnitPositionIfKilled;
				IntValue = (order as TOrderWithUnitAndInt).IntValue;
			}
			else
			{
				UnitId = 0;
				UnitPositionIfKilled = (order as TOrderWithUnitAndInt).UnitPositionIfKilled;
				IntValue = (order as TOrderWithUnitAndInt).IntValue;
			}
		}

		internal override TOrder CreateOrder(TDictionary<int, TUnit> unitDico)
		{
			return new TOrderWithUnitAndInt(OrderType)
			{
				UnitValue = unitDico[UnitId],
				UnitPositionIfKilled = UnitPositionIfKilled,
				IntValue = IntValue
			};
		}
	}
	public class TSaveOrderWithUnitType : TSaveOrder
	{
		[ODX]
		public TUnitType UnitType;

		internal override void Fill(TOrder order)
		{
			base.Fill(order);
			if ((order as TOrderWithUnitType).UnitType != null)
			{
				UnitType = (order as TOrderWithUnitType).UnitType;
			}
			else
			{
				UnitType = null;
			}
		}

		internal override TOrder CreateOrder(TDictionary<int, TUnit> unitDico)
		{
			return new TOrderWithUnitType(OrderType)
			{
				UnitType = UnitType
			};
		}
	}
	public class TSaveOrderWithInt : TSaveOrder
	{
		[ODX]
		public int IntValue;

		internal override void Fill(TOrder order)
		{
			base.Fill(order);
			if ((order as TOrderWithInt).IntValue != 0)
			{
				IntValue = (order as TOrderWithInt).IntValue;
			}
			else
			{
				IntValue = 0;
			}
		}

		internal override TOrder CreateOrder(TDictionary<int, TUnit> unitDico)
		{
			return new TOrderWithInt(OrderType)
			{
				IntValue = IntValue
			};
		}
	}
	public class TSaveOrderWithDestination : TSaveOrder
	{
		[ODX]
		public double DestinationX;
		[ODX]
		public double DestinationY;

		internal override void Fill(TOrder order)
		{
			base.Fill(order);
			// Destination is split into two doubles and rebuilt as a new TVector2D in CreateOrder.
			DestinationX = (order as TOrderWithDestination).Destination.X;
			DestinationY = (order as TOrderWithDestination).Destination.Y;
		}

		internal override TOrder CreateOrder(TDictionary<int, TUnit> unitDico)
		{
			return new TOrderWithDestination(OrderType)
			{
				Destination = new TVector2D(DestinationX, DestinationY)
			};
		}
	}
	public class TSaveOrderWithAll : TSaveOrder
	{
		[ODX]
		public int UnitId;
		[ODX]
		TVector2D UnitPositionIfKilled;
		[ODX]
		public int IntValue;
		[ODX]
		public TVector2D Destination;

		internal override void Fill(TOrder order)
		{
			base.Fill(order);
			// A missing unit saves id 0, while position, int and destination are copied in every
			// case.
			if ((order as TOrderWithAll).UnitValue != null)
			{
				UnitId = (order as TOrderWithAll).UnitValue.Id;
			}
			else
			{
				UnitId = 0;
			}
			UnitPositionIfKilled = (order as TOrderWithAll).UnitPositionIfKilled;
			IntValue = (order as TOrderWithAll).IntValue;
			Destination = (order as TOrderWithAll).Destination;
		}

		internal override TOrder CreateOrder(TDictionary<int, TUnit> unitDico)
		{
			// Returns null when the saved unit id is not in the dictionary, so callers must handle
			// a null order; for example, a unit saved as id 0 gives null unless 0 is a key.
			if (unitDico.ContainsKey(UnitId))
			{
				return new TOrderWithAll(OrderType)
				{
					UnitValue = unitDico[UnitId],
					UnitPositionIfKilled = UnitPositionIfKilled,
					IntValue = IntValue,
					Destination = Destination
				};
			}
			else
			{
				return null;
			}
		}
	}
}
