/*
 * Serializable recursive tree: each node has a title, a list of named variant properties and a
 * list of child nodes. Both lists are created on the first add, so a null list means there are
 * none.
 */
using Common.Protocol;
using Common.ODX;
using Common.Generic;

namespace Message.Common
{
	public class TMsgStructTree : TSuper
	{
		[ODX]
		public string Title;

		[ODX]
		public TList<TMsgStructProperty> PropertyList;

		[ODX]
		public TList<TMsgStructTree> SonList;

		public TMsgStructTree ()
		{
		}

		public TMsgStructTree(string title) : base()
		{
			Title = title;
		}

		public void AddSon(TMsgStructTree msgStructTree)
		{
			if (SonList == null) {
				SonList = new TList<TMsgStructTree>();
			}
			SonList.Add (msgStructTree);
		}

		public void AddProperty(string name, object value)
		{
			TMsgStructProperty prop = new TMsgStructProperty();
			prop.Name = name;
			// The value is wrapped in a TMsgStructVariant, so its runtime type selects the
			// variant's type code.
			prop.Value = new TMsgStructVariant(value);
			if (PropertyList == null) {
				PropertyList = new TList<TMsgStructProperty>();
			}
			PropertyList.Add (prop);
		}

		public static TMsgStructTree EmptyTree ()
		{
			TMsgStructTree tree = new TMsgStructTree ();
			tree.AddProperty ("Comment", "Tree is empty");
			return tree;
		}
	}
}
