/*
 * Drives the whole program as a user would. Each test starts a TestApp, and most also serve a fake
 * calendar through CalendarServer; the test then clicks menus, fills dialogs, answers message
 * boxes and checks the status line, the appointments on the device, the saved settings and the
 * entries the server holds. The device side is what Device reads back from the appointment store,
 * and the settings side is what GMobileSync.Load() reads from GMobileSync.DataFile. Tests change
 * both between runs to set up the next step, always calling SignIn before any sync and making
 * Settings edits before the run or dialog that should see them. app.Sync returns the text of each
 * message box the run showed, answered with the given button, so an empty result means the run
 * asked nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Google.GData.Calendar;
using Google.GData.Client;
using Microsoft.WindowsMobile.PocketOutlook;
using Xunit;

namespace ObraRo.Tests
{
    /// <summary>
    /// One test a job of the program, each from the program's start.
    /// </summary>
    public class JobTests : ProgramTest
    {
        /// <summary>
        /// Before any run the status reads Ready, and the top-level menu holds exactly Sync and
        /// Options in that order, so adding or reordering a top-level item breaks this test.
        /// </summary>
        [Fact]
        public void Start_OpensTheMainWindowReady()
        {
            using (TestApp app = new TestApp())
            {
                Assert.Equal("GMobileSync", app.Read(() => app.Main.Text));
                Assert.Equal("GMobileSync", app.Read(() => app.Main.Controls["lblLogo"].Text));
                Assert.Equal("Ready", app.Status);
                Assert.Equal(new[] { "Sync", "Options" }, app.Read(() => app.Main.Menu.MenuItems.Cast<MenuItem>().Select(item => item.Text).ToArray()));
                Assert.NotNull(app.Read(() => app.Main.Icon));
            }
        }

        [Fact]
        public void Sync_DownloadsEveryCalendarPageByPage()
        {
            // The weekly entry carries two where values, one guest, a 15-minute reminder and a
            // recurrence whose DTSTART, DTEND and RRULE lines end in CR LF; the checks below trace
            // each of these into one field of the device appointment.
            string weekly = "<gd:where valueString='Room 4'/><gd:where valueString='Floor 2'/>" +
                "<gd:who valueString='Ann Lee' email='ann@example.com'/><gd:reminder minutes='15'/>" +
                "<gd:recurrence>DTSTART;TZID=America/New_York:20260105T093000&#xD;\nDTEND;TZID=America/New_York:20260105T103000&#xD;\nRRULE:FREQ=WEEKLY;BYDAY=MO,WE;INTERVAL=1;WKST=SU&#xD;\n</gd:recurrence>";
            // The third argument of Event works as a day offset from today: Dentist at 2 is
            // expected at today plus 2 days, 09:00, for one hour. Too late, 40 days ahead, must
            // stay off the device, beyond the 30 future days the settings dialog shows when none
            // are saved.
            using (CalendarServer server = new CalendarServer(Data(Event("a", "Dentist", 2) + Event("b", "Team meeting", -1, weekly) +
                Event("c", "Too late", 40), Event("d", "Piano", 3)), 1))
            using (TestApp app = new TestApp())
            {
                SignIn(server);
                Assert.Empty(app.Sync());

                Assert.Equal("Synchronization complete!", app.Status);
                List<Appointment> device = Device;
                // Three of the four events arrive; they are sorted by subject because the order in
                // which the run saves them is not checked.
                Assert.Equal(new[] { "Dentist", "Piano", "Team meeting" }, device.Select(a => a.Subject).OrderBy(s => s));
                Appointment dentist = device.Single(a => a.Subject == "Dentist");
                Assert.Equal("About Dentist", dentist.Body);
                Assert.Equal(DateTime.Today.AddDays(2).AddHours(9), dentist.Start);
                Assert.Equal(TimeSpan.FromHours(1), dentist.Duration);
                // The sync tags each appointment it writes with custom properties: GmsWritten, the
                // entry's self address as GmsSelfUri, and a checksum that must equal
                // GenerateChecksum of the appointment as stored, so an untouched appointment
                // matches its recorded checksum.
                Assert.Equal(true, GMobileSync.GetCustomProperty(dentist, "GmsWritten"));
                Assert.Equal("http://www.google.com/calendar/feeds/work/private/full/a", GMobileSync.GetCustomProperty(dentist, "GmsSelfUri"));
                Assert.Equal(GMobileSync.GenerateChecksum(dentist), GMobileSync.GetCustomProperty(dentist, "GmsLocalChecksum"));

                Appointment meeting = device.Single(a => a.Subject == "Team meeting");
                // Both where values are joined with a comma and a space into Location, and the
                // single who value becomes the only recipient, with its name and email.
                Assert.Equal("Room 4, Floor 2", meeting.Location);
                Assert.Equal("Ann Lee", meeting.Recipients.Single().Name);
                Assert.Equal("ann@example.com", meeting.Recipients.Single().Address);
                Assert.True(meeting.ReminderSet);
                Assert.Equal(15, meeting.ReminderMinutesBeforeStart);
                // BYDAY=MO,WE maps to the Monday and Wednesday flags, 2 | 8 = 10. The start comes
                // from the DTSTART wall-clock time, 09:30 on its date, not from the event's day
                // offset of -1.
                Assert.Equal(RecurrenceType.Weekly, meeting.RecurrencePattern.RecurrenceType);
                Assert.Equal(DaysOfWeek.Monday | DaysOfWeek.Wednesday, meeting.RecurrencePattern.DaysOfWeekMask);
                Assert.Equal(new DateTime(2026, 1, 5, 9, 30, 0), meeting.Start);

                // Each synchronized-events entry joins the device item id and the Google address
                // with a comma; three saved appointments give three entries, and the skipped event
                // gets none.
                Assert.Contains(dentist.ItemId + ",http://www.google.com/calendar/feeds/work/private/full/a", GMobileSync.Load().SynchronizedEvents.Cast<string>());
                Assert.Equal(3, GMobileSync.Load().SynchronizedEvents.Count);
            }
        }

        [Fact]
        public void Credentials_SavesWhatTheNextSyncSignsInWith()
        {
            using (CalendarServer server = new CalendarServer(Data(Event("a", "Dentist", 1))))
            using (TestApp app = new TestApp())
            {
                // SignIn with a second argument saves that password, so the dialog opens with the
                // saved username, and the later sync can only pass once the dialog has replaced
                // the wrong password.
                SignIn(server, "wrong");
                app.Click("Credentials...");
                frmCredentials dialog = TestApp.WaitLoaded<frmCredentials>("txtUsername");
                Assert.Equal("demo@example.com", dialog.Invoke(new Func<string>(() => dialog.Controls["txtUsername"].Text)));

                // A username of a single space is refused the same as an empty one.
                TestApp.Set(dialog, "txtUsername", " ");
                TestApp.Press(dialog, "Save");
                Assert.Equal("Please enter your Google Account username", TestApp.Answer("OK"));
                TestApp.Set(dialog, "txtUsername", "demo@example.com");
                TestApp.Set(dialog, "txtPassword", "");
                TestApp.Press(dialog, "Save");
                Assert.Equal("Please enter your Google Account password", TestApp.Answer("OK"));
                // Both refused saves left the stored password as it was, so nothing is written
                // until every field passes.
                Assert.Equal("wrong", GMobileSync.Load().Password);

                TestApp.Set(dialog, "txtPassword", "demo");
                TestApp.Press(dialog, "Save");
                TestApp.WaitClosed(dialog);
                Assert.Equal("demo", GMobileSync.Load().Password);
                // This only proves the password does not appear as bare element text in the data
                // file; Load still gives it back as demo.
                Assert.DoesNotContain(">demo<", File.ReadAllText(GMobileSync.DataFile));
                // The sync now runs with the password saved by the dialog and shows no message.
                Assert.Empty(app.Sync());
                Assert.Equal("Synchronization complete!", app.Status);
                Assert.Single(Device);
            }
        }

        [Fact]
        public void Settings_LoadFromAndSaveToTheSettingsFile()
        {
            // These values are written to the settings file before the program starts, so the
            // dialog must show them when it opens.
            Settings(settings =>
            {
                settings.Timezone = "Europe/Rome";
                settings.SyncPreviousDays = 3;
                settings.IsByassNetworkTest = true;
                settings.UseProxy = true;
                settings.ProxyServer = "127.0.0.1";
                settings.ProxyPort = 8080;
            });
            using (TestApp app = new TestApp())
            {
                app.Click("Settings...");
                frmSettings dialog = TestApp.WaitLoaded<frmSettings>("txtProxyPort");
                Func<string, string> text = name => (string)dialog.Invoke(new Func<string>(() => dialog.Controls[name].Text));
                // Future days was never set, so 30 is the count the dialog shows when the file
                // holds none.
                Assert.Equal(new[] { "Europe/Rome", "3", "30", "127.0.0.1", "8080" },
                    new[] { "cboTimezone", "cboSyncPreviousDays", "cboSyncFutureDays", "txtProxyServer", "txtProxyPort" }.Select(text));
                Assert.True((bool)dialog.Invoke(new Func<bool>(() => ((CheckBox)dialog.Controls["chkByassNetworkTest"]).Checked)));

                // Only the timezone, future days, port and exit checkbox change; the reload below
                // checks that previous days and the network-test box kept their loaded values.
                TestApp.Set(dialog, "cboTimezone", "Asia/Tokyo");
                TestApp.Set(dialog, "cboSyncFutureDays", "60");
                TestApp.Set(dialog, "txtProxyPort", "3128");
                dialog.Invoke(new MethodInvoker(() => ((CheckBox)dialog.Controls["chkExitOnComplete"]).Checked = true));
                TestApp.Press(dialog, "Save");
                TestApp.WaitClosed(dialog);
            }
            GMobileSync saved = GMobileSync.Load();
            Assert.Equal("Asia/Tokyo", saved.Timezone);
            Assert.Equal(3, saved.SyncPreviousDays);
            Assert.Equal(60, saved.SyncFutureDays);
            Assert.True(saved.ExitOnSyncComplete);
            Assert.True(saved.IsByassNetworkTest);
            Assert.Equal(3128, saved.ProxyPort);
        }

        [Fact]
        public void Settings_RefuseAnEmptyDayCountProxyAddressOrANonNumericPort()
        {
            using (TestApp app = new TestApp())
            {
                app.Click("Settings...");
                frmSettings dialog = TestApp.WaitLoaded<frmSettings>("txtProxyPort");
                dialog.Invoke(new MethodInvoker(() => ((CheckBox)dialog.Controls["cbUseProxy"]).Checked = true));
                // Each case gives a field, a refused value, a valid value to restore and the
                // expected message. Restoring before the next case keeps only one field wrong per
                // save, so each message can come only from that field.
                string[][] cases =
                {
                    new[] { "cboSyncPreviousDays", "", "3", "Please select the number of previous days to sync" },
                    new[] { "cboSyncFutureDays", "", "30", "Please select the number of future days to sync" },
                    new[] { "txtProxyServer", " ", "127.0.0.1", "Please enter your proxy address" },
                    new[] { "txtProxyPort", "80a", "80", "Please enter your proxy port. It should be a number" },
                };
                foreach (string[] refused in cases)
                {
                    TestApp.Set(dialog, refused[0], refused[1]);
                    TestApp.Press(dialog, "Save");
                    // Answer clicks the named button on the open message box, and its text must
                    // match the case's message.
                    Assert.Equal(refused[3], TestApp.Answer("OK"));
                    TestApp.Set(dialog, refused[0], refused[2]);
                }
                // After four refused saves the data file still does not exist, so a refused save
                // writes nothing.
                Assert.False(File.Exists(GMobileSync.DataFile));
                TestApp.Press(dialog, "Save");
                TestApp.WaitClosed(dialog);
                // The last restored port, 80, is what the accepted save writes.
                Assert.Equal(80, GMobileSync.Load().ProxyPort);
            }
        }

        [Fact]
        public void About_ShowsTheNameAndVersionAndCloses()
        {
            using (TestApp app = new TestApp())
            {
                app.Click("About");
                frmAbout dialog = TestApp.WaitForm<frmAbout>();
                Assert.Equal("GMobileSync", dialog.Invoke(new Func<string>(() => dialog.Controls["lblName"].Text)));
                Assert.Equal("Version 1.3.0", dialog.Invoke(new Func<string>(() => dialog.Controls["lblVersion"].Text)));
                // OK is the way out of the dialog, and the test waits for it to close.
                TestApp.Press(dialog, "OK");
                TestApp.WaitClosed(dialog);
            }
        }

        [Fact]
        public void NetworkTest_PassesThroughTheProxyAndNoStopsTheRunWithout()
        {
            using (CalendarServer server = new CalendarServer(Data(Event("a", "Dentist", 1))))
            using (TestApp app = new TestApp())
            {
                // The first run succeeds with the settings SignIn left, so the later failure comes
                // from turning the proxy off alone.
                SignIn(server);
                Assert.Empty(app.Sync());
                Assert.Single(Device);

                // Removing the Store file takes away the first run's appointment, so an empty
                // Device afterwards shows the second run saved nothing.
                File.Delete(Store);
                Settings(settings => settings.UseProxy = false);
                // With the proxy off, the network test fails and asks whether to go on; answering
                // No ends the run with the status below.
                List<string> asked = app.Sync("No");
                Assert.StartsWith("No network connection was detected. Internet access is required.", asked.Single());
                Assert.Equal("No network connection detected.", app.Status);
                Assert.Empty(Device);
            }
        }

        [Fact]
        public void SyncErrors_TellWrongCredentialsAndNoServerApart()
        {
            using (CalendarServer server = new CalendarServer(Data(Event("a", "Dentist", 1))))
            using (TestApp app = new TestApp())
            {
                // A wrong password gets its own message and status, distinct from the no-network
                // ones further down.
                SignIn(server, "wrong");
                Assert.StartsWith("Your credentials are incorrect.", app.Sync("OK").Single());
                Assert.Equal("Your credentials are incorrect.", app.Status);

                // No proxy: the calendar server's own name can't be resolved from here.
                Settings(settings =>
                {
                    settings.UseProxy = false;
                    settings.IsByassNetworkTest = true;
                });
                // Bypassing the network test lets the run reach the server request itself. Its
                // failure there gives a second no-network message, answered with OK, unlike the
                // yes/no question from the network test in the test above.
                Assert.StartsWith("No network connection was detected. You must have access", app.Sync("OK").Single());
                Assert.Equal("No network connection detected.", app.Status);
                // After a failed run the menu is back to its idle state: Settings... is enabled
                // and Cancel Sync is disabled.
                Assert.True(app.Read(() => app.Menu("Settings...").Enabled && !app.Menu("Cancel Sync").Enabled));
                Assert.Empty(Device);
            }
        }

        [Fact]
        public void Sync_DeletesFromGoogleWhatWasRemovedOnTheDevice()
        {
            using (CalendarServer server = new CalendarServer(Data(Event("a", "Dentist", 1) + Event("b", "Gym", 2))))
            using (TestApp app = new TestApp())
            {
                SignIn(server);
                // The first run downloads both events; Gym is then deleted on the device only.
                app.Sync();
                Device.Single(a => a.Subject == "Gym").Delete();

                // The second run finds Gym missing from the device and deletes it on the server.
                app.Sync();
                Assert.Equal(new[] { "Dentist" }, server.Titles);
                // A third run must not bring Gym back, since the server no longer has it.
                app.Sync();
                Assert.Equal(new[] { "Dentist" }, Device.Select(a => a.Subject));
            }
        }

        [Fact]
        public void Sync_SendsDeviceAppointmentsAndEditsToGoogle()
        {
            using (CalendarServer server = new CalendarServer(Data("")))
            using (TestApp app = new TestApp())
            {
                SignIn(server);
                // Three device-only appointments are added: Lunch, weekly with a guest; Club,
                // monthly on Thursday with Instance 5; and Next year.
                Appointment lunch = new Appointment();
                lunch.Subject = "Lunch";
                lunch.Location = "Cafe";
                lunch.Start = DateTime.Today.AddDays(1).AddHours(12);
                lunch.End = lunch.Start.AddHours(1);
                lunch.RecurrencePattern.RecurrenceType = RecurrenceType.Weekly;
                lunch.RecurrencePattern.DaysOfWeekMask = DaysOfWeek.Tuesday;
                lunch.Recipients.Add(new Recipient("Kim Park", "kim@mail.test"));
                new OutlookSession().Appointments.Items.Add(lunch);
                Appointment club = new Appointment();
                club.Subject = "Club";
                club.Start = club.End = DateTime.Today.AddDays(2).AddHours(19);
                club.RecurrencePattern.RecurrenceType = RecurrenceType.MonthByNumber;
                club.RecurrencePattern.DaysOfWeekMask = DaysOfWeek.Thursday;
                club.RecurrencePattern.Instance = 5;
                new OutlookSession().Appointments.Items.Add(club);
                // Next year lies 300 days ahead, beyond the sync window, so it stays on the device
                // and is never sent.
                Appointment outside = new Appointment();
                outside.Subject = "Next year";
                outside.Start = outside.End = DateTime.Today.AddDays(300);
                new OutlookSession().Appointments.Items.Add(outside);

                app.Sync();
                // Only Club and Lunch reach the server.
                Assert.Equal(new[] { "Club", "Lunch" }, server.Titles);
                System.Xml.Linq.XNamespace gd = "http://schemas.google.com/g/2005";
                Func<string, System.Xml.Linq.XElement> sentAs = title => server.Entries.Single(e => (string)e.Element(CalendarServer.Atom + "title") == title);
                // Instance 5 is sent as BYDAY=TH with BYSETPOS=-1, the last Thursday of the month,
                // and it reads back as 5 after the next run.
                Assert.Contains("\r\nRRULE:FREQ=MONTHLY;BYDAY=TH;BYSETPOS=-1;INTERVAL=1;WKST=", (string)sentAs("Club").Element(gd + "recurrence"));
                string rule = (string)sentAs("Lunch").Element(gd + "recurrence");
                // DTSTART is Lunch's start formatted as yyyyMMdd, followed by T120000 for 12:00,
                // in America/New_York, the zone these runs use; each rule line ends in CR LF.
                Assert.StartsWith(string.Format("DTSTART;TZID=America/New_York:{0:yyyyMMdd}T120000\r\n", lunch.Start), rule);
                Assert.Contains("\r\nRRULE:FREQ=WEEKLY;BYDAY=TU;INTERVAL=1;WKST=", rule);
                Assert.Equal("kim@mail.test", (string)sentAs("Lunch").Element(gd + "who").Attribute("email"));
                Appointment sent = Device.Single(a => a.Subject == "Lunch");
                // A sent appointment is marked and listed like a downloaded one, with its item id
                // paired with the new entry's Atom id.
                Assert.Equal(true, GMobileSync.GetCustomProperty(sent, "GmsWritten"));
                Assert.Contains(sent.ItemId + "," + (string)sentAs("Lunch").Element(CalendarServer.Atom + "id"), GMobileSync.Load().SynchronizedEvents.Cast<string>());

                // The second run must neither send nor download duplicates, and the guest and the
                // monthly pattern must survive the trip back to the device.
                app.Sync();
                Assert.Equal(new[] { "Club", "Lunch" }, server.Titles);
                Assert.Equal(new[] { "Club", "Lunch", "Next year" }, Device.Select(a => a.Subject).OrderBy(s => s));
                Assert.Equal("Kim Park", Device.Single(a => a.Subject == "Lunch").Recipients.Single().Name);
                RecurrencePattern nth = Device.Single(a => a.Subject == "Club").RecurrencePattern;
                Assert.Equal(new object[] { RecurrenceType.MonthByNumber, DaysOfWeek.Thursday, 5 }, new object[] { nth.RecurrenceType, nth.DaysOfWeekMask, nth.Instance });

                sent = Device.Single(a => a.Subject == "Lunch");
                // Editing the subject on the device and saving it with Update makes the next run
                // replace the Google entry rather than add one, and the guest is still sent only
                // once.
                sent.Subject = "Team lunch";
                sent.Update();
                app.Sync();
                Assert.Equal(new[] { "Club", "Team lunch" }, server.Titles);
                Assert.Single(sentAs("Team lunch").Elements(gd + "who"));
                Assert.Equal(new[] { "Club", "Next year", "Team lunch" }, Device.Select(a => a.Subject).OrderBy(s => s));
            }
        }

        [Fact]
        public void CancelSync_StopsAfterTheCurrentEntryAndMergesTheList()
        {
            // A hundred entries, each one day ahead, give the run enough work to be cancelled
            // partway through.
            string events = string.Concat(Enumerable.Range(0, 100).Select(i => Event("e" + i, "Event " + i, 1)));
            using (CalendarServer server = new CalendarServer(Data(events)))
            using (TestApp app = new TestApp())
            {
                SignIn(server);
                // This entry is in the list before the run, and the cancelled run must keep it:
                // the saved list merges it with the new entries instead of replacing it.
                Settings(settings => settings.SynchronizedEvents.Add("99,http://old"));
                app.Sync(() =>
                {
                    // Cancel is clicked once the status shows the saving stage.
                    Assert.True(SpinWait(() => app.Status.StartsWith("Saving ")));
                    app.Click("Cancel Sync");
                });

                Assert.Equal("Synchronization cancelled.", app.Status);
                int saved = Device.Count;
                // Cancelling stops after the current entry, so between none and 99 of the 100
                // appointments are saved.
                Assert.InRange(saved, 0, 99);
                List<string> list = GMobileSync.Load().SynchronizedEvents.Cast<string>().ToList();
                Assert.Contains("99,http://old", list);
                // The list holds the old entry plus one for each saved appointment.
                Assert.Equal(saved + 1, list.Count);

                // A cancel during the pass that sends the device's own appointments to Google.
                for (int i = 0; i < 50; i++)
                {
                    Appointment own = new Appointment();
                    own.Subject = "Own " + i;
                    own.Start = own.End = DateTime.Today.AddDays(1);
                    new OutlookSession().Appointments.Items.Add(own);
                }
                // The second cancel comes while device appointments are being checked for sending,
                // so fewer than all 50 reach the server.
                app.Sync(() =>
                {
                    Assert.True(SpinWait(() => app.Status.StartsWith("Checking local event")));
                    app.Click("Cancel Sync");
                });
                Assert.Equal("Synchronization cancelled.", app.Status);
                Assert.InRange(server.Titles.Count(title => title.StartsWith("Own")), 0, 49);
            }
        }

        [Fact]
        public void GoogleCalendarCalls_InsertEventsAndReadOneBackByItsAddress()
        {
            // No TestApp is started here; the test calls GMobileSync's calendar methods directly
            // on the loaded settings.
            using (CalendarServer server = new CalendarServer(Data("")))
            {
                SignIn(server);
                GMobileSync sync = GMobileSync.Load();
                DateTime start = DateTime.Today.AddDays(1).AddHours(9);
                // InsertEvent sends one entry, while CreateEvent only builds entries, which
                // InsertEvents then sends together. Piano is all-day, from midnight to the next
                // midnight.
                EventEntry dentist = sync.InsertEvent("Dentist", "Demo", "demo@example.com", start, start.AddHours(1), false, "Main St", "Checkup");
                EventEntry[] inserted = sync.InsertEvents(new[]
                {
                    sync.CreateEvent("Gym", "Demo", "demo@example.com", start, start.AddHours(2), false, "Club", ""),
                    sync.CreateEvent("Piano", "Demo", "demo@example.com", start.Date, start.Date.AddDays(1), true, "", ""),
                });
                Assert.Equal(new[] { "Dentist", "Gym", "Piano" }, server.Titles);
                Assert.Equal(new[] { "Gym", "Piano" }, inserted.Select(entry => entry.Title.Text));
                // The Id of each returned entry equals the Atom id the server stored, in insertion
                // order.
                Assert.Equal(server.Entries.Select(entry => (string)entry.Element(CalendarServer.Atom + "id")),
                    new[] { dentist }.Concat(inserted).Select(entry => entry.Id.AbsoluteUri));

                // GetEvent reads one entry back from its self address; an address with an x
                // appended names no entry and throws GDataRequestException.
                EventEntry read = sync.GetEvent(dentist.SelfUri.ToString());
                Assert.Equal(dentist.Id.AbsoluteUri, read.Id.AbsoluteUri);
                Assert.Equal("Dentist", read.Title.Text);
                Assert.Equal(start, read.Times.Single().StartTime);
                Assert.Throws<GDataRequestException>(() => sync.GetEvent(dentist.SelfUri + "x"));
            }
        }

        [Fact]
        public void DeleteEvents_RemovesOnlyWhatTheSyncWroteOnYes()
        {
            using (CalendarServer server = new CalendarServer(Data(Event("a", "Dentist", 1))))
            using (TestApp app = new TestApp())
            {
                SignIn(server);
                // Own lies 300 days ahead, outside the sync window, so the run does not send it
                // and it stays device-only.
                Appointment own = new Appointment();
                own.Subject = "Own";
                own.Start = own.End = DateTime.Today.AddDays(300);
                new OutlookSession().Appointments.Items.Add(own);
                app.Sync();

                app.Click("Delete Events");
                // Answering No keeps both appointments.
                TestApp.Answer("No");
                Assert.Equal(2, Device.Count);

                app.Click("Delete Events");
                // Answering Yes, then confirming with OK, removes only the downloaded Dentist and
                // empties the synchronized-events list.
                TestApp.Answer("Yes");
                TestApp.Answer("OK");
                Assert.Equal("Deleted all GMobileSync events!", app.Status);
                Assert.Equal(new[] { "Own" }, Device.Select(a => a.Subject));
                Assert.Empty(GMobileSync.Load().SynchronizedEvents);
            }
        }

        [Fact]
        public void Hide_HidesTheMainWindow()
        {
            using (TestApp app = new TestApp())
            {
                app.Click("Hide");
                // SpinWait gives the UI up to 30 seconds to hide the main window after the click.
                Assert.True(SpinWait(() => !app.Read(() => app.Main.Visible)));
            }
        }

        [Fact]
        public void Exit_EndsTheProgram()
        {
            using (TestApp app = new TestApp())
            {
                app.Click("Exit");
                // The UI thread ending within 30 seconds shows that the program's message loop has
                // stopped.
                Assert.True(app.UiThread.Join(30000));
            }
        }

        [Fact]
        public void ExitOnComplete_EndsTheProgramAfterTheRun()
        {
            using (CalendarServer server = new CalendarServer(Data(Event("a", "Dentist", 1))))
            using (TestApp app = new TestApp())
            {
                SignIn(server);
                Settings(settings => settings.ExitOnSyncComplete = true);
                // Sync is clicked directly rather than through app.Sync. The UI thread ending
                // within 60 seconds, with the appointment saved, shows the program exits after the
                // run and not before it.
                app.Click("Sync");
                Assert.True(app.UiThread.Join(60000));
                Assert.Single(Device);
            }
        }

        /// <summary>
        /// Polls the condition for up to 30000 ms and returns false on timeout, so a waiting
        /// Assert.True fails instead of hanging.
        /// </summary>
        private static bool SpinWait(Func<bool> condition)
        {
            return System.Threading.SpinWait.SpinUntil(condition, 30000);
        }
    }
}
