/*
 * Adds only an empty constructor to TConcreteInterfaceBuilder; everything else is inherited from
 * it.
 */
using Common.ODX;
using Common.Interface;
using Common.CommandBase;
using Common.Geom;

namespace Client.ConcreteInterfaceBuilder {
	public class TConcreteInterfaceBuilderUnitTypeIcon : TConcreteInterfaceBuilder {
		public TConcreteInterfaceBuilderUnitTypeIcon ( ) {
			}
		}
	}
