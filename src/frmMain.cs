/*
 * Runs a two-way calendar sync between Google Calendar entries and the device's Pocket Outlook
 * appointments on a worker thread, with a small form that shows progress. Choosing Sync locks the
 * menus, resets the shared counters and starts Synchronize, which loads settings, optionally tests
 * the network and downloads entries. It writes each entry into an appointment tagged with
 * GmsWritten, GmsSelfUri and two checksums, records ItemId/URI pairs and deletes from Google the
 * entries whose device appointment is gone. It then hands the downloaded list to
 * SynchronizeLocalToGoogle to push device changes. The worker and UI threads share the status
 * text, counters and the _runThread flag, and the worker reaches the controls only through Invoke;
 * Synchronize_Complete runs at the end of every sync to unlock the menus or exit.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using Google.GData.Calendar;
using Google.GData.Extensions;
using Microsoft.WindowsMobile.PocketOutlook;

namespace ObraRo
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// Loop and cancel flag for the worker. mnuSync_Click sets it before the thread starts,
        /// Cancel Sync and form closing clear it, and each full sync pass clears it itself, so the
        /// while loop in Synchronize normally makes one pass.
        /// </summary>
        private bool _runThread;
        /// <summary>
        /// Set when the worker sees _runThread cleared in the middle of a pass; it only picks
        /// between the "cancelled" and "complete" final status texts.
        /// </summary>
        private bool _wasCancelled;
        /// <summary>
        /// Progress denominator, written by the worker and by UpdateStatusInfo and read on the UI
        /// thread by StatusText_Update; each phase resets it.
        /// </summary>
        private int _totalEvents;
        /// <summary>
        /// Progress numerator paired with _totalEvents; StatusText_Update turns the pair into a 0
        /// to 100 percentage.
        /// </summary>
        private int _processedEvents;
        /// <summary>
        /// Text the worker prepares before each Invoke of StatusText_Update, which copies it into
        /// lblStatus on the UI thread.
        /// </summary>
        private string _statusText = "Ready";
        /// <summary>
        /// Settings and service object, reloaded at the start of every sync pass; it stays null
        /// until the first sync reaches GMobileSync.Load, which is why Synchronize_Complete checks
        /// it.
        /// </summary>
        private GMobileSync _gMobileSync;

        /// <summary>
        /// Google entries downloaded in the latest pass; SynchronizeLocalToGoogle searches them by
        /// SelfUri to find the entry that matches an edited appointment.
        /// </summary>
        private System.Collections.ArrayList entries;
        /// <summary>
        /// Pocket Outlook session used to enumerate and add appointments, both by the delete
        /// command and by the sync thread.
        /// </summary>
        private OutlookSession _outlook = new OutlookSession();

        private IContainer components;
        private MainMenu mnuMain;
        private MenuItem mnuSync;
        private MenuItem mnuGMobileSync;
        private MenuItem mnuCredentials;
        private MenuItem mnuSettings;
        private MenuItem mnuAbout;
        private MenuItem mnuExit;
        private Label lblLogo;
        private ProgressBar progressBar;
        private Label lblStatus;
        private MenuItem mnuCancelSync;        
        private MenuItem mnuDelete;
        private MenuItem mnuHide;
        private Label lblBeta;
        private Label lblBeta2;

        #region Startup

        public frmMain()
        {
            // Builds the menus and labels and wires every handler; the form keeps no other startup
            // state.
            InitializeComponent();
        }

        #endregion

        #region Events

        private void mnuAbout_Click(object sender, EventArgs e)
        {
            // The About dialog is modal and is disposed as soon as it closes.
            using (frmAbout frm = new frmAbout())
            {
                frm.ShowDialog();
            }
        }

        private void mnuExit_Click(object sender, EventArgs e)
        {
            // DisableInterface turns this item off during a sync, so the menu cannot exit while
            // the worker is writing appointments.
            Application.Exit();
        }

        private void frmMain_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void mnuCredentials_Click(object sender, EventArgs e)
        {
            // Modal credentials dialog; Synchronize reads whatever it saved, because each pass
            // calls GMobileSync.Load again.
            using (frmCredentials frm = new frmCredentials())
            {
                frm.ShowDialog();
            }
        }

        private void mnuSync_Click(object sender, EventArgs e)
        {
            // The thread object is created here but started only after the flags are reset below.
            Thread thread = new Thread(new ThreadStart(Synchronize));

            // The menus are locked first so a second Sync or a settings change cannot start while
            // this one is setting up.
            DisableInterface();

            _statusText = "Ready";
            lblStatus.Text = _statusText;
            // The counters are cleared on the UI thread so the bar starts at zero before the
            // worker sends its first update.
            _totalEvents = 0;
            _processedEvents = 0;
            progressBar.Value = _processedEvents;

            _wasCancelled = false;
            // This must be set before Start: the worker's while loop tests the flag on entry, and
            // a false value would end the sync at once with only Synchronize_Complete running.
            _runThread = true;
            thread.Start();
        }

        private void frmMain_Closing(object sender, CancelEventArgs e)
        {
            // Only asks the worker to stop at its next check; closing goes ahead and is never
            // cancelled here.
            _runThread = false;
        }

        /// <summary>
        /// Runs on the UI thread, always through Invoke from the worker or from UpdateStatusInfo.
        /// For example, 3 processed of 8 gives 3/8*100 = 37.5, and Convert.ToInt32 rounds that to
        /// the even 38.
        /// </summary>
        private void StatusText_Update(object sender, EventArgs e)
        {
            lblStatus.Text = _statusText;

            // A zero total sends the bar to 0 instead of dividing by zero.
            if (_totalEvents > 0)
                progressBar.Value = Convert.ToInt32(
                    (((double)(_processedEvents) /
                        (double)(_totalEvents)) * 100));
            else
                progressBar.Value = 0;
        }

        /// <summary>
        /// Invoked by the worker's finally block, so it runs after every sync whether it ended
        /// normally, by early return or by an exception.
        /// </summary>
        private void Synchronize_Complete(object sender, EventArgs e)
        {
            // _gMobileSync is still null when the worker failed before loading settings on the
            // first sync.
            if (_gMobileSync != null)
            {
                // With the exit-on-complete setting the application closes right away and the
                // menus are never re-enabled.
                if (_gMobileSync.ExitOnSyncComplete)
                    Application.Exit();
            }

            progressBar.Value = 0;
            EnableInterface();
        }

        #endregion

        private void mnuSettings_Click(object sender, EventArgs e)
        {
            using (frmSettings frm = new frmSettings())
            {
                frm.ShowDialog();
            }
        }

        private void mnuCancelSync_Click(object sender, EventArgs e)
        {
            // Cancellation is cooperative. The worker sees this between Google entries or between
            // local appointments, and the entry being written at that moment is still finished.
            _runThread = false;
        }

        /// <summary>
        /// Removes from the device every appointment whose GmsWritten property is true, then
        /// empties the stored ItemId/URI pairs. It runs entirely on the UI thread, so the form does
        /// not respond until it finishes.
        /// </summary>
        private void mnuDelete_Click(object sender, EventArgs e)
        {
            // Button2 makes No the default answer.
            if (MessageBox.Show(
                    "Really remove all Google Calendar events?",
                    "Confirm", MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question, 
                    MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                MessageBox.Show(
                    "This may take a few moments. Please be patient!",
                    "Information", MessageBoxButtons.OK, MessageBoxIcon.None,
                    MessageBoxDefaultButton.Button1);
                
                // A fresh settings object is loaded here because _gMobileSync may still be null
                // when no sync has run yet.
                GMobileSync gMobileSync = GMobileSync.Load();
                // The matching ItemIds are collected in a first loop and deleted in a second one,
                // so the Items collection is not changed while it is being enumerated.
                ArrayList ids = new ArrayList();
                foreach (Appointment appointment in _outlook.Appointments.Items)
                {
                    // Appointments that were never tagged return null and are left alone.
                    object value = GMobileSync.GetCustomProperty(
                        appointment, "GmsWritten");
                    if (value != null)
                    {
                        // The property was written with typeof(bool), so the cast expects a bool;
                        // a false value keeps the appointment.
                        bool written = (bool)value;
                        if (written)
                            ids.Add(appointment.ItemId.ToString());
                    }
                }

                foreach (string id in ids)
                {
                    // Each appointment is opened again from its numeric ItemId, which was stored
                    // as a string in the first loop.
                    Appointment appointment = new Appointment(
                        new ItemId(Convert.ToInt32(id)));
                    appointment.Delete();
                }

                // Drops the pairs that pointed at the appointments just deleted, and saves the
                // emptied list straight away.
                gMobileSync.SynchronizedEvents = new ArrayList();
                gMobileSync.Save();
                lblStatus.Text = "Deleted all GMobileSync events!";
            }
        }

        private void mnuHide_Click(object sender, EventArgs e)
        {
            // Only hides the form. Hide stays enabled during a sync, and a running worker keeps
            // going while the form is hidden.
            this.Hide();
        }
        
        /// <summary>
        /// The idle commands are turned off and only Cancel Sync is turned on; Hide is left as it
        /// is.
        /// </summary>
        private void DisableInterface()
        {
            mnuExit.Enabled = false;
            mnuAbout.Enabled = false;
            mnuSettings.Enabled = false;
            mnuCredentials.Enabled = false;
            mnuDelete.Enabled = false;
            mnuCancelSync.Enabled = true;
            mnuSync.Enabled = false;
        }

        /// <summary>
        /// Restores the idle state set up by InitializeComponent, where Cancel Sync starts
        /// disabled.
        /// </summary>
        private void EnableInterface()
        {
            mnuExit.Enabled = true;
            mnuAbout.Enabled = true;
            mnuSettings.Enabled = true;
            mnuCredentials.Enabled = true;
            mnuDelete.Enabled = true;
            mnuCancelSync.Enabled = false;
            mnuSync.Enabled = true;
        }

        /// <summary>
        /// Worker-thread body. Every status change goes through Invoke, while message boxes are
        /// shown directly from this thread. Known network and credential failures from the Google
        /// client are reported separately from other errors, and the finally block always hands
        /// control back to the UI thread.
        /// </summary>
        private void Synchronize()
        {
            try
            {
                while (_runThread)
                {
                    // The counters are reset at the start of each pass so that leftover values
                    // from an earlier pass never reach the progress bar.
                    _processedEvents = 0;
                    _totalEvents = 0;

                    _statusText = "Loading settings...";
                    this.Invoke(new EventHandler(StatusText_Update));

                    // Settings are reloaded every pass, so changes made in the Settings or
                    // Credentials dialogs apply to the next sync. The progress handler is attached
                    // to this new object.
                    _gMobileSync = GMobileSync.Load();
                    _gMobileSync.DownloadProgressEvent +=
                        new GMobileSync.DataEventHandler(
                        UpdateStatusInfo);

                    // When the bypass setting is on, the network test and its prompt are skipped.
                    if (!_gMobileSync.IsByassNetworkTest)
                    {
                        _statusText = "Testing network connection...";
                        this.Invoke(new EventHandler(StatusText_Update));

                        if (!_gMobileSync.IsReallyConnected())
                        {
                            // Yes carries on without a confirmed connection. No returns at once,
                            // and the finally block still invokes Synchronize_Complete.
                            if (MessageBox.Show(
                                "No network connection was detected. " +
                                "Internet access is required. " +
                                "Would you like to try anyway?", "Network Error",
                                MessageBoxButtons.YesNo,
                                MessageBoxIcon.Question,
                                MessageBoxDefaultButton.Button2)
                                    == DialogResult.No)
                            {
                                _statusText = "No network " +
                                    "connection detected.";
                                this.Invoke(new EventHandler(
                                    StatusText_Update));
                                return;
                            }
                        }
                    }

                    if (_gMobileSync != null)
                    {
                        _statusText = "Downloading events...";
                        this.Invoke(new EventHandler(StatusText_Update));

                        // A null result means the download failed; the per-entry pass is then
                        // skipped and an error box is shown, but the rest of the pass still runs.
                        entries = _gMobileSync.GetGCalendarEntries();

                        // newSynchronizedEvents collects this pass's "ItemId,entry URI" pairs and
                        // replaces the stored list at the end. deletedEvents holds Google entries
                        // whose paired device appointment could not be opened.
                        ArrayList newSynchronizedEvents = new ArrayList();
                        ArrayList deletedEvents = new ArrayList();

                        if (entries != null)
                        {
                            _processedEvents = 0;
                            // The status shows "Saving 1 of N" before the first entry is written
                            // and is moved one ahead after each entry.
                            _totalEvents = entries.Count;

                            _statusText = string.Format("Saving 1 of {0} events...",
                                                     _totalEvents.ToString());
                            this.Invoke(new EventHandler(StatusText_Update));

                            foreach (EventEntry entry in entries)
                            {
                                // The flag is checked once per entry, so a cancel takes effect
                                // after the current entry has been saved.
                                if (_runThread)
                                {
                                    Appointment item = new Appointment();
                                    string Body = string.Empty;
                                    // Start and End keep this fixed value unless the entry's Times
                                    // or its recurrence DTSTART/DTEND replace it below.
                                    DateTime Start = new DateTime(1981, 8, 13, 14, 57, 0);
                                    DateTime End = new DateTime(1981, 8, 13, 14, 57, 0);
                                    string existingEvent = string.Empty;
                                    bool deleted = false;
                                    bool changedOnOutlook = false;
                                    bool changedOnGoogle = false;

                                    // Returns the device ItemId, as a string, that an earlier sync
                                    // stored for this entry's URI; an empty result means the entry
                                    // is treated as new.
                                    existingEvent = _gMobileSync.FindPreviouslySynchronizedEvent(entry.Id.AbsoluteUri);

                                    try
                                    {
                                        if (!string.IsNullOrEmpty(existingEvent))
                                        {
                                            // Opens the paired appointment so its fields can be
                                            // overwritten in place.
                                            item = new Appointment(
                                                new ItemId(
                                                    Convert.ToInt32(
                                                        existingEvent)));
                                            // The local checksum is the one stored when this
                                            // appointment was last written. If the appointment no
                                            // longer matches it, the device changed it since then.
                                            string localChecksum =
                                                    item.Properties["GmsLocalChecksum"] as string;
                                            if (localChecksum != null)
                                                changedOnOutlook =
                                                      !
                                                      GMobileSync.
                                                          CompareChecksumEquality(
                                                              item,
                                                              localChecksum);
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        // Opening the paired appointment failed, so it is treated
                                        // as removed on the device. The entry is queued for
                                        // deletion from Google, and deleted=true keeps it from
                                        // being added back. The blank item still receives the
                                        // fields below but is neither updated nor added.
                                        item = new Appointment();
                                        existingEvent = null;
                                        deleted = true;
                                        deletedEvents.Add(entry);
                                    }

                                    if (entry.Times != null && entry.Times.Count > 0)
                                    {
                                        // Outlook doesn't support multiple start dates, so we look for the
                                        // "earliest" start time.

                                        When earliestTime = GMobileSync.
                                            GetEventEntryEarliestTime(entry.Times);
                                        item.AllDayEvent = earliestTime.AllDay;
                                        // Start and End are rebuilt field by field with
                                        // DateTimeKind.Unspecified, which keeps the wall-clock
                                        // time shown by Google and drops any Kind it carried.
                                        Start = new DateTime(
                                            earliestTime.StartTime.Year,
                                            earliestTime.StartTime.Month,
                                            earliestTime.StartTime.Day,
                                            earliestTime.StartTime.Hour,
                                            earliestTime.StartTime.Minute,
                                            earliestTime.StartTime.Second,
                                            DateTimeKind.Unspecified);


                                        End = new DateTime(
                                            earliestTime.EndTime.Year,
                                            earliestTime.EndTime.Month,
                                            earliestTime.EndTime.Day,
                                            earliestTime.EndTime.Hour,
                                            earliestTime.EndTime.Minute,
                                            earliestTime.EndTime.Second,
                                            DateTimeKind.Unspecified);
                                    }

                                    // An entry without content gets an empty body, which clears
                                    // any earlier body on an existing appointment.
                                    if (entry.Content != null)
                                        Body = entry.Content.Content;

                                    item.Subject = entry.Title.Text;

                                    item.Body = Body;    // Body

                                    // These are set before the recurrence block, which may
                                    // overwrite item.Start and item.End with the DTSTART and DTEND
                                    // values.
                                    item.Start = Start;
                                    item.End = End;

                                    // Locations
                                    if (entry.Locations != null)
                                    {
                                        // The location is rebuilt from nothing. For example, the
                                        // places "Rome" and "Room 2" give "Rome, Room 2, ", and
                                        // the trim below cuts it to "Rome, Room 2"; empty or null
                                        // places are skipped.
                                        item.Location = string.Empty;

                                        foreach (Where location in entry.Locations)
                                        {
                                            if (location != null)
                                            {
                                                if (!string.IsNullOrEmpty(location.ValueString))
                                                    item.Location += string.Format("{0}, ", location.ValueString);
                                            }
                                        }

                                        // strip the last ", " delimiter added above (even if we
                                        // don't find any content, no sense taking a chance :)

                                        if (item.Location.Length > 2)
                                            item.Location = item.Location.Substring(0, item.Location.Length - 2);
                                    }

                                    if (entry.Participants != null)
                                    {
                                        // The count is read once because each Remove(0) shrinks
                                        // the collection; every old recipient is cleared before
                                        // Google's participant list is copied in.
                                        int count = item.Recipients.Count;
                                        for (int i = 0; i < count; i++)
                                            item.Recipients.Remove(0);

                                        foreach (Who attendee in entry.Participants)
                                        {
                                            // Each participant becomes a recipient made from its
                                            // display value and its email.
                                            Recipient recipient = new Recipient(
                                                attendee.ValueString,
                                                attendee.Email);
                                            item.Recipients.Add(recipient);
                                        }
                                    }

                                    if (entry.Recurrence == null)
                                    {
                                        // if outlook has a recurrence, it needs to be clear's but only
                                        // if we are sure to avoid a possible "No pattern to Set exception"

                                        if (item.RecurrencePattern != null)
                                            item.RecurrencePattern.Clear();
                                    }
                                    else
                                    {
                                        // DURATION
                                        // The data that we actually receive back from Google appears to be some kind of hybrid.
                                        // Rest of the recurrence info looks like it belongs to RFC2445, but the duraion info seems
                                        // it belongs to RFC2244.
                                        // This is why we read "DTEND;TZID=Europe/Rome:20070529T153000" instead of "DURATION:PT23400S"

                                        try
                                        {
                                            // Expects DTSTART on the first line, then a DTEND line
                                            // directly before the RRULE line, each ending in
                                            // "\r\n". Any other layout makes a Substring or a
                                            // parse throw, and the catch below clears the pattern.
                                            string Value = entry.Recurrence.Value;
                                            string SearchText = "RRULE:";
                                            string SearchEndText = "\r\n";
                                            // Points just past "RRULE:", at the start of the rule
                                            // text.
                                            int RRULEpos = Value.IndexOf(SearchText) + SearchText.Length;
                                            String Date_START = Value.Substring(0, Value.IndexOf("\r\n")); // search for the end of the 1st line
                                            // Runs from "DTEND;" up to two characters before
                                            // "RRULE:", so the "\r\n" that ends the DTEND line is
                                            // left out.
                                            String Date_END = Value.Substring(Value.IndexOf("DTEND;"), Value.IndexOf("RRULE:") - 2 - Value.IndexOf("DTEND;")); // search for the end of the line containing DTEND;
                                            // Only the text after the last ':' is parsed, so the
                                            // TZID part of the line is ignored.
                                            String Date_START_Value = Date_START.Substring(Date_START.LastIndexOf(":") + 1); // + 1 = skip :
                                            String Date_END_Value = Date_END.Substring(Date_END.LastIndexOf(":") + 1); // + 1 = skip :
                                            // Accepts the standard "r", "s" and "u" patterns plus
                                            // a bare date and the basic date-time form; with
                                            // AdjustToUniversal, values carrying a zone marker are
                                            // converted to UTC.
                                            string[] sFormats = new string[] { "r", "s", "u", "yyyyMMdd", "yyyyMMddTHHmmss" };
                                            item.Start = DateTime.ParseExact(Date_START_Value, sFormats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal);
                                            item.End = DateTime.ParseExact(Date_END_Value, sFormats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal);
                                            // An entry without Times starts at its DTSTART.
                                            if (entry.Times == null || entry.Times.Count == 0)
                                                Start = item.Start;
                                            // The duration is the difference between the parsed
                                            // DTEND and DTSTART.
                                            item.Duration = item.End.Subtract(item.Start);

                                            if (RRULEpos >= 0)
                                            {
                                                // Narrows Value to the rule body up to the next
                                                // "\r\n". For example,
                                                // "FREQ=WEEKLY;INTERVAL=2;BYDAY=MO,WE" splits into
                                                // three parts on ';'.
                                                Value = Value.Substring(RRULEpos, Value.IndexOf(SearchEndText, RRULEpos) - RRULEpos);

                                                string[] lines = Value.Split(';');
                                                // Stays true unless an UNTIL part is found; it
                                                // decides whether the series is marked as having no
                                                // end.
                                                bool updateStartDate = true;

                                                string[] aDays;
                                                foreach (string line in lines)
                                                {
                                                    // A part without '=' makes [1] throw
                                                    // IndexOutOfRangeException, which the catch below
                                                    // turns into a cleared pattern.
                                                    string setting = line.Split('=')[0];
                                                    string value = line.Split('=')[1];

                                                    // Keys are compared without regard to case, and keys
                                                    // that have no case here are skipped.
                                                    switch (setting.ToUpper())
                                                    {
                                                        case "WKST":
                                                            //This means the start of the work week. I found no hope
                                                            //of hooking this value to Pocket Outlook
                                                            break;
                                                        case "FREQ":
                                                            // A FREQ value not listed here leaves the recurrence
                                                            // type as it was.
                                                            switch (value.ToUpper())
                                                            {
                                                                case "DAILY":
                                                                    item.RecurrencePattern.RecurrenceType = RecurrenceType.Daily;
                                                                    break;
                                                                case "WEEKLY":
                                                                    item.RecurrencePattern.RecurrenceType = RecurrenceType.Weekly;
                                                                    break;
                                                                case "MONTHLY":
                                                                    item.RecurrencePattern.RecurrenceType = RecurrenceType.Monthly;
                                                                    // The day comes from the local Start taken from
                                                                    // entry.Times, or from DTSTART when it has none.
                                                                    item.RecurrencePattern.DayOfMonth = Start.Day;
                                                                    break;
                                                                case "YEARLY":
                                                                    item.RecurrencePattern.RecurrenceType = RecurrenceType.Yearly;
                                                                    // A yearly series takes its day and month from
                                                                    // Start, which is the local start from Times, or
                                                                    // DTSTART when the entry has no Times.
                                                                    item.RecurrencePattern.DayOfMonth = Start.Day;
                                                                    // Maps the month numbers 1 to 12 onto the Pocket
                                                                    // Outlook Month values one by one.
                                                                    switch (Start.Month)
                                                                    {
                                                                        case 1:
                                                                            item.RecurrencePattern.MonthOfYear = Microsoft.WindowsMobile.PocketOutlook.Month.January;
                                                                            break;
                                                                        case 2:
                                                                            item.RecurrencePattern.MonthOfYear = Microsoft.WindowsMobile.PocketOutlook.Month.February;
                                                                            break;
                                                                        case 3:
                                                                            item.RecurrencePattern.MonthOfYear = Microsoft.WindowsMobile.PocketOutlook.Month.March;
                                                                            break;
                                                                        case 4:
                                                                            item.RecurrencePattern.MonthOfYear = Microsoft.WindowsMobile.PocketOutlook.Month.April;
                                                                            break;
                                                                        case 5:
                                                                            item.RecurrencePattern.MonthOfYear = Microsoft.WindowsMobile.PocketOutlook.Month.May;
                                                                            break;
                                                                        case 6:
                                                                            item.RecurrencePattern.MonthOfYear = Microsoft.WindowsMobile.PocketOutlook.Month.June;
                                                                            break;
                                                                        case 7:
                                                                            item.RecurrencePattern.MonthOfYear = Microsoft.WindowsMobile.PocketOutlook.Month.July;
                                                                            break;
                                                                        case 8:
                                                                            item.RecurrencePattern.MonthOfYear = Microsoft.WindowsMobile.PocketOutlook.Month.August;
                                                                            break;
                                                                        case 9:
                                                                            item.RecurrencePattern.MonthOfYear = Microsoft.WindowsMobile.PocketOutlook.Month.September;
                                                                            break;
                                                                        case 10:
                                                                            item.RecurrencePattern.MonthOfYear = Microsoft.WindowsMobile.PocketOutlook.Month.October;
                                                                            break;
                                                                        case 11:
                                                                            item.RecurrencePattern.MonthOfYear = Microsoft.WindowsMobile.PocketOutlook.Month.November;
                                                                            break;
                                                                        case 12:
                                                                            item.RecurrencePattern.MonthOfYear = Microsoft.WindowsMobile.PocketOutlook.Month.December;
                                                                            break;
                                                                    }
                                                                    break;
                                                            }
                                                            break;
                                                        case "BYDAY":
                                                            aDays = value.Split(',');
                                                            // Google's days replace the item's old ones.
                                                            item.RecurrencePattern.DaysOfWeekMask = 0;
                                                            foreach (string day in aDays)
                                                            {
                                                                // A numbered day, "2TU" for the second Tuesday,
                                                                // is "TU" with BYSETPOS=2.
                                                                string code = day.TrimStart('+', '-', '0', '1', '2', '3', '4', '5', '6', '7', '8', '9');
                                                                // Only the leading sign and digits are passed on.
                                                                // For example, "-1FR" gives the code "FR" and the
                                                                // instance "-1".
                                                                if (code.Length < day.Length)
                                                                    GMobileSync.SetRecurrenceInstance(item.RecurrencePattern, day.Substring(0, day.Length - code.Length));
                                                                switch (code.ToUpper())
                                                                {
                                                                    case "SU":
                                                                        // Days accumulate in the mask, so "MO,WE" gives
                                                                        // Monday | Wednesday.
                                                                        item.RecurrencePattern.DaysOfWeekMask |=
                                                                            DaysOfWeek.Sunday;
                                                                        break;
                                                                    case "MO":
                                                                        item.RecurrencePattern.DaysOfWeekMask |=
                                                                            DaysOfWeek.Monday;
                                                                        break;
                                                                    case "TU":
                                                                        item.RecurrencePattern.DaysOfWeekMask |=
                                                                            DaysOfWeek.Tuesday;
                                                                        break;
                                                                    case "WE":
                                                                        item.RecurrencePattern.DaysOfWeekMask |=
                                                                            DaysOfWeek.Wednesday;
                                                                        break;
                                                                    case "TH":
                                                                        item.RecurrencePattern.DaysOfWeekMask |=
                                                                            DaysOfWeek.Thursday;
                                                                        break;
                                                                    case "FR":
                                                                        item.RecurrencePattern.DaysOfWeekMask |=
                                                                            DaysOfWeek.Friday;
                                                                        break;
                                                                    case "SA":
                                                                        item.RecurrencePattern.DaysOfWeekMask |=
                                                                            DaysOfWeek.Saturday;
                                                                        break;
                                                                }
                                                            }
                                                            break;
                                                        case "BYSETPOS":
                                                            // Same setter as the numbered BYDAY prefix, so
                                                            // whichever of the two comes later in the rule sets
                                                            // the instance.
                                                            GMobileSync.SetRecurrenceInstance(item.RecurrencePattern, value);
                                                            break;
                                                        case "INTERVAL":
                                                            // A value that is not numeric throws here, and the
                                                            // catch clears the pattern.
                                                            item.RecurrencePattern.Interval = Convert.ToInt32(value);
                                                            break;
                                                        case "UNTIL":
                                                            // Only the first eight characters, the date, are
                                                            // read, so any time part of UNTIL is dropped. The
                                                            // pattern runs from Start through that date.
                                                            DateTime RecurEnd = DateTime.ParseExact(value.Substring(0, 8), "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                                                            item.RecurrencePattern.PatternStartDate = Start;
                                                            item.RecurrencePattern.PatternEndDate = RecurEnd;
                                                            updateStartDate = false;
                                                            break;
                                                    }
                                                }

                                                if (updateStartDate)
                                                {
                                                    // A rule without UNTIL is marked as having no end
                                                    // date.
                                                    item.RecurrencePattern.NoEndDate = true;
                                                }
                                            }
                                        }
                                        catch
                                        {
                                            // Any parse or mapping failure leaves the appointment
                                            // without recurrence, keeping whatever start and end
                                            // had been set by that point.
                                            item.RecurrencePattern.Clear();
                                        }
                                    }

                                    // A Google reminder turns on all four device alerts, with the
                                    // same lead time in minutes.
                                    if (entry.Reminder != null)
                                    {
                                        item.ReminderSet = true;
                                        item.ReminderDialog = true;
                                        item.ReminderLed = true;
                                        item.ReminderSound = true;
                                        item.ReminderMinutesBeforeStart = entry.Reminder.Minutes;
                                    }

                                    // Save the custom properties
                                    GMobileSync.SetCustomProperty(
                                        ref item, "GmsWritten", true,
                                        true, typeof(bool));

                                    // GmsSelfUri lets SynchronizeLocalToGoogle find this entry
                                    // again when the appointment is edited on the device.
                                    GMobileSync.SetCustomProperty(ref item,
                                        "GmsSelfUri", entry.SelfUri.ToString(),
                                        true, typeof(string));

                                    string gChecksum = string.Empty;
                                    // Creates an empty Google checksum on first write, so the read
                                    // below always finds the property.
                                    if (GMobileSync.GetCustomProperty(
                                        item, "GmsGoogleChecksum") == null)
                                        GMobileSync.SetCustomProperty(ref item,
                                            "GmsGoogleChecksum", string.Empty,
                                            true, typeof(string));

                                    try
                                    {
                                        // At this point the item holds Google's current values. A
                                        // mismatch with the checksum stored at the last write
                                        // means Google changed the event; any failure is ignored
                                        // and leaves changedOnGoogle false.
                                        gChecksum = GMobileSync.GetCustomProperty(
                                            item, "GmsGoogleChecksum") as string;
                                        changedOnGoogle =
                                            !
                                            GMobileSync.CompareChecksumEquality(
                                                item, gChecksum);
                                    }
                                    catch (Exception) { }

                                    // Both checksums are regenerated only after every field and
                                    // tag has been set, so they describe the item exactly as
                                    // written now.
                                    GMobileSync.SetCustomProperty(ref item,
                                        "GmsGoogleChecksum",
                                        GMobileSync.GenerateChecksum(item),
                                        true, typeof(string));
                                    GMobileSync.SetCustomProperty(ref item,
                                        "GmsLocalChecksum",
                                        GMobileSync.GenerateChecksum(item),
                                        true, typeof(string));
                                    // Save the appointment
                                    if (!string.IsNullOrEmpty(existingEvent))
                                    {
                                        // The update is saved when Google changed, or when neither
                                        // side changed. It is skipped only when the device alone
                                        // changed; then the stored local checksum still differs
                                        // and SynchronizeLocalToGoogle later sends that edit. When
                                        // both sides changed, Google's version wins.
                                        if (changedOnGoogle ||
                                            (!changedOnGoogle &&
                                                !changedOnOutlook))
                                            item.Update();
                                    }
                                    else
                                        if (!deleted)
                                            _outlook.Appointments.Items.Add(item);

                                    // update newSynchronizedEvents
                                    newSynchronizedEvents.Add(
                                        string.Format("{0},{1}",
                                        item.ItemId.ToString(),
                                        entry.Id.AbsoluteUri));

                                    // After 3 of 8 entries the text becomes "Saving 4 of 8
                                    // events..."; after the last entry it keeps the previous text.
                                    _processedEvents++;

                                    if (_processedEvents < _totalEvents)
                                        _statusText = string.Format(
                                            "Saving {0} of {1} events...",
                                            (_processedEvents + 1),
                                            _totalEvents.ToString());

                                    this.Invoke(new EventHandler(
                                        StatusText_Update));
                                }
                                else
                                {
                                    // merge the previous synchronized list with this one
                                    _wasCancelled = true;
                                    // Reached once for every entry left after a cancel, each time
                                    // replacing newSynchronizedEvents with the result of the
                                    // merge.
                                    _statusText = "Cancelling...";
                                    this.Invoke(new EventHandler(StatusText_Update));
                                    newSynchronizedEvents = _gMobileSync.MergeSynchronizationList(newSynchronizedEvents);
                                }
                            }
                        }
                        else    // http connection error
                            MessageBox.Show("An error occurred while getting" +
                                " events from Google Calendar. Please make " +
                                "sure your Google Account credentials are " +
                                "correct. (Your network connection seems to " +
                                "be fine.)", "Error", MessageBoxButtons.OK,
                                MessageBoxIcon.Exclamation,
                                MessageBoxDefaultButton.Button1);

                        // The pairs gathered in this pass replace the stored list and are saved to
                        // disk before any Google deletions are tried.
                        _gMobileSync.SynchronizedEvents = newSynchronizedEvents;
                        _gMobileSync.Save();

                        _statusText = "Removing deleted events from Google...";
                        this.Invoke(new EventHandler(StatusText_Update));

                        // Each queued entry is deleted from Google on its own, and a failure is
                        // ignored so the remaining deletions still run.
                        foreach (EventEntry entry in deletedEvents)
                        {
                            _statusText = string.Format("Removing {0} from Google...",
                                entry.Title.Text);
                            this.Invoke(new EventHandler(StatusText_Update));
                            try
                            {
                                entry.Delete();
                            }
                            catch (Exception)
                            { }
                        }

                        _statusText = "Looking for local changes...";
                        this.Invoke(new EventHandler(StatusText_Update));
                        // Gets the downloaded entries, which may be null; in that case only
                        // appointments never written are sent.
                        SynchronizeLocalToGoogle(entries);

                        _gMobileSync.LastSyncDateTime = DateTime.Now;
                        // Ends the while loop after this one pass.
                        _runThread = false;

                        _statusText = (_wasCancelled) ? "Synchronization cancelled." : "Synchronization complete!";
                        this.Invoke(new EventHandler(StatusText_Update));
                    }
                    else
                        MessageBox.Show("An error occurred while reading the " +
                            "settings file. A synchronization cannot be " +
                            "started.", "Error", MessageBoxButtons.OK,
                            MessageBoxIcon.Exclamation,
                            MessageBoxDefaultButton.Button1);
                }
            }
            catch (Google.GData.Client.GDataRequestException ex)
            {
                // The Google client's failures are told apart by comparing message text without
                // regard to case; a name-resolution failure in the inner exception is reported as
                // missing network.
                if (ex.InnerException != null &&
                        ex.InnerException.Message.ToLower().Equals(
                        "The remote name could not be resolved".ToLower()))
                {
                    MessageBox.Show("No network connection was detected. " +
                        "You must have access to the internet in order " +
                        "to use GMobileSync.", "Network Error",
                            MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
                            MessageBoxDefaultButton.Button1);

                    _statusText = "No network connection detected.";
                    this.Invoke(new EventHandler(StatusText_Update));
                }
                else if (ex.Message.ToLower().Equals(
                    "Execution of authentication request failed".ToLower()))
                {
                    MessageBox.Show("Your credentials are incorrect. " +
                        "Please check your Google Account username " +
                        "and password.", "Network Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
                        MessageBoxDefaultButton.Button1);

                    _statusText = "Your credentials are incorrect.";
                    this.Invoke(new EventHandler(StatusText_Update));
                }
                else
                {
                    MessageBox.Show(
                        "Please report this error: " +
                        ex.Message, "Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
                        MessageBoxDefaultButton.Button1);

                    _statusText = "An error occurred.";
                    this.Invoke(new EventHandler(
                        StatusText_Update));
                }
            }
            catch (Exception ex)
            {
                // Any other failure, including one from the recurrence or local pass, is shown
                // with its message and ends the pass.
                MessageBox.Show(
                    "Please report this error: " +
                    ex.Message, "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
                    MessageBoxDefaultButton.Button1);

                _statusText = "An error occurred.";
                this.Invoke(new EventHandler(
                    StatusText_Update));
            }
            finally
            {
                // Clears the flag and hands control back to the UI thread on every path, including
                // the early return when the user refuses to sync offline.
                _runThread = false;
                this.Invoke(new EventHandler(Synchronize_Complete));
            }
        }

        /// <summary>
        /// Sends the device's own changes to Google. An appointment made on the device with its
        /// start in the sync window is inserted and recorded, so the next download updates it
        /// instead of adding it again; a written one edited since the last sync (the download pass
        /// left that edit unsaved) updates its Google entry. Stops between appointments on a
        /// cancel.
        /// </summary>
        private void SynchronizeLocalToGoogle(ArrayList entries)
        {
            // The window only limits appointments created on the device. For example,
            // SyncPreviousDays=7 and SyncFutureDays=30 accept starts from a week ago up to 30 days
            // ahead.
            DateTime windowStart = DateTime.Now.AddDays(-1 * _gMobileSync.SyncPreviousDays);
            DateTime windowEnd = DateTime.Now.AddDays(_gMobileSync.SyncFutureDays);

            // The items are copied into a list first, so their count is known for the "Checking
            // local event" progress text.
            ArrayList appointments = new ArrayList();
            foreach (Appointment appointment in _outlook.Appointments.Items)
                appointments.Add(appointment);

            _processedEvents = 0;
            _totalEvents = appointments.Count;

            foreach (Appointment listed in appointments)
            {
                // Cancellation is checked before each appointment; any appointments already sent
                // stay sent.
                if (!_runThread)
                {
                    _wasCancelled = true;
                    break;
                }

                _statusText = string.Format("Checking local event {0} of {1}...",
                    (_processedEvents + 1), _totalEvents.ToString());
                this.Invoke(new EventHandler(StatusText_Update));

                Appointment appointment = listed;
                EventEntry entry = null;
                // An appointment that was never tagged GmsWritten was created on the device. It
                // has no local checksum, so only the window test decides whether it is sent.
                bool isNew = GMobileSync.GetCustomProperty(appointment, "GmsWritten") == null;
                string localChecksum = GMobileSync.GetCustomProperty(
                    appointment, "GmsLocalChecksum") as string;

                if (isNew)
                {
                    // A new appointment outside the window leaves entry null, and nothing is sent
                    // for it.
                    if (appointment.Start >= windowStart && appointment.Start <= windowEnd)
                        entry = _gMobileSync.CreateEvent(appointment.Subject,
                            _gMobileSync.Username, _gMobileSync.Username,
                            appointment.Start, appointment.End,
                            appointment.AllDayEvent, appointment.Location,
                            appointment.Body);
                }
                else if (entries != null && localChecksum != null &&
                    !GMobileSync.CompareChecksumEquality(appointment, localChecksum))
                {
                    // The appointment's stored URI is matched against the downloaded entries. If
                    // none matches, for example because the download failed or missed that entry,
                    // the edit is not sent.
                    string selfUri = GMobileSync.GetCustomProperty(
                        appointment, "GmsSelfUri") as string;
                    foreach (EventEntry downloaded in entries)
                        if (downloaded.SelfUri.ToString().Equals(selfUri))
                            entry = downloaded;

                    if (entry != null)
                    {
                        // The entry's times and locations are replaced by a single When and a
                        // single Where taken from the appointment.
                        entry.Title.Text = appointment.Subject;
                        entry.Content.Content = appointment.Body;

                        When eventTime = new When();
                        eventTime.StartTime = appointment.Start;
                        eventTime.EndTime = appointment.End;
                        eventTime.AllDay = appointment.AllDayEvent;
                        entry.Times.Clear();
                        entry.Times.Add(eventTime);

                        Where eventLocation = new Where();
                        eventLocation.ValueString = appointment.Location;
                        entry.Locations.Clear();
                        entry.Locations.Add(eventLocation);
                    }
                }

                if (entry != null)
                {
                    // The attendees go as participants, read back as recipients by the download.
                    entry.Participants.Clear();
                    // Participants are rebuilt from the appointment's recipients, name first and
                    // address second.
                    foreach (Recipient recipient in appointment.Recipients)
                    {
                        Who attendee = new Who();
                        attendee.ValueString = recipient.Name;
                        attendee.Email = recipient.Address;
                        entry.Participants.Add(attendee);
                    }

                    // Google's recurrence is dropped, then rebuilt from the appointment's pattern
                    // only when it recurs, using the timezone from the settings.
                    entry.Recurrence = null;
                    if (appointment.RecurrencePattern.RecurrenceType != RecurrenceType.NoRecurrence)
                    {
                        entry.Recurrence = new Recurrence();
                        entry.Recurrence.Value = GMobileSync.CreateRecurrenceRule(
                            appointment, _gMobileSync.Timezone);
                    }

                    if (isNew)
                    {
                        // The inserted entry comes back with its own SelfUri and Id. Recording the
                        // pair lets the next download update this appointment instead of adding a
                        // second copy.
                        entry = _gMobileSync.InsertEvent(entry);
                        GMobileSync.SetCustomProperty(ref appointment, "GmsWritten",
                            true, true, typeof(bool));
                        GMobileSync.SetCustomProperty(ref appointment, "GmsSelfUri",
                            entry.SelfUri.ToString(), true, typeof(string));
                        _gMobileSync.SynchronizedEvents.Add(string.Format("{0},{1}",
                            appointment.ItemId.ToString(), entry.Id.AbsoluteUri));
                    }
                    else
                        entry.Update();

                    // Both checksums now stand for what Google holds, as after a download.
                    GMobileSync.SetCustomProperty(ref appointment, "GmsGoogleChecksum",
                        GMobileSync.GenerateChecksum(appointment), true, typeof(string));
                    GMobileSync.SetCustomProperty(ref appointment, "GmsLocalChecksum",
                        GMobileSync.GenerateChecksum(appointment), true, typeof(string));
                    // Saves the new tags and checksums to the appointment, then saves the pair
                    // list after each sent appointment.
                    appointment.Update();
                    _gMobileSync.Save();
                }

                // Counted for every appointment, whether it was sent or skipped.
                _processedEvents++;
            }
        }

        /// <summary>
        /// Handler for _gMobileSync's DownloadProgressEvent. It copies the reported counts and text
        /// into the shared fields and updates the form through Invoke.
        /// </summary>
        private void UpdateStatusInfo(
            GMobileSync sender, string text, int processed, int total)
        {
            _processedEvents = processed;
            _totalEvents = total;
            _statusText = text;
            this.Invoke(new EventHandler(StatusText_Update));
        }

        protected override void Dispose(bool disposing)
        {
            // Only the designer's component container is disposed here; the Outlook session field
            // is not.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Designer layout: Sync sits on the top menu and every other command under Options. Cancel
        /// Sync starts disabled to match the idle state, and KeyPreview sends key presses to the
        /// form before its controls.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.mnuMain = new System.Windows.Forms.MainMenu();
            this.mnuSync = new System.Windows.Forms.MenuItem();
            this.mnuGMobileSync = new System.Windows.Forms.MenuItem();
            this.mnuCredentials = new System.Windows.Forms.MenuItem();
            this.mnuSettings = new System.Windows.Forms.MenuItem();
            this.mnuAbout = new System.Windows.Forms.MenuItem();
            this.mnuCancelSync = new System.Windows.Forms.MenuItem();
            this.mnuDelete = new System.Windows.Forms.MenuItem();
            this.mnuHide = new System.Windows.Forms.MenuItem();
            this.mnuExit = new System.Windows.Forms.MenuItem();
            this.lblLogo = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.lblStatus = new System.Windows.Forms.Label();
            this.lblBeta = new System.Windows.Forms.Label();
            this.lblBeta2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // mnuMain
            // 
            this.mnuMain.MenuItems.Add(this.mnuSync);
            this.mnuMain.MenuItems.Add(this.mnuGMobileSync);
            // 
            // mnuSync
            // 
            this.mnuSync.Text = "Sync";
            this.mnuSync.Click += new System.EventHandler(this.mnuSync_Click);
            // 
            // mnuGMobileSync
            // 
            this.mnuGMobileSync.MenuItems.Add(this.mnuCredentials);
            this.mnuGMobileSync.MenuItems.Add(this.mnuSettings);
            this.mnuGMobileSync.MenuItems.Add(this.mnuAbout);
            this.mnuGMobileSync.MenuItems.Add(this.mnuCancelSync);
            this.mnuGMobileSync.MenuItems.Add(this.mnuDelete);
            this.mnuGMobileSync.MenuItems.Add(this.mnuHide);
            this.mnuGMobileSync.MenuItems.Add(this.mnuExit);
            this.mnuGMobileSync.Text = "Options";
            // 
            // mnuCredentials
            // 
            this.mnuCredentials.Text = "Credentials...";
            this.mnuCredentials.Click += new System.EventHandler(this.mnuCredentials_Click);
            // 
            // mnuSettings
            // 
            this.mnuSettings.Text = "Settings...";
            this.mnuSettings.Click += new System.EventHandler(this.mnuSettings_Click);
            // 
            // mnuAbout
            // 
            this.mnuAbout.Text = "About";
            this.mnuAbout.Click += new System.EventHandler(this.mnuAbout_Click);
            // 
            // mnuCancelSync
            // 
            this.mnuCancelSync.Enabled = false;
            this.mnuCancelSync.Text = "Cancel Sync";
            this.mnuCancelSync.Click += new System.EventHandler(this.mnuCancelSync_Click);
            // 
            // mnuDelete
            // 
            this.mnuDelete.Text = "Delete Events";
            this.mnuDelete.Click += new System.EventHandler(this.mnuDelete_Click);
            // 
            // mnuHide
            // 
            this.mnuHide.Text = "Hide";
            this.mnuHide.Click += new System.EventHandler(this.mnuHide_Click);
            // 
            // mnuExit
            // 
            this.mnuExit.Text = "Exit";
            this.mnuExit.Click += new System.EventHandler(this.mnuExit_Click);
            // 
            // lblLogo
            // 
            this.lblLogo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblLogo.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold);
            this.lblLogo.ForeColor = System.Drawing.Color.SteelBlue;
            this.lblLogo.Location = new System.Drawing.Point(3, 17);
            this.lblLogo.Name = "lblLogo";
            this.lblLogo.Size = new System.Drawing.Size(170, 35);
            this.lblLogo.Text = "GMobileSync";
            this.lblLogo.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // progressBar
            // 
            this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar.Location = new System.Drawing.Point(3, 55);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(170, 22);
            // 
            // lblStatus
            // 
            this.lblStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.lblStatus.ForeColor = System.Drawing.Color.DarkGray;
            this.lblStatus.Location = new System.Drawing.Point(3, 80);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(170, 20);
            this.lblStatus.Text = "Ready";
            // 
            // lblBeta
            // 
            this.lblBeta.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblBeta.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.lblBeta.ForeColor = System.Drawing.Color.Red;
            this.lblBeta.Location = new System.Drawing.Point(3, 0);
            this.lblBeta.Name = "lblBeta";
            this.lblBeta.Size = new System.Drawing.Size(170, 17);
            this.lblBeta.Text = "* BETA SOFTWARE *";
            this.lblBeta.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblBeta2
            // 
            this.lblBeta2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblBeta2.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.lblBeta2.ForeColor = System.Drawing.Color.Red;
            this.lblBeta2.Location = new System.Drawing.Point(3, 100);
            this.lblBeta2.Name = "lblBeta2";
            this.lblBeta2.Size = new System.Drawing.Size(170, 17);
            this.lblBeta2.Text = "* FOR TESTING ONLY *";
            this.lblBeta2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(176, 180);
            this.Controls.Add(this.lblBeta2);
            this.Controls.Add(this.lblBeta);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.lblLogo);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Menu = this.mnuMain;
            this.Name = "frmMain";
            this.Text = "GMobileSync";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.frmMain_Closing);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmMain_KeyDown);
            this.ResumeLayout(false);

        }
    }
}
