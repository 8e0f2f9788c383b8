/*
 * Models one game unit: its owning people, type, current state, queued orders, charms, properties,
 * scanner, trajectories and 2D position, orientation, scale and mirroring. Most setters that
 * change what other worlds must see first append a protocol command to World.ActionLog when
 * World.PrepareLog is set, then apply the change; on a non-master world they also notify
 * UnitClientData. Init registers the unit in the world lists, the id dictionary and the spatial
 * grid, Start begins thinking, and OnKilled tears everything down in a fixed order. Orders drive
 * behaviour: AddOrder, and the killing of the first order reported through
 * OnKillableElementKilled, lead to EndStateAndThinkAndStartState, which cancels the running state,
 * drops invalid orders and starts the state chosen by the type's brain. Load restores transform,
 * trajectories, properties and charms; Load2 restores orders and the state, resolving unit ids
 * through the given dictionary.
 */
namespace Common.Unit {
  /// <summary>
  /// The unit passes itself to its TKillableRefWithEvent first-order reference, and
  /// OnKillableElementKilled reacts to that order being killed.
  /// </summary>
  public class TUnit : TKillable, Common.Interface.IUniqueId, Common.World.IContextGetter, IOnKillableElementKilled {
    private Common.World.TWorld m_World;
    private TPeople m_People;
    private int m_Id;
    private Common.CommandBase.TCommandManager m_CommandManager;
    private TUnitType m_UnitType;
    private TState m_State;
    private Common.Generic.TList<TProperty> m_PropertyList;
    /// <summary>
    /// Created on first read and killed once the trajectory is set to null or the unit dies, so
    /// other code can attach work that must end with the current movement.
    /// </summary>
    private TKillable m_WillBeKilledOnTrajectorySetToNull;
    private Common.Delaunay.TTrajectory m_Trajectory;
    private Common.Delaunay.TTrajectory m_PuppetTrajectory;
    /// <summary>
    /// Written together with m_Position2D in SetPositionOrientation.
    /// </summary>
    private Common.Geom.TVector2D m_MasterPosition2D;
    private Common.Geom.TVector2D m_Position2D;
    private Common.Geom.TVector2D m_Orientation2D;
    private double m_Scale;
    private bool m_HorizontalSymetry;
    private bool m_VerticalSymetry;
    private bool m_Started;
    /// <summary>
    /// Orders in queue order; index 0 is the order being executed, exposed as FirstOrder.
    /// </summary>
    private TKillableList<TOrder> m_OrderListOrNull;
    /// <summary>
    /// Points at the current first order so that killing it calls back into
    /// OnKillableElementKilled.
    /// </summary>
    private TKillableRefWithEvent<TOrder> m_FirstOrderRefOrNull;
    private double m_GameTimeLastReceivedOrder;
    private TUnitClientData m_UnitClientData;
    private TKillableList<TCharm> m_CharmListOrNull;
    /// <summary>
    /// Created on first read; UpdateScanner kills it when the scanner reports an enemy and the
    /// first order is not prioritary.
    /// </summary>
    private TKillable m_WillBeKilledOnEnemyDetectedOnScanner;
    private TScanner m_Scanner;
    private bool m_NoThinkingAI;
    private bool m_IsHidden;
    /// <summary>
    /// Recorded by KillNaturalDeath before Kill so that OnKilled can write it into the kill
    /// command.
    /// </summary>
    private TPeople m_KillerPeopleOrNull;
    private bool m_IsNaturalDeath;
    public Common.World.TWorld World { get { return m_World; } }
    public TPeople People {
      get { return m_People; }
      set {
        // Reassigning the same people does nothing and is not logged; value.Id is read, so value
        // must not be null.
        if (m_People != value) {
          if (World.PrepareLog) {
            Common.CommandProtocol.TCommandSetPeople command = new Common.CommandProtocol.TCommandSetPeople();
            command.UnitId = m_Id;
            command.PeopleId = value.Id;
            m_World.ActionLog.AddCommand(command);
          }
          TPeople oldPeople = m_People;
          m_People = value;
          // The unit leaves the old people's lists before joining the new ones; the active list is
          // touched only for types whose IsActive is true, matching Init.
          oldPeople.UnitList.Remove(this);
          if (UnitType.IsActive()) {
            oldPeople.ActiveUnitList.Remove(this);
          }
          m_People.UnitList.Add(this);
          if (UnitType.IsActive()) {
            m_People.ActiveUnitList.Add(this);
          }
          UnitType.OnPeopleChange(this, oldPeople, m_People);
        }
      }
    }
    public int Id { get { return m_Id; } }
    public TUnitType UnitType { get { return m_UnitType; } }
    public TState State {
      get { return m_State; }
      set {
        // Order matters: slave exit hooks see the old state, the command is logged, the field
        // changes, then slave enter hooks see the new state. Either side may be null.
        if (m_State != value) {
          if (!IsMaster) {
            if (m_State != null && m_State.StateType.OnExitOnSlave != null) {
              m_State.StateType.OnExitOnSlave.Invoke(this);
            }
            if (UnitClientData != null) {
              UnitClientData.OnLeave(m_State);
            }
          }
          // A switch to null is not logged; only entering a real state sends a command.
          if (World.PrepareLog && value != null) {
            Common.CommandProtocol.TCommandUnitSwitchState command = new Common.CommandProtocol.TCommandUnitSwitchState();
            command.UnitId = m_Id;
            // The state type travels as its index in UnitType.StateList; Load2 maps a saved index
            // back the same way.
            command.StateTypeIndice = UnitType.StateList.IndexOf(value.StateType);
            command.RandomIntBetweenZeroAnd99 = value.RandomIntBetweenZeroAnd99;
            if (value.StateParam != null) {
              command.StateParam = value.StateParam.Save();
            }
            m_World.ActionLog.AddCommand(command);
          }
          m_State = value;
          if (!IsMaster) {
            if (m_State != null && m_State.StateType.OnEnterOnSlave != null) {
              m_State.StateType.OnEnterOnSlave.Invoke(this);
            }
            if (UnitClientData != null) {
              UnitClientData.OnEnter(m_State);
            }
          }
        }
      }
    }
    internal Common.Generic.TList<TProperty> PropertyList { get { return m_PropertyList; } }
    public TKillable WillBeKilledOnTrajectorySetToNull {
      get {
        if (m_WillBeKilledOnTrajectorySetToNull == null) {
          m_WillBeKilledOnTrajectorySetToNull = new TKillable();
        }
        return m_WillBeKilledOnTrajectorySetToNull;
      }
    }
    public Common.Delaunay.TTrajectory Trajectory {
      get { return m_Trajectory; }
      set {
        // Skipped only when both old and new are null, so setting a non-null trajectory again is
        // still logged.
        if (m_Trajectory != null || value != null) {
          if (World.PrepareLog) {
            Common.CommandProtocol.TCommandSetTrajectory command = new Common.CommandProtocol.TCommandSetTrajectory();
            command.SetTrajectory = true;
            command.UnitId = m_Id;
            if (value != null) {
              command.Trajectory = value.Save();
            }
            m_World.ActionLog.AddCommand(command);
          }
          m_Trajectory = value;
          // The field is cleared before Kill, so code reached during the kill that reads the
          // getter gets a fresh killable instead of the dying one.
          if (m_Trajectory == null && m_WillBeKilledOnTrajectorySetToNull != null) {
            TKillable killable = m_WillBeKilledOnTrajectorySetToNull;
            m_WillBeKilledOnTrajectorySetToNull = null;
            killable.Kill();
          }
        }
      }
    }
    public Common.Delaunay.TTrajectory PuppetTrajectory {
      get { return m_PuppetTrajectory; }
      set {
        if (m_PuppetTrajectory != null || value != null) {
          if (World.PrepareLog) {
            Common.CommandProtocol.TCommandSetTrajectory command = new Common.CommandProtocol.TCommandSetTrajectory();
            command.SetTrajectory = true;
            command.UnitId = m_Id;
            command.IsPuppet = true;
            if (value != null) {
              command.Trajectory = value.Save();
            }
            m_World.ActionLog.AddCommand(command);
          }
          // On master or slave-only, a non-null puppet trajectory interrupts thinking: an existing
          // state is killed and cleared before the trajectory is stored; without a state, a think
          // task is built, the trajectory stored, and the task run at the current game time.
          if (value != null && (IsMaster || IsSlaveOnly)) {
            if (State != null) {
              State.Kill();
              State = null;
              m_PuppetTrajectory = value;
            } else {
              Common.RealTime.TTaskThink taskThink = new Common.RealTime.TTaskThink(World, this, false);
              m_PuppetTrajectory = value;
              taskThink.Run(World.Scheduler.GameTimeInSeconds);
            }
          } else {
            m_PuppetTrajectory = value;
          }
        }
      }
    }
    public Common.Geom.TVector2D Position2DWithoutTrajectory { get { return m_Position2D; } }
    public Common.Geom.TVector2D Position2D { get { return m_Position2D; } }
    public Common.Geom.TVector2D Orientation2D { get { return m_Orientation2D; } }
    public double Scale {
      get { return m_Scale; }
      set {
        if (m_Scale != value) {
          if (World.PrepareLog) {
            Common.CommandProtocol.TCommandSetMatrix command = new Common.CommandProtocol.TCommandSetMatrix();
            command.UnitId = m_Id;
            command.Scale = value;
            command.SetScale = true;
            m_World.ActionLog.AddCommand(command);
          }
          m_Scale = value;
          // Scale enters the grid box radius, so the unit is moved in the grid; the mirroring
          // setters below leave the grid alone because the box ignores them.
          MoveInUnitGrid();
          if (!IsMaster) {
            UnitClientData.LaunchOnMatrixUpdated();
          }
        }
      }
    }
    public bool HorizontalSymetry {
      get { return m_HorizontalSymetry; }
      set {
        if (m_HorizontalSymetry != value) {
          if (World.PrepareLog) {
            Common.CommandProtocol.TCommandSetMatrix command = new Common.CommandProtocol.TCommandSetMatrix();
            command.UnitId = m_Id;
            command.HorizontalSymetry = value;
            command.SetHorizontalSymetry = true;
            m_World.ActionLog.AddCommand(command);
          }
          m_HorizontalSymetry = value;
          if (!IsMaster) {
            UnitClientData.LaunchOnMatrixUpdated();
          }
        }
      }
    }
    public bool VerticalSymetry {
      get { return m_VerticalSymetry; }
      set {
        if (m_VerticalSymetry != value) {
          if (World.PrepareLog) {
            Common.CommandProtocol.TCommandSetMatrix command = new Common.CommandProtocol.TCommandSetMatrix();
            command.UnitId = m_Id;
            command.VerticalSymetry = value;
            command.SetVerticalSymetry = true;
            m_World.ActionLog.AddCommand(command);
          }
          m_VerticalSymetry = value;
          if (!IsMaster) {
            UnitClientData.LaunchOnMatrixUpdated();
          }
        }
      }
    }
    public bool Started { get { return m_Started; } }
    public TKillableList<TOrder> OrderListOrNull { get { return m_OrderListOrNull; } }
    public double GameTimeLastReceivedOrder { get { return m_GameTimeLastReceivedOrder; } }
    public TUnitClientData UnitClientData { get { return m_UnitClientData; } set { m_UnitClientData = value; } }
    public TKillableList<TCharm> CharmListOrNull { get { return m_CharmListOrNull; } }
    public TKillable WillBeKilledOnEnemyDetectedOnScanner {
      get {
        if (m_WillBeKilledOnEnemyDetectedOnScanner == null) {
          m_WillBeKilledOnEnemyDetectedOnScanner = new TKillable();
        }
        return m_WillBeKilledOnEnemyDetectedOnScanner;
      }
    }
    public TScanner Scanner { get { return m_Scanner; } }
    public bool NoThinkingAI {
      get { return m_NoThinkingAI; }
      set {
        if (m_NoThinkingAI != value) {
          if (World.PrepareLog) {
            Common.CommandProtocol.TCommandSetThinkingAI command = new Common.CommandProtocol.TCommandSetThinkingAI();
            command.UnitId = Id;
            command.NoThinkingAI = value;
            World.ActionLog.AddCommand(command);
          }
          m_NoThinkingAI = value;
          // On master or slave-only, switching this flag either way kills a first order of the
          // listed AI-driven kinds; other orders are kept.
          if ((IsMaster || IsSlaveOnly) && FirstOrder != null) {
            if (FirstOrder.OrderType == TAIConst.OrderAttackUnit
              || FirstOrder.OrderType == TAIConst.OrderAttackPosition
              || FirstOrder.OrderType == TAIConst.OrderGuardPosition
              || FirstOrder.OrderType == TAIConst.OrderHoldPosition
              || FirstOrder.OrderType == TAIConst.OrderFollowUnit
              || FirstOrder.OrderType == TAIConst.OrderHealUnit) {
              FirstOrder.Kill();
            }
          }
        }
      }
    }
    public bool IsHidden {
      get { return m_IsHidden; }
      set {
        if (m_IsHidden != value) {
          if (World.PrepareLog) {
            Common.CommandProtocol.TCommandSetIsHidden command = new Common.CommandProtocol.TCommandSetIsHidden();
            command.UnitId = Id;
            command.IsHidden = value;
            World.ActionLog.AddCommand(command);
          }
          m_IsHidden = value;
        }
      }
    }
    public TPeople KillerPeopleOrNull { get { return m_KillerPeopleOrNull; } }
    public bool IsNaturalDeath { get { return m_IsNaturalDeath; } }
    /// <summary>
    /// Master or slave is a property of the whole world, not of the unit.
    /// </summary>
    public bool IsMaster { get { return m_World.IsMaster; } }
    /// <summary>
    /// A slave world may still master some of its units, as decided by the world's client data.
    /// </summary>
    public bool IsSlaveMaster { get { return !IsMaster && m_World.WorldClientData != null && m_World.WorldClientData.IsUnitMasteredHere(Unit); } }
    /// <summary>
    /// Units initialised with id 0 keep m_Id at 0; they are kept out of World.UnitDico.
    /// </summary>
    public bool IsSlaveOnly { get { return Id == 0; } }
    /// <summary>
    /// Defaults before Init: position at the origin, facing along +X, scale 1.
    /// </summary>
    internal TUnit() {
      m_Position2D = Common.Geom.TVector2D.Zero;
      m_MasterPosition2D = Common.Geom.TVector2D.Zero;
      m_Orientation2D = new Common.Geom.TVector2D(1d, 0d);
      m_Scale = 1d;
    }
    public Common.CommandBase.TLocalVariable LocalVariable { get { return null; } }
    public TCharm Charm { get { return null; } }
    public Common.Geom.TMobile Mobile { get { return null; } }
    /// <summary>
    /// Must run once after construction. id &gt; 0 keeps the given id, id &lt; 0 takes a new one
    /// from the world, and id 0 leaves m_Id at 0, which makes the unit slave-only.
    /// </summary>
    internal void Init(TUnitType unitType, Common.World.TWorld world, TPeople people, int id) {
      m_UnitType = unitType;
      m_World = world;
      m_People = people;
      m_State = null;
      m_Started = false;
      if (m_UnitType.PropertyList != null) {
        // Properties are created in the type's order, so PropertyList[i] belongs to
        // UnitType.PropertyList[i]; FindProperty and Load rely on this alignment.
        m_PropertyList = new Common.Generic.TList<TProperty>();
        foreach (TPropertyType propertyType in m_UnitType.PropertyList) {
          m_PropertyList.Add(propertyType.CreateProperty(this));
        }
      }
      if (id > 0) {
        m_Id = id;
      } else if (id < 0) {
        m_Id = m_World.GetNewUnitId();
      }
      world.UnitList.Add(this);
      m_People.UnitList.Add(this);
      if (UnitType.IsActive()) {
        m_People.ActiveUnitList.Add(this);
      }
      if (m_Id > 0) {
        world.UnitDico[m_Id] = this;
      }
      // Registers with the position and scale held at this point, normally the constructor
      // defaults; later moves go through MoveInUnitGrid.
      RegisterInUnitGrid();
    }
    /// <summary>
    /// Only shootable, usable or raisable-cadaver types take part in the spatial grid; for the rest
    /// all grid calls are skipped.
    /// </summary>
    private bool IsInUnitGrid() {
      return UnitType.IsShootable || UnitType.IsUsable || UnitType.IsRaisableCadaver;
    }
    private void MoveInUnitGrid() {
      if (IsInUnitGrid()) {
        // The box is centred on the position with radius Scale times the type radius; for example
        // radius 2 and scale 1.5 give 3.
        Common.Geom.TBoundingBox2D boundingBox = new Common.Geom.TBoundingBox2D(Position2D, Scale * UnitType.RetrieveRadius());
        World.UnitGrid.Move(this, boundingBox);
      }
    }
    private void RegisterInUnitGrid() {
      if (IsInUnitGrid()) {
        Common.Geom.TBoundingBox2D boundingBox = new Common.Geom.TBoundingBox2D(Position2D, Scale * UnitType.RetrieveRadius());
        World.UnitGrid.Add(this, boundingBox);
      }
    }
    private void UnregisterFromUnitGrid() {
      if (IsInUnitGrid()) {
        World.UnitGrid.Remove(this);
      }
    }
    /// <summary>
    /// Teardown order: running commands and charms first, then the type hook, the id dictionary and
    /// the grid, then the kill command, which carries the natural-death flag and killer people id
    /// (zero when none), then the base class, Stop, client commands, pending killables, orders,
    /// properties and finally the client data.
    /// </summary>
    protected override void OnKilled() {
      if (m_CommandManager != null) {
        m_CommandManager.KillCommands();
      }
      if (m_CharmListOrNull != null) {
        m_CharmListOrNull.KillAllElements();
        m_CharmListOrNull = null;
      }
      UnitType.OnKill(this);
      if (m_Id > 0) {
        World.UnitDico.Remove(m_Id);
      }
      UnregisterFromUnitGrid();
      if (World.PrepareLog) {
        Common.CommandProtocol.TCommandKillUnit command = new Common.CommandProtocol.TCommandKillUnit();
        command.UnitId = m_Id;
        command.IsNaturalDeath = m_IsNaturalDeath;
        if (m_KillerPeopleOrNull != null) {
          command.KillerPeopleIdOrZero = m_KillerPeopleOrNull.Id;
        }
        m_World.ActionLog.AddCommand(command);
      }
      base.OnKilled();
      Stop();
      if (m_UnitClientData != null) {
        m_UnitClientData.CommandManagerState.KillCommands();
        m_UnitClientData.CommandManagerGlobal.KillCommands();
      }
      // Each pending killable is detached from its field before being killed, as in the Trajectory
      // setter.
      if (m_WillBeKilledOnTrajectorySetToNull != null) {
        TKillable killable = m_WillBeKilledOnTrajectorySetToNull;
        m_WillBeKilledOnTrajectorySetToNull = null;
        killable.Kill();
      }
      if (m_WillBeKilledOnEnemyDetectedOnScanner != null) {
        TKillable killable = m_WillBeKilledOnEnemyDetectedOnScanner;
        m_WillBeKilledOnEnemyDetectedOnScanner = null;
        killable.Kill();
      }
      if (m_OrderListOrNull != null) {
        // Kills from the back so the first order stays in place to the end; the loop ends only as
        // each kill removes its order from the list.
        while (m_OrderListOrNull.Count > 0) {
          m_OrderListOrNull[m_OrderListOrNull.Count - 1].Kill();
        }
      }
      if (m_PropertyList != null) {
        foreach (TProperty property in m_PropertyList) {
          property.Kill();
        }
        m_PropertyList = null;
      }
      if (m_UnitClientData != null) {
        m_UnitClientData.Kill();
        m_UnitClientData = null;
      }
    }
    public TSaveUnit Save() {
      TSaveUnit saveUnit = new TSaveUnit();
      saveUnit.Fill(this);
      return saveUnit;
    }
    /// <summary>
    /// Goes through the public setters, so each restored value is logged like a live change when
    /// PrepareLog is set.
    /// </summary>
    public void Load(TSaveUnit saveUnit, Common.Generic.TDictionary<int, TUnit> unitDico) {
      SetPositionOrientation(saveUnit.Position2D, saveUnit.Orientation2D);
      Scale = saveUnit.Scale;
      HorizontalSymetry = saveUnit.HorizontalSymmetry;
      VerticalSymetry = saveUnit.VerticalSymmetry;
      if (saveUnit.Trajectory != null) {
        Trajectory = saveUnit.Trajectory.Load();
      } else {
        Trajectory = null;
      }
      if (saveUnit.PuppetTrajectory != null) {
        PuppetTrajectory = saveUnit.PuppetTrajectory.Load();
      } else {
        PuppetTrajectory = null;
      }
      if (saveUnit.PropertyList != null) {
        for (int i = 0; i < saveUnit.PropertyList.Count; i++) {
          TSaveProperty saveProperty = saveUnit.PropertyList[i];
          // Saved properties are matched by index to the properties Init created from the unit
          // type.
          PropertyList[i].Load(saveProperty, unitDico);
        }
      }
      if (saveUnit.CharmList != null) {
        foreach (TSaveCharm saveCharm in saveUnit.CharmList) {
          // Charms are relaunched with their saved ids, flagged as coming from characteristics,
          // with the unit as shooter.
          LaunchCharm(saveCharm.CharmType, saveCharm.Id, true, this);
        }
      }
    }
    /// <summary>
    /// Empties the order queue through RemoveFirstOrder, which does not make the unit think, then
    /// rebuilds orders and the state from the save.
    /// </summary>
    public void Load2(TSaveUnit saveUnit, Common.Generic.TDictionary<int, TUnit> unitDico) {
      while (FirstOrder != null) {
        RemoveFirstOrder();
      }
      if (saveUnit.OrderList != null) {
        foreach (TSaveOrder saveOrder in saveUnit.OrderList) {
          // The lambda passed to World.Log captures this per-iteration copy, so the message shows
          // the failing save order.
          TSaveOrder currentSaveOrder = saveOrder;
          TOrder order = currentSaveOrder.CreateOrder(unitDico);
          // A save order that cannot be rebuilt from the unit dictionary is logged and skipped;
          // the rest still load.
          if (order == null) {
            World.Log(-1, () => Log() + ": load error order target is " + Common.ODX.TODX.GetSingleton().SerializeObjectToString(currentSaveOrder, new Common.ODX.TODXEncoderAsStringOneLine()));
          } else {
            // Other group members are looked up from their saved ids; when none resolve, the order
            // gets an empty group list rather than null.
            Common.Generic.TList<TUnit> groupList = Common.Helper.THelperUnitList.GetUnitListFromIdList(currentSaveOrder.OtherUnitInOrderGroupOrNull_AsString, unitDico);
            TKillableList<TUnit> orderGroup = new TKillableList<TUnit>();
            if (groupList != null) {
              orderGroup.AddRange(groupList);
            }
            AddOrder(order, currentSaveOrder.Id, orderGroup, currentSaveOrder.ReceivedTime);
          }
        }
      }
      if (saveUnit.State != null) {
        TStateParam stateParam = null;
        if (saveUnit.State.StateParam != null) {
          stateParam = saveUnit.State.StateParam.Load(unitDico);
        }
        // The saved state type index selects from UnitType.StateList, then the state reads its own
        // saved data after being assigned, so the assignment is logged first.
        TStateType stateType = UnitType.StateList[saveUnit.State.StateTypeIndice];
        State = stateType.CreateState(this, stateParam);
        State.Load(saveUnit.State, unitDico);
      }
    }
    /// <summary>
    /// Logs the start, marks the unit started and tells the client. On master or slave-only, a
    /// state already present, for example one restored by Load2, just relaunches its waiting
    /// command; otherwise the unit thinks to choose its first state.
    /// </summary>
    public void Start() {
      if (World.PrepareLog) {
        Common.CommandProtocol.TCommandStartUnit command = new Common.CommandProtocol.TCommandStartUnit();
        command.UnitId = Id;
        m_World.ActionLog.AddCommand(command);
      }
      m_Started = true;
      if (!IsMaster && UnitClientData != null) {
        UnitClientData.OnStarted();
      }
      if (IsMaster || IsSlaveOnly) {
        if (State != null) {
          State.LaunchOrRelaunchWaitingCommand();
        } else {
          EndStateAndThinkAndStartState();
        }
      }
    }
    public void Stop() {
      if (m_State != null) {
        // The cancel hook runs only for a living unit on master or slave-only; the state itself is
        // killed in every case.
        if (!Killed && (IsMaster || IsSlaveOnly)) {
          if (m_State.StateType.OnCancelOnMasterOrSlaveOnly != null) {
            m_State.StateType.OnCancelOnMasterOrSlaveOnly.Invoke(this);
          }
        }
        if (!State.Killed) {
          State.Kill();
        }
        State = null;
      }
      m_Started = false;
      // Dropping the scanner means a restarted unit begins with no detections.
      m_Scanner = null;
      if (!IsMaster) {
        UnitClientData.OnStopped();
      }
    }
    /// <summary>
    /// Cancels and clears the current state, drops leading orders that are no longer valid, asks
    /// the type's brain for the next state type and parameter, then creates, enters and launches
    /// that state.
    /// </summary>
    public void EndStateAndThinkAndStartState() {
      if (m_State != null) {
        if (m_State.StateType.OnCancelOnMasterOrSlaveOnly != null) {
          m_State.StateType.OnCancelOnMasterOrSlaveOnly.Invoke(this);
        }
        State.Kill();
        State = null;
      }
      // Stops early if killing an order killed the unit.
      while (FirstOrder != null && !FirstOrder.IsValid() && !Killed) {
        FirstOrder.Kill();
      }
      if (!Killed) {
        TStateParam stateParam = null;
        TStateType stateType = null;
        // Without a brain the first state of the type is used; with neither a brain nor a state
        // list the unit stays without a state.
        if (m_UnitType.Brain != null) {
          stateType = m_UnitType.Brain.Think(this, out stateParam);
        } else if (m_UnitType.StateList != null) {
          stateType = m_UnitType.StateList[0];
        }
        // If Think left the unit killed or already in a state, nothing new is created.
        if (stateType != null && !Killed && m_State == null) {
          // Outside arcade mode a unit with NoThinkingAI gets its state through the three-argument
          // CreateState overload, passing 0.
          if (NoThinkingAI && !World.IsArcadeMode) {
            State = stateType.CreateState(this, stateParam, 0);
          } else {
            State = stateType.CreateState(this, stateParam);
          }
          if (State.StateType.OnEnterOnMasterOrSlaveOnly != null) {
            State.StateType.OnEnterOnMasterOrSlaveOnly.Invoke(this);
          }
          if (!Killed) {
            State.LaunchOrRelaunchWaitingCommand();
          }
        }
      }
    }
    public TUnit Unit { get { return this; } }
    /// <summary>
    /// Assumes the property exists; use FindProperty_IFP when the unit or its type may lack it.
    /// </summary>
    public TProperty FindProperty(TPropertyType propertyType) {
      int index = UnitType.PropertyList.IndexOf(propertyType);
      return PropertyList[index];
    }
    /// <summary>
    /// Returns null when the unit has no property list or its type does not list the property.
    /// </summary>
    public TProperty FindProperty_IFP(TPropertyType propertyType) {
      if (PropertyList != null) {
        int index = UnitType.PropertyList.IndexOf(propertyType);
        if (index >= 0) {
          return PropertyList[index];
        }
      }
      return null;
    }
    public bool CurrentOrderCanBeInterrupted() {
      // A skill order is interruptible only if its skill's state allows it; the skill is found
      // from the order's IntValue. Any other order, or none, counts as interruptible.
      if (FirstOrder != null && FirstOrder.OrderType == TAIConst.OrderSkill) {
        TSkill skill = UnitType.FindSkillOrNull(this, (FirstOrder as TOrderWithAll).IntValue);
        return skill.StateOfUnit.CanInterrupt;
      }
      return true;
    }
    /// <summary>
    /// Receives an order. A repeated move to nearly the same place replaces the current order
    /// without rethinking; a different order replaces the whole queue and restarts thinking; an
    /// order equal to the current one, or arriving during a skill, is rejected and killed.
    /// </summary>
    public void AddOrder(TOrder order, int orderId, TKillableList<TUnit> orderGroupOrNull, double receivedTimeOrLessThanZero) {
      if (m_OrderListOrNull == null) {
        m_OrderListOrNull = new TKillableList<TOrder>();
      }
      if (m_FirstOrderRefOrNull == null) {
        m_FirstOrderRefOrNull = new TKillableRefWithEvent<TOrder>(this);
      }
      order.SetUnit(this, orderId, orderGroupOrNull, receivedTimeOrLessThanZero);
      // Tolerance is one tenth of the scaled radius; for example radius 5 and scale 2 give 1.
      double closeDistance = UnitType.RetrieveRadius() * Scale * 0.1;
      bool orderKept = false;
      // Merge case: same destination order type, exactly one order queued and a trajectory under
      // way.
      if (FirstOrder != null && FirstOrder is TOrderWithDestination && FirstOrder.OrderType == order.OrderType && Trajectory != null && m_OrderListOrNull.Count == 1) {
        if ((order as TOrderWithDestination).Destination.IsClose(Trajectory.WantedDestination, closeDistance) && State != null && State.StateParam is TStateParamPosition && Common.Helper.THelperUnitList.AreListEqual(FirstOrder.OtherUnitInOrderGroupOrNull, order.OtherUnitInOrderGroupOrNull, false, true, null)) {
          orderKept = true;
          TOrder previousOrder = FirstOrder;
          // Clearing the reference before killing the old order keeps the kill from triggering a
          // rethink, as in RemoveFirstOrder.
          m_FirstOrderRefOrNull.Set(null);
          previousOrder.Kill();
          m_OrderListOrNull.Add(order);
          m_FirstOrderRefOrNull.Set(order);
          m_GameTimeLastReceivedOrder = order.ReceivedTime;
          (State.StateParam as TStateParamPosition).ChangePosition(Trajectory.WantedDestination);
        }
      }
      // Replace case: no current order, or a different order while the current one is not a skill.
      if (!orderKept && (FirstOrder == null || (!FirstOrder.IsEqual(order) && FirstOrder.OrderType != TAIConst.OrderSkill))) {
        orderKept = true;
        m_OrderListOrNull.KillAllElements();
        m_OrderListOrNull.Add(order);
        if (m_OrderListOrNull.Count == 1) {
          m_FirstOrderRefOrNull.Set(order);
          m_GameTimeLastReceivedOrder = order.ReceivedTime;
          // Rethinks only for a started unit on master or slave-only that is not following a
          // puppet trajectory.
          if (m_Started && (IsMaster || IsSlaveOnly) && PuppetTrajectory == null) {
            EndStateAndThinkAndStartState();
          }
        }
      }
      // The client is told about the order even when it ends up rejected below.
      if (!IsMaster) {
        UnitClientData.OnNewOrder(order);
      }
      if (!orderKept) {
        order.Kill();
      }
    }
    /// <summary>
    /// Requires at least one queued order; a fresh reference is made for the new head.
    /// </summary>
    public void RemoveFirstOrder() {
      // The first-order reference is cleared before the kill, so this removal does not make the
      // unit think.
      m_FirstOrderRefOrNull.Set(null);
      m_OrderListOrNull[0].Kill();
      m_FirstOrderRefOrNull = new TKillableRefWithEvent<TOrder>(this);
      if (m_OrderListOrNull.Count > 0) {
        m_FirstOrderRefOrNull.Set(m_OrderListOrNull[0]);
        m_GameTimeLastReceivedOrder = m_OrderListOrNull[0].ReceivedTime;
      }
    }
    public TOrder FirstOrder {
      get {
        if (m_OrderListOrNull != null && m_OrderListOrNull.Count > 0) {
          return m_OrderListOrNull[0];
        }
        return null;
      }
    }
    /// <summary>
    /// Linear search by order id; the order list must already exist, which happens on the first
    /// AddOrder.
    /// </summary>
    public TOrder FindOrder(int id) {
      for (int i = 0; i < m_OrderListOrNull.Count; i++) {
        TOrder order = m_OrderListOrNull[i];
        if (order.Id == id) {
          return order;
        }
      }
      return null;
    }
    /// <summary>
    /// Promotes the new head of the queue, then rethinks if the unit is started on master or
    /// slave-only, its state is not in the middle of a change and no puppet trajectory drives it.
    /// </summary>
    public void OnKillableElementKilled(TKillable killable, TKillableRefBase sender) {
      if (!Killed) {
        if (m_OrderListOrNull.Count > 0) {
          m_FirstOrderRefOrNull.Set(m_OrderListOrNull[0]);
          m_GameTimeLastReceivedOrder = m_OrderListOrNull[0].ReceivedTime;
        }
        if (m_Started && (IsMaster || IsSlaveOnly)) {
          if (m_State == null || !m_State.IsDuringStateChange_DoNotThink) {
            if (PuppetTrajectory == null) {
              EndStateAndThinkAndStartState();
            }
          }
        }
      }
    }
    private static bool IsNullOrEmpty(Common.Generic.TList<TUnit> unitList) {
      return unitList == null || unitList.Count == 0;
    }
    /// <summary>
    /// When nothing at all is detected, an existing scanner gets one last empty update and is
    /// dropped; otherwise a scanner is created if needed and updated with the full lists.
    /// </summary>
    public void UpdateScanner(Common.Generic.TList<TUnit> enemyUnitListISee, Common.Generic.TList<TUnit> enemyUnitListICanShootDirect, Common.Generic.TList<TUnit> enemyUnitListICanShootNotDirect, bool amISeenByEnemy, Common.Generic.TList<TUnit> friendUnitListISee, Common.Generic.TList<TUnit> friendUnitListICanShootDirect, Common.Generic.TList<TUnit> friendUnitListICanShootNotDirect, Common.Generic.TList<TUnit> neutralUnitListISee, Common.Generic.TList<TUnit> neutralUnitListICanShootDirect, Common.Generic.TList<TUnit> neutralUnitListICanShootNotDirect, bool targetPositionIsShootDirect, bool targetPositionIsShootNotDirect, Common.Geom.TVector2D targetPosition) {
      bool nothingDetected = !targetPositionIsShootDirect && !targetPositionIsShootNotDirect
        && IsNullOrEmpty(enemyUnitListISee) && IsNullOrEmpty(enemyUnitListICanShootDirect) && IsNullOrEmpty(enemyUnitListICanShootNotDirect)
        && !amISeenByEnemy
        && IsNullOrEmpty(friendUnitListISee) && IsNullOrEmpty(friendUnitListICanShootDirect) && IsNullOrEmpty(friendUnitListICanShootNotDirect)
        && IsNullOrEmpty(neutralUnitListISee) && IsNullOrEmpty(neutralUnitListICanShootDirect) && IsNullOrEmpty(neutralUnitListICanShootNotDirect);
      if (nothingDetected) {
        if (m_Scanner != null) {
          m_Scanner.Update(this, null, null, null, false, null, null, null, null, null, null, false, false, Common.Geom.TVector2D.Zero);
        }
        m_Scanner = null;
        return;
      }
      if (m_Scanner == null) {
        m_Scanner = new TScanner();
      }
      bool enemyDetected = m_Scanner.Update(this, enemyUnitListISee, enemyUnitListICanShootDirect, enemyUnitListICanShootNotDirect, amISeenByEnemy, friendUnitListISee, friendUnitListICanShootDirect, friendUnitListICanShootNotDirect, neutralUnitListISee, neutralUnitListICanShootDirect, neutralUnitListICanShootNotDirect, targetPositionIsShootDirect, targetPositionIsShootNotDirect, targetPosition);
      if (m_WillBeKilledOnEnemyDetectedOnScanner != null && enemyDetected) {
        // A prioritary first order keeps the enemy-detection killable alive even when an enemy
        // shows up.
        if (FirstOrder == null || !FirstOrder.IsPrioritary()) {
          TKillable killable = m_WillBeKilledOnEnemyDetectedOnScanner;
          m_WillBeKilledOnEnemyDetectedOnScanner = null;
          killable.Kill();
        }
      }
    }
    /// <summary>
    /// Path search belongs to the world's client data, which must be present; the call is wrapped
    /// in performance timing.
    /// </summary>
    public Common.Delaunay.TDelaunayCurve SearchPath(Common.Geom.TVector2D destination, double limitRadius, int nbAttempt, out bool originAndDestinationFound) {
      Common.RealTime.TPerf.Start("TUnit.SearchPath");
      Common.Delaunay.TDelaunayCurve curve = World.WorldClientData.SearchPath(this, destination, limitRadius, nbAttempt, out originAndDestinationFound);
      Common.RealTime.TPerf.Stop("TUnit.SearchPath");
      return curve;
    }
    public Common.Geom.TBoundingBox2D BoundingBox() { return UnitType.BoundingBox(this); }
    /// <summary>
    /// Single-precision version of the grid box used by MoveInUnitGrid.
    /// </summary>
    public Common.Geom.TBoundingBox2D_F BoundingBox_F() {
      return new Common.Geom.TBoundingBox2D_F((Common.Geom.TVector2D_F)Position2D, (float)(Scale * UnitType.RetrieveRadius()));
    }
    /// <summary>
    /// Group moves go at the slowest positive speed among the unit and the other units of its first
    /// order's group; others with zero speed are ignored. Example: own speed 4, others 3 and 0 give
    /// 3. A unit whose own speed is 0 returns 0.
    /// </summary>
    public double GroupSpeed() {
      double speed = UnitType.RetrieveSpeed(this);
      if (speed > 0d && FirstOrder != null && FirstOrder.OtherUnitInOrderGroupOrNull != null) {
        for (int i = 0; i < FirstOrder.OtherUnitInOrderGroupOrNull.Count; i++) {
          TUnit otherUnit = FirstOrder.OtherUnitInOrderGroupOrNull[i];
          double otherSpeed = otherUnit.UnitType.RetrieveSpeed(otherUnit);
          if (otherSpeed < speed && otherSpeed > 0d) {
            speed = otherSpeed;
          }
        }
      }
      return speed;
    }
    public Common.CommandBase.TRuntimeCmd LaunchCommand(Common.CommandBase.TCommand command) { return LaunchCommand(command, this); }
    /// <summary>
    /// The command manager is created on first use and its commands are killed in OnKilled; the
    /// one-argument overload uses the unit itself as context.
    /// </summary>
    public Common.CommandBase.TRuntimeCmd LaunchCommand(Common.CommandBase.TCommand command, Common.World.IContextGetter contextGetter) {
      if (m_CommandManager == null) {
        m_CommandManager = new Common.CommandBase.TCommandManager();
      }
      Common.CommandBase.TRuntimeCmd runtimeCmd = m_CommandManager.LaunchCommand(command, contextGetter);
      return runtimeCmd;
    }
    /// <summary>
    /// Prefix shows the role: master, slave-master, slave-only or plain slave, with the world name
    /// on slaves, plus the current action log item id when an action log exists.
    /// </summary>
    public string Log() {
      string prefix;
      if (IsMaster) {
        prefix = "M:";
      } else if (IsSlaveMaster) {
        prefix = World.Name + " SM:";
      } else if (IsSlaveOnly) {
        prefix = World.Name + " SO:";
      } else {
        prefix = World.Name + " S:";
      }
      if (World.ActionLog != null) {
        prefix = prefix + World.ActionLog.CurrentActionLogItem.Id + ": ";
      }
      return prefix + UnitType.Name.Key + " Id=" + Id + "(People=" + People.Id + ") " + People.Category();
    }
    /// <summary>
    /// Samples the trajectory at the current game time and applies it with propagate false, so only
    /// the master position is logged; returns false when there is no trajectory or it is paused.
    /// </summary>
    public bool AdjustMatrixWithCurrentTrajectory_IFN_AndReturnTrueIfArrived() {
      if (m_Trajectory != null && !m_Trajectory.IsPause) {
        Common.Geom.TVector2D position, orientation;
        bool arrived;
        m_Trajectory.CalculatePosition(m_World.Scheduler.GameTimeInSeconds, true, out position, out orientation, out arrived);
        SetPositionOrientation(position, orientation, false);
        return arrived;
      }
      return false;
    }
    /// <summary>
    /// On a logging master, sends only the current position as the master position.
    /// </summary>
    public void PropagatePositionOrientation_IFN() {
      if (IsMaster && World.PrepareLog) {
        Common.CommandProtocol.TCommandSetMatrix command = new Common.CommandProtocol.TCommandSetMatrix();
        command.UnitId = m_Id;
        command.Position2D = Position2D;
        command.SetMasterPosition2D = true;
        m_World.ActionLog.AddCommand(command);
      }
    }
    public void SetPositionOrientation(Common.Geom.TVector2D position, Common.Geom.TVector2D orientation) { SetPositionOrientation(position, orientation, true); }
    /// <summary>
    /// Each part changes only if IsEqual reports a difference. With propagate, the changed parts
    /// are logged as position, master position and orientation; without it only a position change
    /// is logged, as master position, and orientation is not sent. Any change moves the unit in the
    /// grid and, off master, refreshes the client matrix.
    /// </summary>
    internal void SetPositionOrientation(Common.Geom.TVector2D position, Common.Geom.TVector2D orientation, bool propagate) {
      bool positionChanged = false;
      if (!m_Position2D.IsEqual(position)) {
        m_Position2D = position;
        m_MasterPosition2D = position;
        positionChanged = true;
      }
      bool orientationChanged = false;
      if (!m_Orientation2D.IsEqual(orientation)) {
        m_Orientation2D = orientation;
        orientationChanged = true;
      }
      if (positionChanged || orientationChanged) {
        if (World.PrepareLog) {
          if (propagate) {
            Common.CommandProtocol.TCommandSetMatrix command = new Common.CommandProtocol.TCommandSetMatrix();
            command.UnitId = m_Id;
            if (positionChanged) {
              command.Position2D = position;
              command.SetPosition2D = true;
              command.SetMasterPosition2D = true;
            }
            if (orientationChanged) {
              command.Orientation2D = orientation;
              command.SetOrientation2D = true;
            }
            m_World.ActionLog.AddCommand(command);
          } else if (positionChanged) {
            Common.CommandProtocol.TCommandSetMatrix command = new Common.CommandProtocol.TCommandSetMatrix();
            command.UnitId = m_Id;
            command.Position2D = position;
            command.SetMasterPosition2D = true;
            m_World.ActionLog.AddCommand(command);
          }
        }
        MoveInUnitGrid();
        if (!IsMaster) {
          UnitClientData.LaunchOnMatrixUpdated();
        }
      }
    }
    /// <summary>
    /// Acts on the puppet or the normal trajectory; with none nothing happens and nothing is
    /// logged. Starting a pause logs the position, orientation and start time; ending it logs the
    /// time lost.
    /// </summary>
    public void SetTrajectoryPause_IFP(bool isPuppet, bool isStartPause, double timeLost, double startPauseTime) {
      Common.Delaunay.TTrajectory trajectory = Trajectory;
      if (isPuppet) {
        trajectory = PuppetTrajectory;
      }
      if (trajectory != null) {
        if (isStartPause) {
          trajectory.StartPause(startPauseTime);
          if (World.PrepareLog) {
            Common.CommandProtocol.TCommandSetTrajectory command = new Common.CommandProtocol.TCommandSetTrajectory();
            command.SetPause = true;
            command.IsStartPause = true;
            command.UnitId = m_Id;
            command.PausePosition = Position2D;
            command.PauseOrientation = Orientation2D;
            command.StartPauseTime = startPauseTime;
            command.IsPuppet = isPuppet;
            m_World.ActionLog.AddCommand(command);
          }
        } else {
          trajectory.StopPause(timeLost);
          if (World.PrepareLog) {
            Common.CommandProtocol.TCommandSetTrajectory command = new Common.CommandProtocol.TCommandSetTrajectory();
            command.SetPause = true;
            command.IsStartPause = false;
            command.TimeLost = timeLost;
            command.UnitId = m_Id;
            command.IsPuppet = isPuppet;
            m_World.ActionLog.AddCommand(command);
          }
        }
      }
    }
    /// <summary>
    /// An id of 0 becomes one more than the highest charm id present, or 1 when there is none; for
    /// ids 1 and 4 the new id is 5.
    /// </summary>
    public TKillableList<TCharm> LaunchCharm(TCharmType charmType, int idOrZero, bool isFromCaracteristics, TUnit shooterUnitOrNull) {
      if (m_CharmListOrNull == null) {
        m_CharmListOrNull = new TKillableList<TCharm>();
      }
      if (idOrZero == 0) {
        idOrZero = 1;
        foreach (TCharm charm in m_CharmListOrNull) {
          if (charm.Id >= idOrZero) {
            idOrZero = charm.Id + 1;
          }
        }
      }
      TKillableList<TCharm> charmList = charmType.CreateCharmList(idOrZero, this, isFromCaracteristics, shooterUnitOrNull);
      // Charms are created either way and returned, but only kept on the unit if it is still alive
      // after creation.
      if (!Killed) {
        m_CharmListOrNull.AddRange(charmList);
      }
      return charmList;
    }
    /// <summary>
    /// Killer and natural-death flag are set before Kill so that OnKilled logs them; the type's
    /// after-death hook runs on master once the kill is done.
    /// </summary>
    public void KillNaturalDeath(TPeople killerPeopleOrNull) {
      m_KillerPeopleOrNull = killerPeopleOrNull;
      m_IsNaturalDeath = true;
      Kill();
      if (IsMaster) {
        UnitType.AfterKillNaturalDeathOnMaster(this);
      }
    }
  }
}
