/*
 * Describes one published map: its ids, image version, IdMapVerIfUpdate, name, creation and
 * last-modified dates, in-production flag and scenario type.
 */
using Common.ODX;
using System;

namespace Message.Map
{
	public class TMsgStructPublishedMap : TSuper
	{
	    [ODX]
		public int IdPublishedMap;

		[ODX]
		public int IdMap;

		[ODX]
        public int IdMapVer;

		[ODX]
        public int IdImageVer;

		[ODX]
        public int IdMapVerIfUpdate;

		[ODX]
     	public string NameAsString;

		[ODX]
		public DateTime DateLastModified;

		[ODX]
		public DateTime DateCreation;

		[ODX]
		public bool IsInProd;

		[ODX]
		public int IdScenarioType;
	} // TMsgStructPublishedMap
}
