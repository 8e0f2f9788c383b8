/*
 * Adds only an empty constructor to TConcreteInterfaceBuilder; all behaviour is inherited.
 */
using Common.ODX;
using Common.Interface;
using Common.CommandBase;
using Common.Geom;

namespace Client.ConcreteInterfaceBuilder {
	public class TConcreteInterfaceBuilderImage : TConcreteInterfaceBuilder {
		public TConcreteInterfaceBuilderImage ( ) {
			}
		}
	}
