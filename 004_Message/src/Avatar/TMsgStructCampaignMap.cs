/*
 * Serializable campaign map state: map and image versions, world size, explored-area bytes,
 * persistent world data, position, localization keys and per-difficulty completion flags. Some of
 * those flags come from other avatars of the same type. CalculateProportion is the only logic.
 */
using Common.ODX;
using Common.Protocol;
using Common.Generic;
using Common.Geom;
using Common.Avatar;
using Common.World;

namespace Message.Avatar
{
	public class TMsgStructCampaignMap : TSuper
	{
		[ODX]
		public int IdCampaignMap;

		[ODX]
		public int IdMapVer;

		[ODX]
		public TVector2D WorldSize;

		[ODX]
		public int IdImageVer;

		[ODX]
		public int IdScenarioType;

		[ODX]
		public int IdCampaignMapState;

		[ODX]
		public byte[] CompressedExploredMap;

		[ODX]
		public TWorldPersistentData WorldPersistentData;

		[ODX]
		public double X;

		[ODX]
		public double Y;

		[ODX]
		public int IdI18NKeyName;

		[ODX]
		public int IdI18NKeyDescription;

		[ODX]
		public bool IsInProd;

		[ODX]
		public int XP;
		
		[ODX]
		public int Icon;

		[ODX]
		public bool IsActionMode;

		[ODX]
		public string ConditionOnPreviousMap;

		[ODX]
		public bool CompletedEasy;

		[ODX]
		public bool CompletedNormal;

		[ODX]
		public bool CompletedHard;

		[ODX]
		public bool AlreadyCompletedEasyByOtherAvatarOfSameType;

		[ODX]
		public bool AlreadyCompletedNormalByOtherAvatarOfSameType;

		[ODX]
		public bool AlreadyCompletedHardByOtherAvatarOfSameType;

		[ODX]
		public bool IsEnabled;

		public TMsgStructCampaignMap ()
		{
		}
		/// <summary>
		/// Scales WorldSize so the longer side becomes 1 and the shorter side becomes its ratio to
		/// the longer. A size of 200 by 100 gives multX 1 and multY 0.5. Equal sides take the else
		/// branch and give 1 and 1.
		/// </summary>
		public void CalculateProportion(out double multX, out double multY)
		{
			if (WorldSize.X > WorldSize.Y) {
				multX = 1;
				multY = WorldSize.Y / WorldSize.X;
			} else {
				multY = 1;
				multX = WorldSize.X / WorldSize.Y;
			}
		}
	}
}
