/*
 * Adds only an empty constructor to TConcreteInterfaceBuilder; everything else is inherited from
 * the base class.
 */
using Common.ODX;
using Common.Interface;
using Common.CommandBase;
using Common.Geom;

namespace Client.ConcreteInterfaceBuilder {
	public class TConcreteInterfaceBuilderTranslatedTextAndImage : TConcreteInterfaceBuilder {
		public TConcreteInterfaceBuilderTranslatedTextAndImage ( ) {
			}
		}
	}
