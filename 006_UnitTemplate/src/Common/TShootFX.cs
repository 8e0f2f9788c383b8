/*
 * Abstract description of a shooting FX. It gives the time before and after the shot, computed
 * either from a dictionary of time intervals keyed by int or from a resource loader, and returns
 * the FX command resolved through an FX lookup.
 */
using Common.CommandBase;
using Common.ODX;
using Common.Interface;
using Message.Interface;
using Common.Geom;
using Common.Unit;
using Common.Generic;

namespace UnitTemplate.Common
{
	public abstract class TShootFX : TSuper
	{
		public abstract double DurationPreShoot(TDictionary<int,TTimeInterval> dico);
		public abstract double DurationPostShoot(TDictionary<int,TTimeInterval> dico);

		public abstract double DurationPreShoot(IRessourceLoader ressourceLoader);
		public abstract double DurationPostShoot(IRessourceLoader ressourceLoader);

		public abstract TCommand GetShootFX(IGetFXById getFXById);
	}
}
