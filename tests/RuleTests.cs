/*
 * Tests GMobileSync's rules in two ways. Some call its helpers directly: the appointment checksum,
 * the recurrence text written for Google, the synchronized-event list, the earliest time of an
 * entry and settings loading. Others write an event feed into a CalendarServer, point the settings
 * at it through SignIn, run a Sync through TestApp and read the appointments on the device. The
 * ProgramTest constructor deletes the settings file and device store, so each test starts empty.
 * Two tests switch the culture to th-TH and restore it in a finally block so later tests do not
 * inherit it.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Google.GData.Calendar;
using Google.GData.Extensions;
using Microsoft.WindowsMobile.PocketOutlook;
using Xunit;

namespace ObraRo.Tests
{
    /// <summary>
    /// The rules the jobs rest on.
    /// </summary>
    public class RuleTests : ProgramTest
    {
        /// <summary>
        /// Each call returns a new appointment, so one case's changes never reach the next. The
        /// fixed 09:30 to 10:30 times on 2024-01-01 produce the DTSTART 20240101T093000 and
        /// DURATION PT3600S expected in AssertRules.
        /// </summary>
        private static Appointment Meeting()
        {
            Appointment appointment = new Appointment();
            appointment.Subject = "Review";
            appointment.Body = "Notes";
            appointment.Location = "Room 4";
            appointment.Start = new DateTime(2024, 1, 1, 9, 30, 0);
            appointment.End = new DateTime(2024, 1, 1, 10, 30, 0);
            appointment.Recipients.Add(new Recipient("Ann", "ann@example.com"));
            appointment.Recipients.Add(new Recipient("Bob", "bob@example.com"));
            return appointment;
        }

        [Fact]
        public void Checksum_CoversTheSyncedFieldsOnlyAndNotRecipientOrder()
        {
            string checksum = GMobileSync.GenerateChecksum(Meeting());
            // The pattern requires exactly 32 lowercase hex digits, with no braces or dashes.
            Assert.Matches("^[0-9a-f]{32}$", checksum);

            // Each action changes one synced field on its own copy. Remove(0) drops the first
            // recipient, so the recipient count counts toward the checksum.
            Action<Appointment>[] counted =
            {
                a => a.Subject = "Other", a => a.Body = "Other", a => a.Location = "Other",
                a => a.Start = a.Start.AddMinutes(1), a => a.End = a.End.AddDays(1),
                a => a.Recipients.Remove(0),
            };
            foreach (Action<Appointment> change in counted)
            {
                Appointment changed = Meeting();
                change(changed);
                Assert.False(GMobileSync.CompareChecksumEquality(changed, checksum));
            }

            // None of these changes may move the checksum. The reminder is not covered, a
            // 20-second shift keeps the start in the same minute (09:30:00 to 09:30:20), and
            // reversing the recipients shows their order is ignored.
            Appointment same = Meeting();
            same.ReminderMinutesBeforeStart = 30;
            same.Start = same.Start.AddSeconds(20);
            same.Recipients.Reverse();
            Assert.True(GMobileSync.CompareChecksumEquality(same, checksum));
        }

        [Fact]
        public void CreateRecurrenceRule_WritesWeeklyDaysAndIntervalAndYearlyWithoutInterval()
        {
            // The current culture is saved so the finally block can put it back even when an
            // assertion throws.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // Dates and day codes are written alike whatever the device's language and calendar.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("th-TH");
            try
            {
                AssertRules();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        private static void AssertRules()
        {
            Appointment weekly = Meeting();
            weekly.RecurrencePattern.RecurrenceType = RecurrenceType.Weekly;
            weekly.RecurrencePattern.DaysOfWeekMask = DaysOfWeek.Wednesday | DaysOfWeek.Monday;
            weekly.RecurrencePattern.Interval = 2;
            // The mask is set as Wednesday|Monday but is written MO,WE, in week order. Interval 2
            // is kept, and the one-hour meeting becomes 3600 seconds.
            Assert.Equal("DTSTART;TZID=America/New_York:20240101T093000\r\nDURATION:PT3600S\r\nRRULE:FREQ=WEEKLY;BYDAY=MO,WE;INTERVAL=2;WKST=SU",
                GMobileSync.CreateRecurrenceRule(weekly, "America/New_York"));

            Appointment yearly = Meeting();
            yearly.RecurrencePattern.RecurrenceType = RecurrenceType.Yearly;
            yearly.RecurrencePattern.Interval = 2;
            // A plain yearly rule drops INTERVAL even though the pattern's Interval is 2.
            Assert.EndsWith("\r\nRRULE:FREQ=YEARLY;WKST=SU", GMobileSync.CreateRecurrenceRule(yearly, "Europe/Rome"));

            // The fourth Thursday of November.
            yearly.RecurrencePattern.RecurrenceType = RecurrenceType.YearByNumber;
            yearly.RecurrencePattern.MonthOfYear = Month.November;
            yearly.RecurrencePattern.DaysOfWeekMask = DaysOfWeek.Thursday;
            yearly.RecurrencePattern.Instance = 4;
            // YearByNumber writes the month as a number, the weekday as BYDAY and the instance as
            // BYSETPOS, so November, Thursday and 4 become BYMONTH=11, BYDAY=TH and BYSETPOS=4.
            Assert.EndsWith("\r\nRRULE:FREQ=YEARLY;BYMONTH=11;BYDAY=TH;BYSETPOS=4;WKST=SU", GMobileSync.CreateRecurrenceRule(yearly, "Europe/Rome"));
        }

        [Fact]
        public void Download_ReadsDaysIntervalAndUntilAndDropsAMalformedRule()
        {
            // Builds a gd:recurrence with DTSTART at 09:00 and DTEND at 15:30 on the given date in
            // Europe/Rome. The &#xD; entity is a carriage return, so once the XML is parsed each
            // line ends in CRLF.
            Func<DateTime, string, string> rule = (start, text) => string.Format("<gd:recurrence>DTSTART;TZID=Europe/Rome:{0:yyyyMMdd}T090000&#xD;\n" +
                "DTEND;TZID=Europe/Rome:{0:yyyyMMdd}T153000&#xD;\n{1}</gd:recurrence>", start, text);
            // UNTIL is written below as this date at T000000Z, and the weekly pattern's end date
            // must come back equal to it.
            DateTime until = DateTime.Today.AddYears(1);
            // Each window of the sync holds a 20th, the day the monthly series' occurrence there has.
            DateTime twentieth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 20).AddMonths(-3);
            // All four events go in the Work calendar: an every-other-week Tuesday and Thursday
            // series, a monthly series on the 20th, a second-Tuesday series and a DAILY rule whose
            // COUNT has no value.
            using (CalendarServer server = new CalendarServer(Data(
                Event("w", "Weekly", 1, rule(DateTime.Today.AddDays(-14), "RRULE:FREQ=WEEKLY;BYDAY=TU,TH;INTERVAL=2;UNTIL=" + until.ToString("yyyyMMdd") + "T000000Z&#xD;\n")) +
                Event("m", "Monthly", 1, rule(twentieth, "RRULE:FREQ=MONTHLY;INTERVAL=1&#xD;\n")) +
                Event("n", "Second Tuesday", 1, rule(DateTime.Today, "RRULE:FREQ=MONTHLY;BYDAY=2TU&#xD;\n")) +
                Event("x", "Malformed", 1, rule(DateTime.Today, "RRULE:FREQ=DAILY;COUNT")))))
            using (TestApp app = new TestApp())
            {
                SignIn(server);
                // A device with another calendar reads UNTIL's date as written.
                CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("th-TH");
                try
                {
                    app.Sync();
                }
                finally
                {
                    // DefaultThreadCurrentCulture applies to threads that have no culture of their
                    // own, which the test thread's CurrentCulture would not reach. Setting it back
                    // to null restores the default for later tests.
                    CultureInfo.DefaultThreadCurrentCulture = null;
                }

                RecurrencePattern weekly = Device.Single(a => a.Subject == "Weekly").RecurrencePattern;
                Assert.Equal(RecurrenceType.Weekly, weekly.RecurrenceType);
                Assert.Equal(DaysOfWeek.Tuesday | DaysOfWeek.Thursday, weekly.DaysOfWeekMask);
                Assert.Equal(2, weekly.Interval);
                // The end date comes from UNTIL's date, unaffected by the Thai calendar that was
                // in effect during the sync.
                Assert.Equal(until, weekly.PatternEndDate);
                Assert.False(weekly.NoEndDate);

                Appointment monthly = Device.Single(a => a.Subject == "Monthly");
                // 09:00 to 15:30 gives 6.5 hours. DayOfMonth is 20 because the series starts on a
                // 20th.
                Assert.Equal(TimeSpan.FromHours(6.5), monthly.Duration);
                Assert.Equal(20, monthly.RecurrencePattern.DayOfMonth);
                Assert.True(monthly.RecurrencePattern.NoEndDate);

                // A rule that cannot be read leaves the event synced as a single appointment
                // rather than dropped.
                Assert.Equal(RecurrenceType.NoRecurrence, Device.Single(a => a.Subject == "Malformed").RecurrencePattern.RecurrenceType);

                RecurrencePattern nth = Device.Single(a => a.Subject == "Second Tuesday").RecurrencePattern;
                // BYDAY=2TU is split into instance 2 and Tuesday under MonthByNumber.
                Assert.Equal(new object[] { RecurrenceType.MonthByNumber, DaysOfWeek.Tuesday, 2 }, new object[] { nth.RecurrenceType, nth.DaysOfWeekMask, nth.Instance });

                // The days changed on Google replace the old ones at the next Sync.
                EventEntry changed = GMobileSync.Load().GetEvent((string)GMobileSync.GetCustomProperty(Device.Single(a => a.Subject == "Weekly"), "GmsSelfUri"));
                // The entry is found through the GmsSelfUri property that the first sync stored on
                // the appointment. Only its day list is changed before Update sends it back to the
                // server.
                changed.Recurrence.Value = changed.Recurrence.Value.Replace("BYDAY=TU,TH", "BYDAY=MO");
                changed.Update();
                app.Sync();
                Assert.Equal(DaysOfWeek.Monday, Device.Single(a => a.Subject == "Weekly").RecurrencePattern.DaysOfWeekMask);
            }
        }

        [Fact]
        public void SynchronizedList_FindsTheFirstMatchAndMergesNewIdsFirst()
        {
            GMobileSync sync = new GMobileSync();
            sync.SynchronizedEvents = new ArrayList { "1,http://a", "2,http://b", "3,http://b" };
            Assert.Equal("2", sync.FindPreviouslySynchronizedEvent("http://b"));
            Assert.Null(sync.FindPreviouslySynchronizedEvent("http://c"));

            ArrayList merged = sync.MergeSynchronizationList(new ArrayList { "2,http://b", "4,http://d" });
            Assert.Equal(new[] { "4,http://d", "1,http://a", "2,http://b", "3,http://b" }, merged.Cast<string>());
        }

        [Fact]
        public void EarliestTime_IsTheFirstOfTheEarliestStartsAndNullWithoutTimes()
        {
            When late = new When { StartTime = new DateTime(2024, 1, 3) };
            When early = new When { StartTime = new DateTime(2024, 1, 1) };
            When tie = new When { StartTime = new DateTime(2024, 1, 1) };
            ExtensionCollection<When> times = new ExtensionCollection<When> { late, early, tie };
            // early and tie share the earliest start. Assert.Same requires early, so the first of
            // equal times wins.
            Assert.Same(early, GMobileSync.GetEventEntryEarliestTime(times));
            Assert.Null(GMobileSync.GetEventEntryEarliestTime(new ExtensionCollection<When>()));
            Assert.Null(GMobileSync.GetEventEntryEarliestTime(null));
        }

        [Fact]
        public void SettingsFile_RoundTripsAndACorruptFileFallsBackToDefaults()
        {
            Settings(settings =>
            {
                settings.Username = "demo@example.com";
                settings.SyncFutureDays = 90;
                settings.SyncExclusionList = "Family;Work";
                settings.SynchronizedEvents.Add("1,http://a");
            });
            // Load reads back the file that Settings' Save wrote, including the synchronized list.
            GMobileSync loaded = GMobileSync.Load();
            Assert.Equal("demo@example.com", loaded.Username);
            Assert.Equal(90, loaded.SyncFutureDays);
            Assert.Equal("Family;Work", loaded.SyncExclusionList);
            Assert.Equal(new[] { "1,http://a" }, loaded.SynchronizedEvents.Cast<string>());

            // A file saved before the password was kept encrypted.
            File.WriteAllText(GMobileSync.DataFile, "<GMobileSync><Username>a</Username><Password>old</Password></GMobileSync>");
            // The Password element is returned as written in the file.
            Assert.Equal("old", GMobileSync.Load().Password);

            // A truncated document must not throw. Load falls back to defaults: an empty username,
            // America/New_York, 7 past days and 30 future days.
            File.WriteAllText(GMobileSync.DataFile, "<GMobileSync><Username>");
            GMobileSync defaults = GMobileSync.Load();
            Assert.Equal(string.Empty, defaults.Username);
            Assert.Equal("America/New_York", defaults.Timezone);
            Assert.Equal(7, defaults.SyncPreviousDays);
            Assert.Equal(30, defaults.SyncFutureDays);
        }

        [Fact]
        public void Sync_SkipsTheCalendarsNamedInTheExclusionList()
        {
            // Data's second argument fills the Family calendar, so Dentist is in Work and Piano is
            // in Family.
            using (CalendarServer server = new CalendarServer(Data(Event("a", "Dentist", 1), Event("b", "Piano", 1))))
            using (TestApp app = new TestApp())
            {
                SignIn(server);
                // The list holds calendar titles separated by semicolons. Holidays matches no
                // calendar and is ignored, while Family removes Piano.
                Settings(settings => settings.SyncExclusionList = "Holidays;Family");
                app.Sync();
                Assert.Equal(new[] { "Dentist" }, Device.Select(a => a.Subject));
            }
        }
    }
}
