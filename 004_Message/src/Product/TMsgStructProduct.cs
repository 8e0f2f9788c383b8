/*
 * Product record whose fields carry ODX constraint attributes with tips. These require
 * non-negative prices and ids, image and I18N key references, a strictly positive campaign id, and
 * an artifact id or null. IsConstraintMultiOk, tagged as a constraint method, adds the checks that
 * depend on several fields, and it stops at the first failure.
 */
using Common.ODX;

namespace Message.Product
{
	public class TMsgStructProduct : TSuper
	{
	    [ODX]
		[ODXConstraintIsIntPositiveOrZero(Tip="Id", IsReadOnly=true)]
		public int ProductId;

		[ODXConstraintIsImage(Tip="Icon")]
		[ODX]
		public int Icon;

        [ODXConstraintIsI18NKey(Tip="Name")]
        [ODX]
        public int Name;

		[ODXConstraintIsI18NKey(Tip="Description")]
		[ODX]
		public int Description;

		[ODX]
		[ODXConstraintIsBoolean(Tip="Is in XPArena direct game?")]
		public bool IsInXPArena;

		[ODX]
		[ODXConstraintIsBoolean(Tip="Is in Facebook?")]
		public bool IsInFacebook;

		[ODX]
		[ODXConstraintIsBoolean(Tip="Is in Android?")]
		public bool IsInAndroid;

		[ODXConstraintIsIntPositiveOrZero(Tip="Price in Euros")]
		[ODX]
		public int PriceEuro;

		[ODXConstraintIsIntPositiveOrZero(Tip="Id Global")]
		[ODX]
		public int IdGlobal;

		[ODX]
		[ODXConstraintIsBoolean(Tip="Is in Kongregate?")]
		public bool IsInKongregate;

		[ODXConstraintIsIntPositiveOrZero(Tip="Price in Kongregate Kreds")]
		[ODX]
		public int PriceKreds;
		
		[ODX]
		[ODXConstraintIsString(Tip="Item key in Kongregate")]
		public string KongregateItemKey;

		[ODXConstraintIsIntStrictlyPositive(Tip="Campaign Id")]
		[ODX]
		public int IdCampaign;
		
		[ODXConstraintIsArtifactOrNull(Tip="Artifact Id or NULL")]
		[ODX]
		public int IdArtifact;
					
		[ODXConstraintMethod]
		public bool IsConstraintMultiOk(out string error)
		{
			// A Kongregate product needs a PriceKreds above zero and a KongregateItemKey that is
			// neither null nor empty.
			if (IsInKongregate)
			{
				// Concerning Kreds prices
				if (PriceKreds <= 0)
				{
					error = "PriceKreds must be > 0";
					return false;
				} // if
				
				if((KongregateItemKey == null) || (KongregateItemKey == ""))
				{
					error = "KongregateItemKey must be defined";
					return false;
				}
			}
			
			// Either the Facebook or the XPArena flag requires a positive PriceEuro and a positive
			// IdGlobal. For example, IsInFacebook with PriceEuro 0 fails on the price before
			// IdGlobal is checked.
			if (IsInFacebook || IsInXPArena)
			{
				if (PriceEuro <=0)
				{
					error = "PriceEuro must be > 0";
					return false;
				}
				
				// Concerning global products
				if (IdGlobal <= 0)
				{
					error = "IdGlobal must be defined";
					return false;
				} // if
			}			
			
			// error is null only when every check has passed.
			error = null;
			return true;
		} // IsConstraintMultiOk
	} // TMsgStructProduct
}
