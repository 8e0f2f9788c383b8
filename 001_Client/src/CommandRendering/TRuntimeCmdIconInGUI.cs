/*
 * Runtime command whose Run hands its command, cast to TCommandIconInGUI, and itself to the view's
 * leef factory to add an icon in the GUI.
 */
using Common.CommandBase;
using Common.ODX;
using Common.Geom;
using Common.RealTime;
using Common.World;

namespace Client.CommandRendering
{
	public class TRuntimeCmdIconInGUI : TRuntimeCmd
	{
		public TRuntimeCmdIconInGUI(TCommand command)
			: base(command)
		{
		}

		public override void Run(IContextGetter contextGetter)
		{
			TMobile mobile = contextGetter.Mobile;
			Client.View.TView view = mobile.ViewAsSuper as Client.View.TView;
			view.LeefFactory.AddIconInGUI(Command as TCommandIconInGUI, this);
		}
	}
}
