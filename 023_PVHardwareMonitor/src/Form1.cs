/*
 * Builds a tabbed monitor window with a process grid, a system event grid, a list of hardware
 * monitor rows and a text page, fed by wrappers from ToolBoxLib. The constructor styles both
 * grids, adds their context menus, starts the CPU load sampler, adds the monitor rows and then
 * starts a background thread that refreshes those rows once a second. Each row gets a 1-based
 * number from a counter, and the row's position in the list is that number minus one; TaskUpdater
 * and UpdateTasks both depend on this. CPU load arrives through a measurement event that updates
 * the status bar and caches the value for the monitor thread. Form1_Load centres the window, loads
 * the events and starts a one-second timer that rebuilds the process grid.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Diagnostics;
using System.Threading;
using System.IO;

namespace PVHardwareMonitor {
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form {
		/// <summary>
		/// Compared with the backup battery reading (cast to int) in TaskUpdater; a reading equal
		/// to 255 is shown as unknown, just as an unknown battery flag is.
		/// </summary>
		private const uint BATTERY_PERCENTAGE_UNKNOWN = 255;
		/// <summary>
		/// Matched by exact value, not by bits. A sample result equal to
		/// TMP_DEVICESTATE_NOT_AVAILABLE means the sensor gets no row, or its row is skipped that
		/// second. The stored states pick the row priority: warnings give 2, errors give 3, and any
		/// other value gives 1.
		/// </summary>
		[System.FlagsAttribute()] public enum ETempState: uint	{
			TMP_DEVICESTATE_OK                  = 0x00000000,
			TMP_DEVICESTATE_LOW_ERROR           = 0x00000001,
			TMP_DEVICESTATE_LOW_WARNING         = 0x00000002,
			TMP_DEVICESTATE_HIGH_WARNING        = 0x00000003,
			TMP_DEVICESTATE_HIGH_ERROR          = 0x00000004,
			TMP_DEVICESTATE_NOT_AVAILABLE       = 0x00FFFFFF
		}
		/// <summary>
		/// BackupBatteryFlag is compared with these by exact value. BATTERY_FLAG_UNKNOWN marks the
		/// reading as unknown, HIGH gives priority 1 and LOW gives 2. Any other value gives 3,
		/// including CRITICAL, NO_BATTERY or a combined value such as HIGH with CHARGING (9).
		/// </summary>
		[System.FlagsAttribute()] public enum EBatteryState: uint	{
			BATTERY_FLAG_HIGH       = 0x00000001,
			BATTERY_FLAG_LOW        = 0x00000002,
			BATTERY_FLAG_CRITICAL   = 0x00000004,
			BATTERY_FLAG_CHARGING   = 0x00000008,
			BATTERY_FLAG_NO_BATTERY = 0x00000080,
			BATTERY_FLAG_UNKNOWN    = 0x000000FF
		}
		// Local variables

		ToolBoxLib.CpuLoadClass         m_cpuLoad;
		/// <summary>
		/// Process snapshot that FillDataGrid refreshes with Update before it reads Count and the
		/// items.
		/// </summary>
		ToolBoxLib.ProcessListClass     m_processList;
		/// <summary>
		/// Holds the memory, battery, temperature and counter values. cpuLoad_Measurement refreshes
		/// it on the UI thread, and TaskUpdater reads it on the monitor thread.
		/// </summary>
		ToolBoxLib.SystemClass          m_system;
		/// <summary>
		/// Event source for LoadSystemEvents, ExportSystemEvents and ViewDetails; Clear empties it
		/// before the grid is reloaded.
		/// </summary>
		ToolBoxLib.EventLogClass        m_log;
		TaskListControl                 m_taskList;
		/// <summary>
		/// Ticks on the UI thread and calls AutoRefresh; it is enabled only in Form1_Load.
		/// </summary>
		System.Windows.Forms.Timer      m_timer;
		/// <summary>
		/// Runs TaskUpdater; Form1_Closing aborts it.
		/// </summary>
		System.Threading.Thread         threadTaskUpdater;
		/// <summary>
		/// Last CPU load from the sampler, written by cpuLoad_Measurement and read each second by
		/// TaskUpdater for the CPU load row.
		/// </summary>
		uint                            nLastCpuLoad;

		/// <summary>
		/// Row numbers assigned in the constructor, where row position = number - 1. A temperature
		/// number stays 0 when its sensor was not available at startup, and TaskUpdater then skips
		/// that row. For example, with no CPU or display sensor but a logic board sensor, battery =
		/// 1, logic board = 2, CPU load = 3, memory = 4, BinFS = 5 and network = 6.
		/// </summary>
		int nBattItem = 0;
		int nLogBrdTempItem = 0;
		int nCPULoadItem = 0;
		int nMemLoadItem = 0;
		int nBINFSThrashItem = 0;
		int nNetLoadItem = 0;
		int nCpuTempItem = 0;
		int nDisplayTempItem = 0;

		private System.Windows.Forms.StatusBar statusBar1;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.TabPage tabPage4;
		private System.Windows.Forms.Label label1;
    public System.Windows.Forms.DataGrid dataGrid1;
    public System.Windows.Forms.DataGrid dataGrid2;
		private System.Windows.Forms.ColumnHeader columnHeaderType;
		private System.Windows.Forms.ColumnHeader columnHeaderDate;
		private System.Windows.Forms.ColumnHeader columnHeaderTime;
		private System.Windows.Forms.ColumnHeader columnHeaderCategory;
		private System.Windows.Forms.ColumnHeader columnHeaderMsg;
		private System.Windows.Forms.TabPage tabPage5;
		private System.Windows.Forms.Label lblListPos;
		private System.Windows.Forms.ListBox listBox1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.Button button4;
		private System.Windows.Forms.Button button3;
		private System.Windows.Forms.Button button5;




		public delegate void cpuLoad_MeasurementEventHandler(int cpuLoad);	//Delegate to handle measurement events
		/// <summary>
		/// Lets cpuLoad_Measurement call itself again through Invoke when the sampler reports from
		/// a thread other than the UI thread.
		/// </summary>
		private delegate void cpuLoad_MeasurementDelegate(int cpuLoad);

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public Form1() {
			// Starts at 1, so the first row gets number 1 and list position 0; each idx++ hands
			// out the next number.
			int idx = 1;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

      // Replaces the designer's placeholder tab titles.
      this.tabPage1.Text = "Processes";
      this.tabPage3.Text = "SystemEventLog";
      this.tabPage4.Text = "Monitors";
      this.tabPage5.Text = "About";
			this.label1.Text = "PanelView Hardware Monitor\nFenlevio Automation\nCopyright (c) 2012-2014\n";

			// Process data grid
			dataGrid1.TableStyles.Add(new DataGridTableStyle());
			// The name must equal the DataTable name that FillDataGrid creates ("ProcessTable");
			// otherwise the grid ignores this style and its column widths.
			dataGrid1.TableStyles[0].MappingName = "ProcessTable";

			dataGrid1.TableStyles["ProcessTable"].GridColumnStyles.Add(new DataGridTextBoxColumn());
			// Column order matters: FillDataGrid and dataGrid1_EndProcess_Click read cells by
			// index, with column 0 as the name and column 1 as the hex PID.
			dataGrid1.TableStyles["ProcessTable"].GridColumnStyles[0].MappingName = "ProcessName";
			dataGrid1.TableStyles["ProcessTable"].GridColumnStyles["ProcessName"].Width = 100;
			dataGrid1.TableStyles["ProcessTable"].GridColumnStyles["ProcessName"].HeaderText = "ProcessName";

			dataGrid1.TableStyles["ProcessTable"].GridColumnStyles.Add(new DataGridTextBoxColumn());
			dataGrid1.TableStyles["ProcessTable"].GridColumnStyles[1].MappingName = "ProcessId";
			dataGrid1.TableStyles["ProcessTable"].GridColumnStyles["ProcessId"].Width = 60;
			dataGrid1.TableStyles["ProcessTable"].GridColumnStyles["ProcessId"].HeaderText = "ProcessId";

			dataGrid1.TableStyles["ProcessTable"].GridColumnStyles.Add(new DataGridTextBoxColumn());
			dataGrid1.TableStyles["ProcessTable"].GridColumnStyles[2].MappingName = "ThreadCount";
			dataGrid1.TableStyles["ProcessTable"].GridColumnStyles["ThreadCount"].Width = 25;
			dataGrid1.TableStyles["ProcessTable"].GridColumnStyles["ThreadCount"].HeaderText = "ThreadCount";

			dataGrid1.TableStyles["ProcessTable"].GridColumnStyles.Add(new DataGridTextBoxColumn());
			dataGrid1.TableStyles["ProcessTable"].GridColumnStyles[3].MappingName = "BaseAddress";
			dataGrid1.TableStyles["ProcessTable"].GridColumnStyles["BaseAddress"].Width = 60;
			dataGrid1.TableStyles["ProcessTable"].GridColumnStyles["BaseAddress"].HeaderText = "BaseAddress";

			dataGrid1.TableStyles["ProcessTable"].GridColumnStyles.Add(new DataGridTextBoxColumn());
			dataGrid1.TableStyles["ProcessTable"].GridColumnStyles[4].MappingName = "HeapSize";
			dataGrid1.TableStyles["ProcessTable"].GridColumnStyles["HeapSize"].Width = 60;
			dataGrid1.TableStyles["ProcessTable"].GridColumnStyles["HeapSize"].HeaderText = "HeapSize";

			dataGrid1.TableStyles["ProcessTable"].GridColumnStyles.Add(new DataGridTextBoxColumn());
			dataGrid1.TableStyles["ProcessTable"].GridColumnStyles[5].MappingName = "TotalMemory";
			dataGrid1.TableStyles["ProcessTable"].GridColumnStyles["TotalMemory"].Width = 60;
			dataGrid1.TableStyles["ProcessTable"].GridColumnStyles["TotalMemory"].HeaderText = "TotalMemory";

			dataGrid1.TableStyles["ProcessTable"].GridColumnStyles.Add(new DataGridTextBoxColumn());
			dataGrid1.TableStyles["ProcessTable"].GridColumnStyles[6].MappingName = "CommittedMemory";
			dataGrid1.TableStyles["ProcessTable"].GridColumnStyles["CommittedMemory"].Width = 60;
			dataGrid1.TableStyles["ProcessTable"].GridColumnStyles["CommittedMemory"].HeaderText = "CommittedMemory";

			dataGrid1.TableStyles["ProcessTable"].GridColumnStyles.Add(new DataGridTextBoxColumn());
			dataGrid1.TableStyles["ProcessTable"].GridColumnStyles[7].MappingName = "ReservedMemory";
			dataGrid1.TableStyles["ProcessTable"].GridColumnStyles["ReservedMemory"].Width = 60;
			dataGrid1.TableStyles["ProcessTable"].GridColumnStyles["ReservedMemory"].HeaderText = "ReservedMemory";
			
      this.dataGrid1.Location = new System.Drawing.Point(0, 0);
      // A starting size only; Form1_Resize sets the grid sizes again.
      this.dataGrid1.Size = new System.Drawing.Size(this.Width, this.Height);
			// Shown on right-click by dataGrid1_MouseDown.
			this.dataGrid1.ContextMenu = new System.Windows.Forms.ContextMenu();


			System.Windows.Forms.MenuItem mnuEndProcess = new MenuItem();
			mnuEndProcess.Text = "&End Process";		 
			mnuEndProcess.Click += new System.EventHandler(this.dataGrid1_EndProcess_Click);
			this.dataGrid1.ContextMenu.MenuItems.Add(mnuEndProcess);

			System.Windows.Forms.MenuItem mnuUpdateProcessList = new MenuItem();
			mnuUpdateProcessList.Text = "&Update Process list";		 
			mnuUpdateProcessList.Click += new System.EventHandler(this.dataGrid1_UpdateProcessList_Click);
			this.dataGrid1.ContextMenu.MenuItems.Add(mnuUpdateProcessList);


			// System events 
			dataGrid2.TableStyles.Add(new DataGridTableStyle());
			// Must equal the DataTable name built in LoadSystemEvents.
			dataGrid2.TableStyles[0].MappingName = "EventTable";

			dataGrid2.TableStyles["EventTable"].GridColumnStyles.Add(new DataGridTextBoxColumn());
			dataGrid2.TableStyles["EventTable"].GridColumnStyles[0].MappingName = "EventType";
			dataGrid2.TableStyles["EventTable"].GridColumnStyles["EventType"].Width = 60;
			dataGrid2.TableStyles["EventTable"].GridColumnStyles["EventType"].HeaderText = "Type";

			dataGrid2.TableStyles["EventTable"].GridColumnStyles.Add(new DataGridTextBoxColumn());
			dataGrid2.TableStyles["EventTable"].GridColumnStyles[1].MappingName = "EventDate";
			dataGrid2.TableStyles["EventTable"].GridColumnStyles["EventDate"].Width = 55;
			dataGrid2.TableStyles["EventTable"].GridColumnStyles["EventDate"].HeaderText = "Date";

			dataGrid2.TableStyles["EventTable"].GridColumnStyles.Add(new DataGridTextBoxColumn());
			dataGrid2.TableStyles["EventTable"].GridColumnStyles[2].MappingName = "EventTime";
			dataGrid2.TableStyles["EventTable"].GridColumnStyles["EventTime"].Width = 65;
			dataGrid2.TableStyles["EventTable"].GridColumnStyles["EventTime"].HeaderText = "Time";

			dataGrid2.TableStyles["EventTable"].GridColumnStyles.Add(new DataGridTextBoxColumn());
			dataGrid2.TableStyles["EventTable"].GridColumnStyles[3].MappingName = "EventCategory";
			dataGrid2.TableStyles["EventTable"].GridColumnStyles["EventCategory"].Width = 60;
			dataGrid2.TableStyles["EventTable"].GridColumnStyles["EventCategory"].HeaderText = "Category";

			dataGrid2.TableStyles["EventTable"].GridColumnStyles.Add(new DataGridTextBoxColumn());
			dataGrid2.TableStyles["EventTable"].GridColumnStyles[4].MappingName = "EventMsgID";
			dataGrid2.TableStyles["EventTable"].GridColumnStyles["EventMsgID"].Width = 60;
			dataGrid2.TableStyles["EventTable"].GridColumnStyles["EventMsgID"].HeaderText = "MsgId";

			dataGrid2.TableStyles["EventTable"].GridColumnStyles.Add(new DataGridTextBoxColumn());
			dataGrid2.TableStyles["EventTable"].GridColumnStyles[5].MappingName = "EventMessage";
			dataGrid2.TableStyles["EventTable"].GridColumnStyles["EventMessage"].Width = 210;
			dataGrid2.TableStyles["EventTable"].GridColumnStyles["EventMessage"].HeaderText = "Message";

			dataGrid2.TableStyles["EventTable"].GridColumnStyles.Add(new DataGridTextBoxColumn());
			
			// y = 27 puts the grid below the Export, Clear and Details buttons, which sit at y = 1
			// with height 22.
			this.dataGrid2.Location = new System.Drawing.Point(0, 27);
			this.dataGrid2.Size = new System.Drawing.Size(this.Width, this.Height);
			// The designer wires dataGrid2.MouseDown to dataGrid1_MouseDown too. That handler
			// shows the sender's own menu, so this menu opens on a right-click on the event grid.
			this.dataGrid2.ContextMenu = new System.Windows.Forms.ContextMenu();

			
			System.Windows.Forms.MenuItem mnuUpdateEventList = new MenuItem();
			mnuUpdateEventList.Text = "&Update Event list";		 
			mnuUpdateEventList.Click += new System.EventHandler(this.dataGrid2_UpdateEventList_Click);
			this.dataGrid2.ContextMenu.MenuItems.Add(mnuUpdateEventList);

			System.Windows.Forms.MenuItem mnuClearEventList = new MenuItem();
			mnuClearEventList.Text = "&Clear Event List";		 
			mnuClearEventList.Click += new System.EventHandler(this.dataGrid2_ClearEventList_Click);
			this.dataGrid2.ContextMenu.MenuItems.Add(mnuClearEventList);

			System.Windows.Forms.MenuItem mnuExportEventList = new MenuItem();
			mnuExportEventList.Text = "&Export Event list";		 
			mnuExportEventList.Click += new System.EventHandler(this.dataGrid2_ExportEventList_Click);
			this.dataGrid2.ContextMenu.MenuItems.Add(mnuExportEventList);

			m_cpuLoad		= new ToolBoxLib.CpuLoadClass();
			m_processList	= new ToolBoxLib.ProcessListClass();
			m_system		= new ToolBoxLib.SystemClass();
			m_log			= new ToolBoxLib.EventLogClass();
			
			// The handler is attached before Start, so it is in place when sampling begins.
			m_cpuLoad.Measurement += new ToolBoxLib.CpuLoadClass.cpuLoad_MeasurementDelegate(cpuLoad_Measurement);
			m_cpuLoad.Start();	// run the measurement routine

			// Setup timer
			m_timer = new System.Windows.Forms.Timer();
			m_timer.Tick += new EventHandler(AutoRefresh);
			// One-second ticks, left disabled here; Form1_Load enables the timer, so FillDataGrid
			// is not driven by the timer before the form loads.
			m_timer.Interval = 1000;
			m_timer.Enabled = false;

			// Setup task list
			m_taskList = new TaskListControl();
			m_taskList.Images = imageList1;

			// Set location and size of list control.
			m_taskList.Left = lblListPos.Left;
			m_taskList.Top = lblListPos.Top;
			m_taskList.Width = lblListPos.Width;
			m_taskList.Height = lblListPos.Height;
			m_taskList.DisplayDate = false;

			// Make the task list a child of tabpage4
			tabPage4.Controls.Add(m_taskList);
			tabPage4.Controls.Remove(lblListPos);

			// Empties the list so the first AddItem lands at position 0, which keeps position =
			// number - 1.
			m_taskList.ClearList();			// clear items

			// Add monitor list objects
			nBattItem = idx++;
			// The battery row is added unconditionally and always takes number 1.
			TaskListItem itemBatt=new TaskListItem(Convert.ToInt32(nBattItem), Convert.ToInt32(1), Convert.ToString("0.0 volts"), Convert.ToString("Battery Voltage"), Convert.ToString("status"), Convert.ToInt32(0), Convert.ToDateTime("01/01/2009"));
			m_taskList.AddItem(itemBatt);

			// Each temperature sensor is probed once here, and gets a row only if it answers.
			// Later numbers shift with the result: with all three sensors present, CPU load is 5
			// and network is 8; with none, they are 2 and 5.
			if(m_system.SampleCpuTempAndState() != (uint) Form1.ETempState.TMP_DEVICESTATE_NOT_AVAILABLE)
			{
				nCpuTempItem = idx++;
				TaskListItem itemCpuTemp=new TaskListItem(Convert.ToInt32(nCpuTempItem), 1, Convert.ToString("0º C"), Convert.ToString("CPU Temperature"), Convert.ToString("status"), Convert.ToInt32(0), Convert.ToDateTime("01/01/2009"));
				m_taskList.AddItem(itemCpuTemp);
			}

			if(m_system.SampleLogicBoardTempAndState() != (uint) Form1.ETempState.TMP_DEVICESTATE_NOT_AVAILABLE)
			{
				nLogBrdTempItem = idx++;
				TaskListItem itemLogBrdTemp=new TaskListItem(Convert.ToInt32(nLogBrdTempItem), 1, Convert.ToString("0º C"), Convert.ToString("Logic Board Temperature"), Convert.ToString("status"), Convert.ToInt32(0), Convert.ToDateTime("01/01/2009"));
				m_taskList.AddItem(itemLogBrdTemp);
			}

			if(m_system.SampleDisplayTempAndState() != (uint) Form1.ETempState.TMP_DEVICESTATE_NOT_AVAILABLE)
			{
				nDisplayTempItem = idx++;
				TaskListItem itemDisplayTemp=new TaskListItem(Convert.ToInt32(nDisplayTempItem), 1, Convert.ToString("0º C"), Convert.ToString("Display Temperature"), Convert.ToString("status"), Convert.ToInt32(0), Convert.ToDateTime("01/01/2009"));
				m_taskList.AddItem(itemDisplayTemp);
			}

			nCPULoadItem = idx++;
			TaskListItem itemCpuLoad=new TaskListItem(Convert.ToInt32(nCPULoadItem), Convert.ToInt32(1), Convert.ToString("0%"), Convert.ToString("CPU Load"), Convert.ToString("status"), Convert.ToInt32(0), Convert.ToDateTime("01/01/2009"));
			m_taskList.AddItem(itemCpuLoad);

			nMemLoadItem = idx++;
			TaskListItem itemMemLoad=new TaskListItem(Convert.ToInt32(nMemLoadItem), Convert.ToInt32(1), Convert.ToString("0%"), Convert.ToString("Memory Load"), Convert.ToString("status"), Convert.ToInt32(60), Convert.ToDateTime("01/01/2009"));
			m_taskList.AddItem(itemMemLoad);

			nBINFSThrashItem = idx++;
			TaskListItem itemAccelThrash=new TaskListItem(Convert.ToInt32(nBINFSThrashItem), Convert.ToInt32(1), Convert.ToString("0%"), Convert.ToString("BinFS thrashing"), Convert.ToString("status"), Convert.ToInt32(0), Convert.ToDateTime("01/01/2009"));
			m_taskList.AddItem(itemAccelThrash);

			nNetLoadItem = idx++;
			TaskListItem itemNetLoad=new TaskListItem(Convert.ToInt32(nNetLoadItem), Convert.ToInt32(1), Convert.ToString("0%"), Convert.ToString("Network Load"), Convert.ToString("status"), Convert.ToInt32(0), Convert.ToDateTime("01/01/2009"));
			m_taskList.AddItem(itemNetLoad);


			// Started only after every row exists, because TaskUpdater reads rows by position from
			// its first pass. As a background thread it does not keep the process alive after the
			// form closes.
			threadTaskUpdater = new Thread(new ThreadStart(TaskUpdater));
			threadTaskUpdater.IsBackground = true;
			threadTaskUpdater.Start();
		}

		delegate void OnUpdateTasks( ArrayList al );
		/// <summary>
		/// Control.Invoke blocks the calling thread until the UI thread has run this method. When
		/// called from the monitor thread, it posts itself to the UI thread and returns. On the UI
		/// thread it stores each item at TaskID - 1. Invalidate followed by Update makes the list
		/// repaint at once rather than at the next idle paint.
		/// </summary>
		public void UpdateTasks( ArrayList al )
		{
			if( m_taskList.InvokeRequired )
			{
				OnUpdateTasks d = new OnUpdateTasks(UpdateTasks);
				this.Invoke(d, new object[] { al } );
				return;
			}

			foreach( TaskListItem t in al )
			{
				m_taskList.UpdateItem( t.TaskID - 1, t );
			}
			
			m_taskList.Invalidate();
			m_taskList.Update();
		}

		/// <summary>
		/// Loops forever, once a second. Each pass reads the current rows, updates their progress,
		/// text and priority, collects the changed rows in a fresh list and passes it to
		/// UpdateTasks. The BinFS and network rows show per-second differences of running totals,
		/// so the totals are snapshotted before the loop and again after each reading.
		/// </summary>
		private void TaskUpdater()
		{
			ArrayList		al;
			TaskListItem	t;
			int             item;
			// Taking the snapshot before the first pass makes the first difference cover about one
			// second rather than the whole running total.
			uint            snapTotalAccelPageHits = m_system.BinFsPageHitTotal;
			uint            snapTotalNetworkLoad = m_system.NetworkLoadTotal;
			uint            classifiedTotalAccelPageHits;
			uint            classifiedTotalNetworkLoad;

			while( true )
			{
				// A fresh list each pass, because the previous list has been handed to the UI
				// thread.
				al = new ArrayList();

				Thread.Sleep(1000);		// once every second.

				t		= m_taskList.GetItem(nBattItem-1);
				item	= (int) (m_system.BackupBatteryVoltage);
				
				// Either signal of an unknown reading gives progress 0, the text "<vdc unknown>"
				// and priority 3.
				if( ((uint) Form1.EBatteryState.BATTERY_FLAG_UNKNOWN == m_system.BackupBatteryFlag) || ((int) BATTERY_PERCENTAGE_UNKNOWN == item) )
				{
					t.Progress = 0;
					t.AssignedTo = "<vdc unknown>";
					t.Priority = 3;
				}
				else
				{
					// The reading is scaled against 3200 and shown divided by 1000. For example,
					// 3000 gives progress (3000*100)/3200 = 93.75, truncated to 93, and the text
					// "3 vdc".
					t.Progress		= (int) ((item * 100.0)/3200.0);  //* battery capacity*
					t.AssignedTo	= ((double) m_system.BackupBatteryVoltage/1000).ToString() + " vdc";

					// The flag is matched by exact value, so combined flags land in default and
					// get priority 3.
					switch( (Form1.EBatteryState) m_system.BackupBatteryFlag )
					{
								case Form1.EBatteryState.BATTERY_FLAG_HIGH:		 t.Priority = 1;	break;
								case Form1.EBatteryState.BATTERY_FLAG_LOW:		 t.Priority = 2;	break;
								default:										 t.Priority = 3;	break;
					}
				}

				al.Add(t);

				// CPU, Logic Board, and Display Temps and States
				if(nCpuTempItem != 0 && m_system.SampleCpuTempAndState() != (uint) Form1.ETempState.TMP_DEVICESTATE_NOT_AVAILABLE)
				{
					t		= m_taskList.GetItem(nCpuTempItem-1);
					item    = (int) m_system.m_CpuTemp;
					// Scales a 0–60 reading to 0–100 and clamps it: 45 gives 75, 72 gives 120
					// clamped to 100, and -5 gives -8 clamped to 0. The text shows the unscaled
					// reading.
					t.Progress		= (int) ((item * 100.0)/60);  //* hardcoded to 0 - 60 to scale for graph*
					if(t.Progress > 100)
						t.Progress = 100;

					if(t.Progress < 0)
						t.Progress = 0;

					t.AssignedTo	= item.ToString() + "º C";
				
					switch( (Form1.ETempState) m_system.m_CpuTempState )
					{
						case Form1.ETempState.TMP_DEVICESTATE_LOW_WARNING:		    t.Priority = 2;	break;
						case Form1.ETempState.TMP_DEVICESTATE_HIGH_WARNING:		    t.Priority = 2;	break;
						case Form1.ETempState.TMP_DEVICESTATE_LOW_ERROR:		    t.Priority = 3;	break;
						case Form1.ETempState.TMP_DEVICESTATE_HIGH_ERROR:		    t.Priority = 3;	break;
						default:										            t.Priority = 1;	break;
					}
					al.Add(t);
				}

				// Same steps as the CPU temperature row, using the logic board reading and state.
				if(nLogBrdTempItem != 0 && m_system.SampleLogicBoardTempAndState() != (uint) Form1.ETempState.TMP_DEVICESTATE_NOT_AVAILABLE)
				{
					t		= m_taskList.GetItem(nLogBrdTempItem-1);
					item    = (int) m_system.m_LogicBoardTemp;
					t.Progress		= (int) ((item * 100.0)/60);  //* hardcoded to 0 - 60 to scale for graph*
				
					if(t.Progress > 100)
						t.Progress = 100;

					if(t.Progress < 0)
						t.Progress = 0;

				
					t.AssignedTo	= item.ToString() + "º C";
				
					switch( (Form1.ETempState) m_system.m_LogicBoardTempState )
					{
						case Form1.ETempState.TMP_DEVICESTATE_LOW_WARNING:		    t.Priority = 2;	break;
						case Form1.ETempState.TMP_DEVICESTATE_HIGH_WARNING:		    t.Priority = 2;	break;
						case Form1.ETempState.TMP_DEVICESTATE_LOW_ERROR:		    t.Priority = 3;	break;
						case Form1.ETempState.TMP_DEVICESTATE_HIGH_ERROR:		    t.Priority = 3;	break;
						default:										            t.Priority = 1;	break;
					}
					al.Add(t);
				}

				// Same steps again, using the display reading and state.
				if(nDisplayTempItem != 0 && m_system.SampleDisplayTempAndState() != (uint) Form1.ETempState.TMP_DEVICESTATE_NOT_AVAILABLE)
				{
					t		= m_taskList.GetItem(nDisplayTempItem-1);
					item    = (int) m_system.m_DisplayTemp;
					t.Progress		= (int) ((item * 100.0)/60);  //* hardcoded to 0 - 60 to scale for graph*
					
					if(t.Progress > 100)
						t.Progress = 100;

					if(t.Progress < 0)
						t.Progress = 0;
					
					t.AssignedTo	= item.ToString() + "º C";
				
					switch( (Form1.ETempState) m_system.m_DisplayTempState )
					{
						case Form1.ETempState.TMP_DEVICESTATE_LOW_WARNING:		    t.Priority = 2;	break;
						case Form1.ETempState.TMP_DEVICESTATE_HIGH_WARNING:		    t.Priority = 2;	break;
						case Form1.ETempState.TMP_DEVICESTATE_LOW_ERROR:		    t.Priority = 3;	break;
						case Form1.ETempState.TMP_DEVICESTATE_HIGH_ERROR:		    t.Priority = 3;	break;
						default:										            t.Priority = 1;	break;
					}
					al.Add(t);
				}
			
				// Uses the value cached by cpuLoad_Measurement rather than sampling here. Since
				// Progress is an integer, 67 and above give priority 3, 34 to 66 give 2, and 0 to
				// 33 give 1.
				t				= m_taskList.GetItem(nCPULoadItem-1);
				t.Progress		= (int) nLastCpuLoad;
				t.AssignedTo	= t.Progress.ToString() + "%";

				if(t.Progress > 66.6)
					t.Priority = 3;
				else if(t.Progress > 33.3)
					t.Priority = 2;
				else
					t.Priority = 1;

				al.Add(t);

				t				= m_taskList.GetItem(nMemLoadItem-1);
				// MemoryLoad is used directly as the percentage, with the same three priority
				// bands as CPU load.
				t.Progress		= (int) m_system.MemoryLoad;
				t.AssignedTo	= t.Progress.ToString() + "%";

				if(t.Progress > 66.6)
					t.Priority = 3;
				else if(t.Progress > 33.3)
					t.Priority = 2;
				else
					t.Priority = 1;
				
				al.Add(t);

				t						= m_taskList.GetItem(nBINFSThrashItem-1);
				classifiedTotalAccelPageHits	= m_system.BinFsPageHitTotal;
				item									= (int)classifiedTotalAccelPageHits;
				// The difference from the last snapshot gives this second's hits, and the snapshot
				// then moves to the new total. The subtraction is unsigned, so a total lower than
				// the snapshot wraps to a large value.
				classifiedTotalAccelPageHits    		= (uint)item - snapTotalAccelPageHits;
				snapTotalAccelPageHits					= (uint)item;

				// Expresses hits per second as a share of 10000. For example, a total rising from
				// 50000 to 53500 gives 3500, so progress 35 and priority 2.
				t.Progress              = (int) ((double)classifiedTotalAccelPageHits*100.0/10000);   // 10000 is the number of binFS page hits throttled at


				if(t.Progress > 66.6)
					t.Priority = 3;
				else if(t.Progress > 33.3)
					t.Priority = 2;
				else
					t.Priority = 1;
				
				al.Add(t);

				t				= m_taskList.GetItem(nNetLoadItem-1);
				classifiedTotalNetworkLoad		= m_system.NetworkLoadTotal;
				item							= (int)classifiedTotalNetworkLoad;
				// Same per-second difference as for BinFS, applied to the network total.
				classifiedTotalNetworkLoad		= (uint)item - snapTotalNetworkLoad;
				snapTotalNetworkLoad			= (uint)item;

				// A difference of 25000 gives 25%. Math.Min caps the result at 100, so larger
				// differences, including a wrapped one, show 100.
				t.Progress		= (int) ((double)classifiedTotalNetworkLoad*100.0/100000);	// 100000 is the network throttle level
				t.Progress      = Math.Min(100, t.Progress);
				t.AssignedTo	= t.Progress.ToString() + "%";
				

				if(t.Progress > 66.6)
					t.Priority = 3;
				else if(t.Progress > 33.3)
					t.Priority = 2;
				else
					t.Priority = 1;

				al.Add(t);


				// Runs on the monitor thread, so UpdateTasks marshals the list to the UI thread
				// and this loop waits until the rows are applied.
				UpdateTasks(al);
			}
		}

		/// <summary>
		/// Stops the monitor thread, stops the CPU load sampler and drops the reference to the
		/// sampler.
		/// </summary>
		private void Form1_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			// kill the task updating thread
			threadTaskUpdater.Abort();

			m_cpuLoad.Stop();
			m_cpuLoad = null;
		}

		private void Form1_Resize(object sender, System.EventArgs e) {
			int width, height;

			// On screens narrower than 640 pixels, the window is pinned to the top-left corner at
			// 320x215, with fixed sizes for the tabs, the monitor list placeholder and the text
			// label. Wider screens size both grids from tabPage1 less 5 pixels.
			if (Screen.PrimaryScreen.Bounds.Width < 640) {
				tabControl1.Width = 318;
				tabControl1.Height = 160;
				lblListPos.Height = 100;
				label1.Width = 318;
				label1.Height = 160;
				label1.Left = 0;
				label1.Top = 50;
				
				width = 300;
				height = 120;

				Left = 0;
				Top = 0;
				Width = 320;
				Height = 215;
			} else {
				width = tabPage1.Width - 5;
				height = tabPage1.Height - 5;
			}
			if (dataGrid1 != null)
				dataGrid1.Size = new Size(width, height);

			if (dataGrid2 != null)
				dataGrid2.Size = new Size(width, height - statusBar1.Height);
		}

		/// <summary>
		/// Public entry that feeds a CPU load value through the same path as the sampler's event.
		/// </summary>
		public void Measurement(int cpuLoad) {
			cpuLoad_Measurement(cpuLoad);
		}

		/// <summary>
		/// May be raised off the UI thread, in which case it re-enters itself through Invoke and
		/// discards any exception from that call. The assignment at the end runs on both paths, so
		/// nLastCpuLoad is stored even when Invoke throws.
		/// </summary>
		private void cpuLoad_Measurement(int cpuLoad) {
			uint	im, il, ip;

			if (InvokeRequired) {
				try {
					cpuLoad_MeasurementDelegate d = new cpuLoad_MeasurementDelegate(cpuLoad_Measurement);
					Invoke(d, new object[] { cpuLoad });
				} catch (Exception ) {}
			} else {
				// Refreshes the system values on every measurement. This is the only refresh of
				// m_system in this form; TaskUpdater reads the values it leaves behind.
				m_system.Update();
			
				if (tabControl1.SelectedIndex == 0)
				{
					// On the Processes tab, the status bar shows memory in use as total minus
					// available, with an integer percentage. For example, a total of 64000 with
					// 16000 available gives "48000/64000 [75%]".
					im = m_system.PhysicalMemoryTotal - m_system.PhysicalAvailable;
					il = m_system.PhysicalMemoryTotal;
					ip = (im * 100) / il;
					statusBar1.Text = "Memory load " + im.ToString() + "/" + il.ToString() + " [" + ip.ToString() + "%]";
				}
				else
				{
					statusBar1.Text = "Cpu load " + cpuLoad.ToString() + "%";
				}
			}

			nLastCpuLoad = (uint) cpuLoad;
		}

		/// <summary>
		/// Rebuilds the process grid on every tick, whichever tab is showing, and discards any
		/// exception from the refresh.
		/// </summary>
		private void AutoRefresh(object sender, EventArgs e) {
			try {
				Invoke(new EventHandler( (_sender, _e) => { FillDataGrid(); } ));
			} catch (Exception) {}
		}

		/// <summary>
		/// Remembers the selected row's hex PID, rebuilds the table from a fresh process snapshot
		/// and rebinds the grid. It then reselects the row whose PID matches, so the selection
		/// follows a process whose position changed. If no row matches, the grid's own selection
		/// stays.
		/// </summary>
		private void FillDataGrid() {
			String theProcess = "";
			if (dataGrid1.CurrentRowIndex != -1) {
				theProcess = (String) dataGrid1[dataGrid1.CurrentRowIndex, 1];
			}
			// The table name must match the "ProcessTable" style set in the constructor.
			DataTable dt = new DataTable("ProcessTable");
			DataColumn dcolW = new DataColumn();

			// ProcessName
			dcolW = new DataColumn();
			dcolW.DataType = System.Type.GetType("System.String");
			dcolW.ColumnName = "ProcessName";
			dcolW.ReadOnly = true;
			dt.Columns.Add(dcolW);
			
			// ProcessId
			dcolW = new DataColumn();
			dcolW.DataType = System.Type.GetType("System.String");
			dcolW.ColumnName = "ProcessId";
			dcolW.ReadOnly = true;
			dt.Columns.Add(dcolW);
			
			// ThreadCount
			dcolW = new DataColumn();
			dcolW.DataType = System.Type.GetType("System.String");
			dcolW.ColumnName = "ThreadCount";
			dcolW.ReadOnly = true;
			dt.Columns.Add(dcolW);
			
			// BaseAddress
			dcolW = new DataColumn();
			dcolW.DataType = System.Type.GetType("System.String");
			dcolW.ColumnName = "BaseAddress";
			dcolW.ReadOnly = true;
			dt.Columns.Add(dcolW);

			// HeapSize
			dcolW = new DataColumn();
			dcolW.DataType = System.Type.GetType("System.String");
			dcolW.ColumnName = "HeapSize";
			dcolW.ReadOnly = true;
			dt.Columns.Add(dcolW);

			// TotalMemory
			dcolW = new DataColumn();
			dcolW.DataType = System.Type.GetType("System.String");
			dcolW.ColumnName = "TotalMemory";
			dcolW.ReadOnly = true;
			dt.Columns.Add(dcolW);

			// CommittedMemory
			dcolW = new DataColumn();
			dcolW.DataType = System.Type.GetType("System.String");
			dcolW.ColumnName = "CommittedMemory";
			dcolW.ReadOnly = true;
			dt.Columns.Add(dcolW);

			// ReservedMemory
			dcolW = new DataColumn();
			dcolW.DataType = System.Type.GetType("System.String");
			dcolW.ColumnName = "ReservedMemory";
			dcolW.ReadOnly = true;
			dt.Columns.Add(dcolW);

			// Refreshes the snapshot before Count and Item are read.
			m_processList.Update();

			if (m_processList.Count != 0) {
				for (int i = 0; i < m_processList.Count; i++) {
					DataRow drow = dt.NewRow();
					ToolBoxLib.IProcess p = m_processList.Item(i);

					drow["ProcessName"] = p.Name;
					// The PID is written as eight hex digits, which dataGrid1_EndProcess_Click
					// parses back with base 16. For example, 298 becomes "0000012A".
					drow["ProcessId"] = String.Format("{0:X8}", p.Pid);
					drow["ThreadCount"] = p.ThreadCount.ToString();
					drow["BaseAddress"] = String.Format("{0:X8}", p.BaseAddress);
					drow["HeapSize"] = p.HeapSize.ToString();
					drow["TotalMemory"] = p.VirtualMemory.ToString();
					drow["CommittedMemory"] = p.VirtualMemoryCommitted.ToString();
					drow["ReservedMemory"] = p.VirtualMemoryReserved.ToString();

					// add row
					dt.Rows.Add(drow);
				}
			}

			dataGrid1.DataSource = dt;
			for (int i = 0; i < dt.Rows.Count; i++) {
				// Search for the same process in new snapshot.
				if (((String) dataGrid1[i, 1]).Equals(theProcess)) {
					dataGrid1.CurrentRowIndex = i;
					break;
				}
			}
		}

		/// <summary>
		/// Switching back to the Processes tab rebuilds the grid straight away instead of waiting
		/// for the timer.
		/// </summary>
		private void tabControl1_SelectedIndexChanged(object sender, System.EventArgs e) {
			if (tabControl1.SelectedIndex == 0)
				FillDataGrid();
		}

		private void dataGrid1_MouseDown(object sender, MouseEventArgs e) {
			// Opens the sender's own context menu at the cursor; this handler serves both grids.
			if (e.Button == MouseButtons.Right) {
				((DataGrid) sender).ContextMenu.Show((DataGrid) sender, new Point(e.X, e.Y));
			}
		}

		private void dataGrid1_EndProcess_Click(object sender, System.EventArgs e) {
			if (dataGrid1.CurrentRowIndex < 0) {
				return;
			}

			MenuItem mi = (MenuItem) sender;
			// Column 0 is the process name, and column 1 the row's PID as eight hex digits.
			String process = (String) dataGrid1[dataGrid1.CurrentRowIndex, 0];
			// Convert.ToInt32 with base 16 reads the eight digits as a 32-bit value: "0000012A"
			// gives 298, and a value with the top bit set, such as "FFFFFFFF", gives -1.
			int id = Convert.ToInt32((String) dataGrid1[dataGrid1.CurrentRowIndex, 1], 16);

			// MessageBoxDefaultButton.Button2 makes No the default answer.
			if (DialogResult.Yes == MessageBox.Show("Are you sure you want to terminate process '" + process + "'?", "End Process", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2)) {
				// The grid is refreshed only when EndProcess reports success.
				if (m_system.EndProcess(id)) {
					FillDataGrid();
				}
			}
		}

		/// <summary>
		/// Rebuilds the event table from a fresh read of the log. Each row is inserted at the top,
		/// so the grid lists the log in reverse: with n events, grid row r holds log item n-1-r.
		/// ViewDetails depends on this.
		/// </summary>
		private void LoadSystemEvents() {
			// Setup the system events data grid.
			DataTable		dt			= new DataTable("EventTable");
			DataColumn		dcolW		= new DataColumn();
			DataRow			drow;

			// EventType
			dcolW = new DataColumn();
			dcolW.DataType		= System.Type.GetType("System.String");
			dcolW.ColumnName	= "EventType";
			dcolW.ReadOnly		= true;
			dt.Columns.Add(dcolW);
			
			// EventDate
			dcolW = new DataColumn();
			dcolW.DataType		= System.Type.GetType("System.String");
			dcolW.ColumnName	= "EventDate";
			dcolW.ReadOnly		= true;
			dt.Columns.Add(dcolW);
			
			// EventTime
			dcolW = new DataColumn();
			dcolW.DataType		= System.Type.GetType("System.String");
			dcolW.ColumnName	= "EventTime";
			dcolW.ReadOnly		= true;
			dt.Columns.Add(dcolW);
			
			// EventCategory
			dcolW = new DataColumn();
			dcolW.DataType		= System.Type.GetType("System.String");
			dcolW.ColumnName	= "EventCategory";
			dcolW.ReadOnly		= true;
			dt.Columns.Add(dcolW);
			
			// EventMsgID
			dcolW = new DataColumn();
			dcolW.DataType		= System.Type.GetType("System.String");
			dcolW.ColumnName	= "EventMsgID";
			dcolW.ReadOnly		= true;
			dt.Columns.Add(dcolW);
			
			// EventMessage
			dcolW = new DataColumn();
			dcolW.DataType		= System.Type.GetType("System.String");
			dcolW.ColumnName	= "EventMessage";
			dcolW.ReadOnly		= true;
			dt.Columns.Add(dcolW);
			
			// Get the events.
			m_log.Update();

			for(int i=0; i<m_log.EventCount; i++)
			{
				ToolBoxLib.EventData		e	= m_log.getItem(i);
				drow							= dt.NewRow();

				drow["EventType"]			= e.Type;
				drow["EventDate"]			= e.Date;
				drow["EventTime"]			= e.Time;
				drow["EventCategory"]		= e.Category;
				drow["EventMsgID"]			= e.MsgID;
				drow["EventMessage"]		= e.Message;

				// add row
				dt.Rows.InsertAt(drow, 0);
			}
			
			dataGrid2.DataSource = dt;
		}

		/// <summary>
		/// Overwrites the chosen file with a header line and one comma-joined line per event, in
		/// log order, which is the reverse of the grid. Any exception, such as an unwritable path,
		/// makes it return false.
		/// </summary>
		private bool ExportSystemEvents(string sFilePath)
		{
			try
			{
				// Write header & contents to log file.
				using(StreamWriter file = new StreamWriter(sFilePath, false))
				{
					int i = 0;
				
					file.WriteLine("EventType,EventDate,EventTime,EventCategory,EventMsgID,EventMessage");
					for(i=0; i<m_log.EventCount; i++)
					{
						ToolBoxLib.EventData		e	= m_log.getItem(i);
						file.WriteLine((e.Type + "," + e.Date + "," + e.Time + "," + e.Category + "," + e.MsgID + "," + e.Message));
					}
				}
			}
			catch(Exception)
			{
				return false;
			}

			return true;
		}

		private void dataGrid1_UpdateProcessList_Click(object sender, System.EventArgs e) {
			FillDataGrid();
		}

		private void dataGrid2_UpdateEventList_Click(object sender, System.EventArgs e) {
			LoadSystemEvents();
		}

		private void dataGrid2_ExportEventList_Click(object sender, System.EventArgs e) 
		{
			// The Export menu item reuses the Export Log button's dialog and export.
			button3_Click(sender, e);
		}
		/// <summary>
		/// Same confirm, clear and reload as the Clear Log button.
		/// </summary>
		private void dataGrid2_ClearEventList_Click(object sender, System.EventArgs e) {
			if (DialogResult.Yes == MessageBox.Show("Are you sure you want to clear the event list?", "Clear Event List", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2)) {
				m_log.Clear();
				LoadSystemEvents();
			}
		}

		/// <summary>
		/// Rebuilds the process grid whenever the form receives focus.
		/// </summary>
		private void Form1_GotFocus(object sender, System.EventArgs e) {
			FillDataGrid();
		}

		/// <summary>
		/// Centres the form on the primary screen. For example, 320x215 on a 640x480 screen gives
		/// left 160 and top 132; a form larger than the screen gets negative coordinates.
		/// </summary>
		private void CenterScreen(Form frm)
		{
			int		width	= frm.Width;
			int		height	= frm.Height;
			Screen	scrn	= Screen.PrimaryScreen;
			int		h;
			int		w;

			h				= scrn.Bounds.Height;
			w				= scrn.Bounds.Width;
		
			frm.Left		= (w - width)/2;
			frm.Top			= (h - height)/2;
		}

		/// <summary>
		/// Centres the window, fills the event grid once and only then enables the refresh timer.
		/// </summary>
		private void Form1_Load(object sender, System.EventArgs e) {
			CenterScreen(this);
			LoadSystemEvents();
			m_timer.Enabled = true;
		}

		private void button3_Click(object sender, System.EventArgs e) 
		{

			// Offers CSV, TXT or any file, starting in \windows with the name SystemLog.csv; the
			// result of ExportSystemEvents picks the message shown.
			SaveFileDialog	dlg		= new SaveFileDialog();
			
			dlg.Filter				= "CSV file (*.csv)|*.csv|TXT file (*.txt)|*.txt|All files (*.*)|*.*";
			dlg.InitialDirectory	= @"\windows";
			dlg.FileName			= "SystemLog.csv";

			// Save to a csv file.
			if(dlg.ShowDialog() == DialogResult.OK)
			{
				if(ExportSystemEvents(dlg.FileName))
				{
					MessageBox.Show("Event log export succeeded!", "Event Log Export");
				}
				else
				{
					MessageBox.Show("Event log export failed!", "Event Log Export");
				}
			}
		}

		private void button4_Click(object sender, System.EventArgs e) 
		{
			// Clears the log only after a Yes answer, with No as the default, then reloads so the
			// grid shows the emptied log.
			if (DialogResult.Yes == MessageBox.Show("Are you sure you want to clear the event list?", "Clear Event List", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2))
			{
				m_log.Clear();
				LoadSystemEvents();
			}
		}

		/// <summary>
		/// Maps a grid row back to a log item as EventCount-1-index, because LoadSystemEvents lists
		/// the log in reverse. With 10 events, grid row 0 shows item 9 as "Log entry #: 1". The
		/// mapping holds only while the log is unchanged since the grid was last loaded.
		/// </summary>
		private void ViewDetails(int index)
		{
			if(dataGrid2.CurrentRowIndex != -1)
			{
				// Get the current datagrid row and display the full event information.
				Form2								frm2	= new Form2();

				frm2.ShowText								+= "Log entry #: " + (index + 1) + "\r\n";
				
				ToolBoxLib.EventData					e		= m_log.getItem(m_log.EventCount-1-index);
				frm2.ShowText								+= "Type: " + e.Type + "\r\n";
				frm2.ShowText								+= "Date: " + e.Date + "\r\n";
				frm2.ShowText								+= "Time: " + e.Time + "\r\n";
				frm2.ShowText								+= "Category: " + e.Category + "\r\n";
				frm2.ShowText								+= "Message ID: " + e.MsgID + "\r\n";
				frm2.ShowText								+= "\r\n" + e.Message;

				// Display the form.
				frm2.ShowDialog();
			}
		}

		private void dataGrid2_DoubleClick(object sender, System.EventArgs e) 
		{
			// Double-clicking an event row opens the same details view as the Details button.
			ViewDetails(dataGrid2.CurrentRowIndex);
		}

		private void button5_Click(object sender, System.EventArgs e) 
		{
			// View details.
			ViewDetails(dataGrid2.CurrentRowIndex);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			// components is disposed only on an explicit dispose, not from a finalizer.
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.dataGrid1 = new System.Windows.Forms.DataGrid();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.button4 = new System.Windows.Forms.Button();
			this.button3 = new System.Windows.Forms.Button();
			this.dataGrid2 = new System.Windows.Forms.DataGrid();
			this.tabPage4 = new System.Windows.Forms.TabPage();
			this.button2 = new System.Windows.Forms.Button();
			this.button1 = new System.Windows.Forms.Button();
			this.listBox1 = new System.Windows.Forms.ListBox();
			this.lblListPos = new System.Windows.Forms.Label();
			this.tabPage5 = new System.Windows.Forms.TabPage();
			this.label1 = new System.Windows.Forms.Label();
			this.columnHeaderType = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderDate = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderTime = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderCategory = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderMsg = new System.Windows.Forms.ColumnHeader();
			this.imageList1 = new System.Windows.Forms.ImageList();
			this.button5 = new System.Windows.Forms.Button();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage3.SuspendLayout();
			this.tabPage4.SuspendLayout();
			this.tabPage5.SuspendLayout();
			this.SuspendLayout();
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 315);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Size = new System.Drawing.Size(558, 24);
			this.statusBar1.Text = "statusBar1";
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage3);
			this.tabControl1.Controls.Add(this.tabPage4);
			this.tabControl1.Controls.Add(this.tabPage5);
			this.tabControl1.Location = new System.Drawing.Point(0, 0);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(558, 315);
			this.tabControl1.TabIndex = 1;
			this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.dataGrid1);
			this.tabPage1.Location = new System.Drawing.Point(4, 25);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Size = new System.Drawing.Size(550, 286);
			this.tabPage1.Text = "tabPage1";
			// 
			// dataGrid1
			// 
			this.dataGrid1.BackgroundColor = System.Drawing.Color.FromArgb(((System.Byte)(128)), ((System.Byte)(128)), ((System.Byte)(128)));
			this.dataGrid1.Location = new System.Drawing.Point(6, 3);
			this.dataGrid1.Name = "dataGrid1";
			this.dataGrid1.Size = new System.Drawing.Size(536, 281);
			this.dataGrid1.TabIndex = 0;
			this.dataGrid1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dataGrid1_MouseDown);
			// 
			// tabPage3
			// 
			this.tabPage3.Controls.Add(this.button5);
			this.tabPage3.Controls.Add(this.button4);
			this.tabPage3.Controls.Add(this.button3);
			this.tabPage3.Controls.Add(this.dataGrid2);
			this.tabPage3.Location = new System.Drawing.Point(4, 25);
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.Size = new System.Drawing.Size(550, 286);
			this.tabPage3.Text = "tabPage3";
			// 
			// button4
			// 
			this.button4.Location = new System.Drawing.Point(77, 1);
			this.button4.Name = "button4";
			this.button4.Size = new System.Drawing.Size(72, 22);
			this.button4.TabIndex = 2;
			this.button4.Text = "&Clear Log";
			this.button4.Click += new System.EventHandler(this.button4_Click);
			// 
			// button3
			// 
			this.button3.Location = new System.Drawing.Point(3, 1);
			this.button3.Name = "button3";
			this.button3.Size = new System.Drawing.Size(72, 22);
			this.button3.TabIndex = 1;
			this.button3.Text = "&Export Log";
			this.button3.Click += new System.EventHandler(this.button3_Click);
			// 
			// dataGrid2
			// 
			this.dataGrid2.BackgroundColor = System.Drawing.Color.FromArgb(((System.Byte)(128)), ((System.Byte)(128)), ((System.Byte)(128)));
			this.dataGrid2.Location = new System.Drawing.Point(-4, 27);
			this.dataGrid2.Name = "dataGrid2";
			this.dataGrid2.Size = new System.Drawing.Size(551, 256);
			this.dataGrid2.TabIndex = 0;
			this.dataGrid2.DoubleClick += new System.EventHandler(this.dataGrid2_DoubleClick);
			this.dataGrid2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dataGrid1_MouseDown);
			// 
			// tabPage4
			// 
			this.tabPage4.Controls.Add(this.lblListPos);
			this.tabPage4.Location = new System.Drawing.Point(4, 25);
			this.tabPage4.Name = "tabPage4";
			this.tabPage4.Size = new System.Drawing.Size(550, 286);
			this.tabPage4.Text = "tabPage4";
			// 
			// lblListPos
			// 
			this.lblListPos.Location = new System.Drawing.Point(18, 24);
			this.lblListPos.Name = "lblListPos";
			this.lblListPos.Size = new System.Drawing.Size(272, 230);
			this.lblListPos.Text = "Monitor list placement";
			// 
			// tabPage5
			// 
			this.tabPage5.Controls.Add(this.label1);
			this.tabPage5.Location = new System.Drawing.Point(4, 25);
			this.tabPage5.Name = "tabPage5";
			this.tabPage5.Size = new System.Drawing.Size(550, 286);
			this.tabPage5.Text = "tabPage4";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(157, 77);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(226, 114);
			this.label1.Text = "label1";
			this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// columnHeaderType
			// 
			this.columnHeaderType.Text = "Type";
			this.columnHeaderType.Width = 38;
			// 
			// columnHeaderDate
			// 
			this.columnHeaderDate.Text = "Date";
			this.columnHeaderDate.Width = 82;
			// 
			// columnHeaderTime
			// 
			this.columnHeaderTime.Text = "Time";
			this.columnHeaderTime.Width = 90;
			// 
			// columnHeaderCategory
			// 
			this.columnHeaderCategory.Text = "Category";
			this.columnHeaderCategory.Width = 60;
			// 
			// columnHeaderMsg
			// 
			this.columnHeaderMsg.Text = "Message";
			this.columnHeaderMsg.Width = 630;
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = new System.Drawing.Size(13, 13);
			this.imageList1.Images.Clear();
			this.imageList1.Images.Add((System.Drawing.Bitmap)(resources.GetObject("resource")));
			this.imageList1.Images.Add((System.Drawing.Bitmap)(resources.GetObject("resource1")));
			this.imageList1.Images.Add((System.Drawing.Bitmap)(resources.GetObject("resource2")));
			// 
			// button5
			// 
			this.button5.Location = new System.Drawing.Point(151, 1);
			this.button5.Name = "button5";
			this.button5.Size = new System.Drawing.Size(72, 22);
			this.button5.TabIndex = 3;
			this.button5.Text = "&Details";
			this.button5.Click += new System.EventHandler(this.button5_Click);
			// 
			// Form1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(558, 339);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.statusBar1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.Name = "Form1";
			this.Text = "PanelView Hardware Monitor";
			this.Load += new System.EventHandler(this.Form1_Load);
			this.GotFocus += new System.EventHandler(this.Form1_GotFocus);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Form1_Closing);
			this.Resize += new System.EventHandler(this.Form1_Resize);
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage3.ResumeLayout(false);
			this.tabPage4.ResumeLayout(false);
			this.tabPage5.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
