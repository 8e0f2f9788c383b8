using Common.Geom;
using Common.ODX;
using Message.Common;

namespace Message.Map
{
	/// <summary>
	/// A map listing entry; official maps use the i18n keys, community maps use NameAsString.
	/// </summary>
	public class TMsgStructPlayableMap : TSuper
	{
	    [ODX]
		public int IdPlayableMap;

		[ODX]
		public TMessageIdVerIdVer MessageIdVerIdVer;

		[ODX]
		public TVector2D WorldSize; // to ease campaign preview instanciation, even when the realized map is not loaded

		[ODX]
		public int IdImageVer; // to ease campaign preview instanciation, even when the realized map is not loaded

		[ODX]
		public int IdMapVerIfUpdate; // to ease campaign preview instanciation, even when the realized map is not loaded

		[ODX]
		public int NameI18NKey; // i18n key for official and official-derived maps

    	[ODX]
        public int DescriptionI18NKey; // i18n key for official and official-derived maps

		[ODX]
		public string NameAsString; // for community map

		[ODX]
		public bool IsInProd;

		[ODX]
		public int IdScenarioType;

		[ODX]
		public double Rating;

		[ODX]
		public string AuthorUserLogin;

		[ODX]
		public string AuthorGroupName;
	} // TMsgStructPlayableMap
}
