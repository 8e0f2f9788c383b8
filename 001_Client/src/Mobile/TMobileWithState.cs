/*
 * Mobile that follows its unit's state machine. Once launched, it listens for state changes, plays
 * the FX command that IGetFX returns for each state entered, kills its running commands when a
 * state is left, and unregisters when killed.
 */
namespace Client.Mobile {
	using Common.Base;
	using Common.Unit;
	using Common.CommandBase;
	using Common.Geom;
	using Client.View;

	public class TMobileWithState : Common.Geom.TMobile, IOnStateChanged {
		public Client.View.TView View { get { return m_View; } }

		IGetFX			m_GetFX;
		Client.View.TView		m_View;
		int	m_ZIndex;

		public TMobileWithState(Common.Unit.TUnit unit, IGetFX getFX, Client.View.TView view, TLeefZIndex leefZIndex) {
			m_GetFX = getFX;
			m_View = view;
			m_ZIndex = THelperLeef.ZIndex(leefZIndex);
		}
		public override TSuper ViewAsSuper {
			get {
				return m_View;
			}
		}

		public override int ZIndex {
			get { return m_ZIndex; }
		}

		/// <summary>
		/// Registers before checking Started so that no change is missed, then replays the start
		/// and the current state for a unit that is already running.
		/// </summary>
		public void Launch () {
			this.Unit.UnitClientData.AddOnStateChanged(this);
			if (this.Unit.Started) {
				OnStarted();
				OnEnter(this.Unit.State);
			}
		}

		protected override void OnKilled() {
			if (this.Unit != null) {
				this.Unit.UnitClientData.RemoveOnStateChanged(this);
			}
			base.OnKilled();
		}

		public void OnStarted () {
		}

		public void OnStopped () {
		}

		public void OnEnter (TState state) {
			if (state != null) {
				TCommand command = m_GetFX.GetFX(this.Unit, state.StateType);
				LaunchCommand(command);
			}
		}

		public void OnLeave (TState state) {
			// Once the mobile is killed, its commands are left untouched.
			if (!Killed) {
				this.CommandManager.KillCommands();
			}
		}
	}
}
