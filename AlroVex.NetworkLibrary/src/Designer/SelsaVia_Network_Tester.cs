/*
 * Abstract base for periodic network checks attached to a NetworkItem; each tester adds itself to
 * the item's Testers list and hooks its own timer. When enabled, Start runs Execute at once and
 * then on every tick, Interval seconds apart; each tick times Execute and reports through the
 * item's TestIsDone. Results go through SetState, which on a real change notifies the item and
 * records the state in the monitor log database. Settings round-trip through XML attributes and a
 * modal edit dialog, and CreateNetworkTesterByID rebuilds a concrete tester from its stored kind
 * ID.
 */
using System;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.Xml;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Timers;
using AlroVex.NetworkLibrary.Designer.Common;

namespace AlroVex.NetworkLibrary.Designer {
	public abstract class NetworkTester {

	//----------------------------------------
	// constants
	//----------------------------------------

	public const int  STATUS_UNCHECKED = -1;
	public const int  STATUS_OK        = 0;
	public const int  STATUS_ERROR     = 1;

	/// <summary>
	/// The numeric values are saved in the Kind attribute, pick the edit form's page and serve as
	/// factory IDs, so their order must not change.
	/// </summary>
	public enum NetworkTesterKind {
		Ping = 0,
		Port,
		Database,
		Http
	};

	public static string[]  NetworkTesterKindDesc = {
		"The ping command verifies connections to remote computer, router or other network components by sending ICMP (Internet Control Message Protocol) echo packets to the computer and listening for echo reply packets.",
		"Check selected port availability. You can check specific TCP/IP service such as HTTP, FTP or any other. You have to enter server address and port to be checked. You can use either string (e.x. www.servername.example) or dotted notation (e.x. 192.168.100.1) in server address.",
		"Check database availability. Set database connection string you want to monitor.",
		"The http check allows you to check the html page availability. The test may be useful for WEB developers, WEB site owners and network administrators. "
	};

	//----------------------------------------
	// Members
	//----------------------------------------

	private TimeSpan duration;

	protected NetworkItem  networkItem;

	//----------------------------------------
	// Abstract members
	//----------------------------------------

	public abstract NetworkTesterKind GetNetworkTesterKind();

	public abstract string  GetKindName();

	protected abstract void LoadAdditionalData( XmlTextReader xmlIn );

	protected abstract void SaveAdditionalData( XmlTextWriter xmlOut );

	//----------------------------------------
	// Virtual  members
	//----------------------------------------

        public virtual void Execute() {
		// Overrides run the real test; this base stamps local time.
		LastTestDate = DateTime.Now;
	}

	protected virtual void SetEditDialogData( NetworkTesterForm form ) {
		form.SelectedKindPage = (int)GetNetworkTesterKind();
		form.TesterCaption = Name;
		form.TesterInterval = Interval;
		form.TesterEnabled = Enabled;
	}

	protected virtual void GetEditDialogData( NetworkTesterForm form ) {
		Name = form.TesterCaption;
		Interval = form.TesterInterval;
		Enabled = form.TesterEnabled;
	}

	public virtual bool ValidateEditDialogData( NetworkTesterForm form, ref string error ) {
		return true;
	}

        //----------------------------------------
        // members
        //----------------------------------------

        public string Name {
		get;
		set;
	}

        /// <summary>
        /// Elapsed is hooked in the constructor and, with AutoReset at its default, keeps firing
        /// until Stop.
        /// </summary>
        private System.Timers.Timer timer = new System.Timers.Timer();

	/// <summary>
	/// Start converts this to milliseconds, e.g. 30 becomes 30000; System.Timers.Timer rejects zero
	/// or negative intervals with an exception.
	/// </summary>
	int interval = 30;   // check interval in seconds

	public string StatusDesc {
		get;
		set;
	}

	public DateTime LastTestDate {
		get;
		set;
	}

        /// <summary>
        /// Restart is skipped for an unchanged value and does nothing while the tester is inactive.
        /// </summary>
        public int Interval { get { return interval; } set { if (interval == value) return; interval = value; Restart(); } }

	bool active = false;

	public bool Active { get { return active; } }


	int state = STATUS_UNCHECKED;

        public int State { get { return state; } }

        /// <summary>
        /// Any other value, such as one read from a file's State attribute, shows as UNKNOWN.
        /// </summary>
        public string StateString { get { return ( (State == STATUS_OK) ? "OK" : (State == STATUS_ERROR) ? "ERROR" : State == STATUS_UNCHECKED ? "UNCHECKED" : "UNKNOWN" ); } }

        public TimeSpan Duration { get { return duration; } }

        bool enabled = true;

        /// <summary>
        /// Like Interval, restarts the timer only on a real change, and only while active.
        /// </summary>
        public bool Enabled { get { return enabled; } set { if (enabled == value) return; enabled = value; Restart(); } }


	//----------------------------------------
	// Main methods
	//----------------------------------------

	public NetworkTester( NetworkItem item ) {
		networkItem = item;
		// Registration happens here, so every constructed tester, including factory-built ones, is
		// already listed on its item.
		networkItem.Testers.Add( this );
		// GetKindName is virtual, so the override runs before the derived constructor body has set
		// its own fields.
		Name = GetKindName();
		StatusDesc = "";

		timer.Elapsed += new ElapsedEventHandler( timer_Elapsed );
	}

	protected void SetState( int state, string desc ) {
		// Only the state value is compared; a new description with the same state is dropped.
		if ( this.state == state )
			return;

		this.state = state;
		StatusDesc = desc;

		networkItem.NetworkTesterStateChanged( this );

		SaveStateToDatabase();
	}

	void SaveStateToDatabase() {
		MonitorLogDatabase mldb = new MonitorLogDatabase();
		// The connection is closed even if recording throws; the exception still reaches the
		// SetState caller.
		try {
			mldb.RecordTesterState( this );
		} finally {
			mldb.CloseConnection();
		}
	}

	public void Restart() {
		if ( Active ) {
			Stop();
			Start();
		}
	}

	public void Start() {
		// Active is set even when disabled, so a later Enabled = true goes through Restart and
		// starts the timer.
		active = true;
		if ( enabled ) {
	   		timer.Interval = interval * 1000;
			timer.Start();
	   		// This first run happens synchronously on the caller's thread and, unlike a tick, is
	   		// neither timed nor reported through TestIsDone.
	   		Execute();
		}
	}

	public void Stop() {
		timer.Stop();
		active = false;
	}

	public NetworkItem NetworkItem {
		get { 
			return networkItem;
		}
	}

	//----------------------------------------
	// Serialization methods
	//----------------------------------------

	public void SaveToFile( XmlTextWriter xmlOut ) {
		xmlOut.WriteStartElement( "NetworkTester" );
		xmlOut.WriteAttributeString( "Kind", ((int)GetNetworkTesterKind()).ToString() );
		xmlOut.WriteAttributeString( "Interval", Interval.ToString() );
		xmlOut.WriteAttributeString( "Name", Name );
		xmlOut.WriteAttributeString( "Enabled", Enabled.ToString() );
		xmlOut.WriteAttributeString( "StatusDesc", StatusDesc );
		xmlOut.WriteAttributeString( "LastTestDate", LastTestDate.ToBinary().ToString() );
		xmlOut.WriteAttributeString( "State", state.ToString() );

		SaveAdditionalData( xmlOut );

		xmlOut.WriteEndElement();
	}

	public void LoadFromFile( XmlTextReader xmlIn ) {
		// Any exception ends loading silently, leaving fields already read updated and the rest
		// unchanged.
		try {
		    // Interval and Enabled go through their setters, so loading into an active tester
		    // restarts its timer when they change.
		    Interval = CommonHelper.StrToIntDef( xmlIn.GetAttribute("Interval"), 30 );

		    StatusDesc = xmlIn.GetAttribute( "StatusDesc" );

		    // GetAttribute returns null for a missing attribute, so Name and StatusDesc can end up
		    // null.
		    Name = xmlIn.GetAttribute( "Name" );
		    Enabled = CommonHelper.StrToBoolDef( xmlIn.GetAttribute( "Enabled" ), true );
		    LastTestDate = DateTime.FromBinary( CommonHelper.StrToLongDef( xmlIn.GetAttribute( "LastTestDate" ), 0 ) );
		    // Assigned directly rather than through SetState, so loading neither notifies the item
		    // nor writes to the database.
		    state = CommonHelper.StrToIntDef( xmlIn.GetAttribute( "State" ), STATUS_UNCHECKED );

		    LoadAdditionalData( xmlIn );
		} catch ( Exception ) {
		}
	}

	public void ShowEditDialog() {
		NetworkTesterForm  dialog = new NetworkTesterForm( this );

		SetEditDialogData( dialog );

		// On Cancel the tester keeps its settings; only OK copies the form values back.
		if ( dialog.ShowDialog() != DialogResult.OK )
			return;

		GetEditDialogData( dialog );
	}

	//----------------------------------------
	// Event handlers
	//----------------------------------------

	public void timer_Elapsed( object sender, ElapsedEventArgs e ) {
		DateTime startTime = DateTime.UtcNow;

		Execute();

		duration = DateTime.UtcNow - startTime;

		// Duration is set before this call, so the item can read the time this run took.
		networkItem.TestIsDone( this );
	}

	//----------------------------------------
	// static methods
	//----------------------------------------

	public static NetworkTester CreateNetworkTesterByID( int id, NetworkItem netitem ) {
		switch( id ) {
		   case (int)NetworkTesterKind.Ping     : return new PingNetworkTester( netitem );
		   case (int)NetworkTesterKind.Port     : return new PortNetworkTester( netitem );
		   case (int)NetworkTesterKind.Database : return new DatabaseNetworkTester( netitem );
		   case (int)NetworkTesterKind.Http     : return new HttpNetworkTester( netitem );
                   // Unknown IDs yield null, so callers must check the result.
                   default                              : return null;
		}
	}        


    }; // NetworkTester

    /// <summary>
    /// The states SetState takes, under the names the testers use.
    /// </summary>
    public static class TesterState {
	public const int OK    = NetworkTester.STATUS_OK;
	public const int Error = NetworkTester.STATUS_ERROR;
    };

}; // namespace AlroVex.NetworkLibrary.Designer
