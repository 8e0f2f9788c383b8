/*
 * Adds only an empty constructor to TConcreteInterfaceBuilder; all behaviour is inherited.
 */
using Common.CommandBase;
using Common.Geom;
using Common.Interface;
using Common.ODX;

namespace Client.ConcreteInterfaceBuilder {
	public class TConcreteInterfaceBuilderEmpty : TConcreteInterfaceBuilder {
		public TConcreteInterfaceBuilderEmpty ( ) {
			}
		}
	}
