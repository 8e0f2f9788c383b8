/*
 * Holds one ODX-tagged camera move: origin and target location, a ModifyZoom flag with origin and
 * target zoom, and start and end game times.
 */
using Common;
using Common.Generic;
using Common.ODX;
using Common.Unit;
using Common.Helper;
using Common.Localization;
using Common.Geom;

namespace Common.Unit
{
	public class TMoveCamera : TSuper
	{
		[ODX]
		public TVector2D OriginLocation;
		[ODX]
		public TVector2D TargetLocation;
		[ODX]
		public bool ModifyZoom;
		[ODX]
		public double OriginZoom;
		[ODX]
		public double TargetZoom;
		[ODX]
		public double StartGameTime;
		[ODX]
		public double EndGameTime;
	}
}
