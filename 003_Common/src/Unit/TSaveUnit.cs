/*
 * Saved form of a whole unit. Fill copies the ids, type, transform and flags, and delegates to
 * each part's own Save for the state, every property, every order and both trajectories; the
 * resulting TSave objects nest inside this one.
 */
using Common.Generic;
using Common.Geom;
using Common.Delaunay;
using Common.ODX;

namespace Common.Unit
{
	public class TSaveUnit : TSuper
	{
		[ODX]
		public int PeopleId;
		[ODX]
		public int Id;
		[ODX]
		public TUnitType UnitType;
		[ODX]
		public TSaveState State;
		[ODX]
		public TList<TSaveProperty> PropertyList;
		[ODX]
		public TList<TSaveOrder> OrderList;
		[ODX]
		public TVector2D Position2D;
		[ODX]
		public TVector2D Orientation2D;
		[ODX]
		public double Scale;
		[ODX]
		public bool HorizontalSymmetry;
		[ODX]
		public bool VerticalSymmetry;
		[ODX]
		public bool Started;
		[ODX]
		public int BuilderUnitId;
		[ODX]
		public int BuilderOrderId;
		[ODX]
		public TSaveTrajectory Trajectory;
		[ODX]
		public TSaveTrajectory PuppetTrajectory;
		[ODX]
		public TList<TSaveCharm> CharmList;

		internal void Fill(TUnit unit)
		{
			// The unit must have a People; only its id is saved.
			PeopleId = unit.People.Id;
			Id = unit.Id;
			UnitType = unit.UnitType;
			if (unit.State != null)
			{
				State = unit.State.Save();
			}
			// A null list, state or trajectory leaves the matching field null rather than an empty
			// value.
			if (unit.PropertyList != null)
			{
				PropertyList = new TList<TSaveProperty>();
				// Saved in PropertyList order, one entry per property.
				foreach (TProperty property in unit.PropertyList)
				{
					TSaveProperty saveProperty = property.Save();
					PropertyList.Add(saveProperty);
				}
			}
			if (unit.OrderListOrNull != null)
			{
				OrderList = new TList<TSaveOrder>();
				foreach (TOrder order in unit.OrderListOrNull)
				{
					TSaveOrder saveOrder = order.Save();
					OrderList.Add(saveOrder);
				}
			}
			if (unit.CharmListOrNull != null)
			{
				CharmList = new TList<TSaveCharm>();
				foreach (TCharm charm in unit.CharmListOrNull)
				{
					// Only charms flagged IsFromCaracteristics are kept; the rest are left out of
					// the save.
					if (charm.IsFromCaracteristics)
					{
						TSaveCharm saveCharm = new TSaveCharm();
						saveCharm.Fill(charm);
						CharmList.Add(saveCharm);
					}
				}
			}
			Position2D = unit.Position2D;
			Orientation2D = unit.Orientation2D;
			Scale = unit.Scale;
			HorizontalSymmetry = unit.HorizontalSymetry;
			VerticalSymmetry = unit.VerticalSymetry;
			if (unit.Trajectory != null)
			{
				Trajectory = unit.Trajectory.Save();
			}
			if (unit.PuppetTrajectory != null)
			{
				PuppetTrajectory = unit.PuppetTrajectory.Save();
			}
			Started = unit.Started;
		}
	}
}
