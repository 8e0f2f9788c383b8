/*
 * Adds only an empty constructor to TConcreteInterfaceBuilder; everything else is inherited from
 * it.
 */
using Common.CommandBase;
using Common.Geom;
using Common.Interface;
using Common.ODX;

namespace Client.ConcreteInterfaceBuilder {
	public class TConcreteInterfaceBuilderTranslatedText : TConcreteInterfaceBuilder {
		public TConcreteInterfaceBuilderTranslatedText ( ) {
			}
		}
	}
