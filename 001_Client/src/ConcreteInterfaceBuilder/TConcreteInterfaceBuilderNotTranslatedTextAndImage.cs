using Common.ODX;
using Common.Interface;
using Common.CommandBase;
using Common.Geom;
using Common.Link;

namespace Client.ConcreteInterfaceBuilder {
	/// <summary>
	/// Builder for untranslated text plus an image, with no members.
	/// </summary>
	public class TConcreteInterfaceBuilderNotTranslatedTextAndImage : TConcreteInterfaceBuilder {
		public TConcreteInterfaceBuilderNotTranslatedTextAndImage ( ) {
			}
		}
	}
