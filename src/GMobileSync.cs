/*
 * Holds the settings and state for a calendar sync, with the Google Calendar calls and the Pocket
 * Outlook appointment helpers it uses. An instance is built directly or by Load, which reads back
 * the XML file that Save writes. Deserializing never runs the calendar setup, so each network
 * method creates the CalendarService on first use from the username, password and proxy settings
 * current at that moment. GetGCalendarEntries walks the calendar list from GetGCalendarFeeds,
 * pages through each calendar's events in a date window and reports progress through
 * DownloadProgressEvent. Static helpers turn an Appointment into a checksum or a recurrence rule
 * and read or write its custom properties, while SynchronizedEvents holds comma-separated strings
 * that FindPreviouslySynchronizedEvent and MergeSynchronizationList search.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Net;
using System.IO;
using Microsoft.WindowsMobile.PocketOutlook;
using Microsoft.WindowsMobile.PocketOutlook.Exceptions;
using Google.GData.Calendar;
using Google.GData.Extensions;
using Google.GData.Client;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace ObraRo
{
    public class GMobileSync
    {
        /// <summary>
        /// File name only; DataFile joins it to the per-user application data folder.
        /// </summary>
        private static readonly string dataFile = "GMobileSync.xml";

        private string _username = string.Empty;
        private string _password = string.Empty;
        private string _timezone = "America/New_York";
        /// <summary>
        /// Days before and after the current local time that GetGCalendarEntries asks for; with the
        /// defaults of 7 and 30 the query spans 37 days.
        /// </summary>
        private int _syncPreviousDays = 7;
        private int _syncFutureDays = 30;
        private bool _exitOnSyncComplete = false;
        /// <summary>
        /// Holds strings of at least two comma-separated fields: FindPreviouslySynchronizedEvent
        /// matches the second field against a Google event id and returns the first.
        /// </summary>
        private ArrayList _synchronizedEvents = new ArrayList();
        /// <summary>
        /// Created lazily by SetupGoogleCalendarService; being private with no property, it is not
        /// written to the settings file, so a loaded instance starts without it.
        /// </summary>
        private CalendarService _calendarService;
        private DateTime _lastSyncDateTime = System.DateTime.MinValue;
        private bool _isByassNetworkTest = false;
        private string _proxyServer = string.Empty;
        private int _proxyPort = 0;
        private bool _useProxy = false;
        private string _syncExclusionList = string.Empty;

        
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor and Load goes through it, so
        /// no calendar service exists until a network method first needs one.
        /// </summary>
        public GMobileSync()
        {
        }
        
        /// <summary>
        /// Creates the calendar service at once, while the proxy settings are still at their
        /// defaults; an instance that needs a proxy must have UseProxy, ProxyServer and ProxyPort
        /// set before its service is first created, as through the parameterless constructor.
        /// </summary>
        public GMobileSync(string username, string password)
        {
            _username = username;
            _password = password;

            SetupGoogleCalendarService();
        }

        /// <summary>
        /// Reads Username, Password and the proxy settings as they are at call time; later changes
        /// to them don't reach a service already stored in _calendarService. Throws when the
        /// username is empty.
        /// </summary>
        private void SetupGoogleCalendarService()
        {
            // Create a new CalendarService and authenticate using the supplied username and password
            // Enable proxy support if necessary.

            if (_username.Equals(string.Empty))
            {
                throw new Exception("Username not specified.");
            }

            // The string is the application name the GData client sends with its requests.
            _calendarService = new CalendarService("ObraRo-GMobileSync-13");

            if (this.UseProxy)
            {
                GDataRequestFactory requestFactory = (GDataRequestFactory)_calendarService.RequestFactory;

                WebProxy myProxy = new WebProxy(this.ProxyServer, this.ProxyPort);
                // Local addresses go direct, and the proxy is offered the default credentials of
                // the running process.
                myProxy.BypassProxyOnLocal = true;
                myProxy.Credentials = CredentialCache.DefaultCredentials;

                requestFactory.Proxy = myProxy;
            }

            _calendarService.setUserCredentials(_username, _password);
        }

        public bool ExitOnSyncComplete
        {
            get { return _exitOnSyncComplete; }
            set { _exitOnSyncComplete = value; }
        }

        public ArrayList SynchronizedEvents
        {
            get { return _synchronizedEvents; }
            set { _synchronizedEvents = value; }
        }
        
        public string Username 
        {
            get { return _username; }
            set { _username = value; }
        }

        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        /// <summary>
        /// The password as the settings file keeps it, encrypted for the current user. A file
        /// saved before holds it clear as Password, which is still read.
        /// </summary>
        public string ProtectedPassword
        {
            // Encrypts afresh on each read, so the Base64 text can differ between saves of the
            // same password; the setter can only decrypt text protected for the same user and
            // throws otherwise.
            get { return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(_password), null, DataProtectionScope.CurrentUser)); }
            set { _password = Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(value), null, DataProtectionScope.CurrentUser)); }
        }

        /// <summary>
        /// The settings file keeps the password as ProtectedPassword only.
        /// </summary>
        public bool ShouldSerializePassword()
        {
            return false;
        }

        public string Timezone
        {
            get { return _timezone; }
            set { _timezone = value; }
        }

        public int SyncPreviousDays
        {
            get { return _syncPreviousDays; }
            set { _syncPreviousDays = value; }
        }
        
        public int SyncFutureDays
        {
            get { return _syncFutureDays; }
            set { _syncFutureDays = value; }
        }

        public DateTime LastSyncDateTime
        {
            get { return _lastSyncDateTime; }
            set { _lastSyncDateTime = value; }
        }
        
        public bool IsByassNetworkTest
        {
            get { return _isByassNetworkTest; }
            set { _isByassNetworkTest = value; }
        }

        public string ProxyServer
        {
            get { return _proxyServer; }
            set { _proxyServer = value; }
        }
    
        public int ProxyPort
        {
            get { return _proxyPort; }
            set { _proxyPort = value; }
        }

        public bool UseProxy
        {
            get { return _useProxy; }
            set { _useProxy = value; }
        }

        public string SyncExclusionList
        {
            get { return _syncExclusionList; }
            set { _syncExclusionList = value; }
        }
        
        public static string ApplicationDataDirectory
        {
            get 
            {
                // Per-user application data folder plus a GMobileSync subfolder; both Save and
                // Load create it when it is missing.
                return System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + @"\GMobileSync";
            }
        }

        public static string DataFile
        {
            get 
            {
                return ApplicationDataDirectory + @"\" + dataFile;
            }
        }
        
        public static bool IsConnected
        {
            get
            {
                bool isConnected = false;

                try
                {
                    // Only the first address of the local host name is checked; when it is the
                    // IPv4 loopback address there is taken to be no network. Any failure, such as
                    // a lookup error or an empty address list, gives false.
                    IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
                    string ipAddress = host.AddressList[0].ToString();

                    isConnected = ipAddress != IPAddress.Parse("127.0.0.1").ToString();
                }
                catch (Exception)
                {
                    isConnected = false;
                }

                return isConnected;
            }
        }
        
        public void Save()
        {
            if (!Directory.Exists(ApplicationDataDirectory))
            {
                Directory.CreateDirectory(ApplicationDataDirectory);
            }
            
            // Every public read/write property but Password, which goes as ProtectedPassword, is
            // serialized into the XML file. If serialization throws, the writer is not closed.
            StreamWriter sw = new StreamWriter(DataFile);
            XmlSerializer serializer = new XmlSerializer(typeof(GMobileSync));
            serializer.Serialize(sw, this);
            sw.Close();
        }

        public static GMobileSync Load()
        {
            if (!Directory.Exists(ApplicationDataDirectory))
            {
                Directory.CreateDirectory(ApplicationDataDirectory);
            }
            
            GMobileSync sync = null;
            StreamReader sr = null;

            try
            {
                // A missing file throws FileNotFoundException, an IOException, and malformed or
                // mismatched XML throws from Deserialize; both cases fall back to a fresh instance
                // with default settings instead of failing.
                sr = new StreamReader(DataFile);
                XmlSerializer serializer = new XmlSerializer(typeof(GMobileSync));
                sync = (GMobileSync)serializer.Deserialize(sr);
            }
            catch (System.IO.IOException)
            {
                sync = new GMobileSync();
            }
            catch (Exception)
            {
                sync = new GMobileSync();
            }
            finally
            {
                // sr stays null when the file can't be opened, so only a reader that was actually
                // created is closed.
                if (sr != null)
                {
                    sr.Close();
                }
            }
            
            return sync;
        }

        /// <summary>
        /// Adds the property first only when create is true. Returns false when the property is
        /// missing and create is false, when Add reports failure, or when any call throws. When the
        /// appointment or its Properties is null, nothing is set and the result is still true.
        /// </summary>
        public static bool SetCustomProperty(ref Appointment appointment, string property, object value, bool create, Type type)
        {
            // Set a custom Appointment property, and if necessary create a new one

            try 
            { 
                if (appointment != null && appointment.Properties != null)
                {
                    bool success = true;

                    if (!appointment.Properties.Contains(property))
                    {
                        success = create ? appointment.Properties.Add(property, type) : false;
                    }

                    if(success)
                    {
                        appointment.Properties[property] = value;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch(Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns null when the appointment or property is missing, when the stored value is null,
        /// or when reading throws, so callers can't tell these cases apart.
        /// </summary>
        public static object GetCustomProperty(Appointment appointment, string property)
        {
            // Get a custom Appointment property

            object res = null;

            try
            {
                if (appointment != null && appointment.Properties != null && appointment.Properties.Contains(property))
                {
                    if (appointment.Properties[property] != null)
                    {
                        res = appointment.Properties[property];
                    }
                }
            }
            catch(Exception)
            {
                res = null;
            }

            return res;
        }

        /// <summary>
        /// Progress callback: text for display, with processed out of total calendars; total is 0
        /// in the first report, made while the calendar list loads.
        /// </summary>
        internal delegate void DataEventHandler(GMobileSync sender, string text, int processed, int total);
        internal event DataEventHandler DownloadProgressEvent;
        
        public ArrayList GetGCalendarEntries()
        {
            // Retrieve all entries from Google Calendar
            return GetGCalendarEntries(_username, _password);
        }

        /// <summary>
        /// Fetches a small text file over HTTP, through the configured proxy, and reports true only
        /// when its body, trimmed and lowercased, reads "connected"; for example "Connected\r\n"
        /// passes. Any failure, including an HTTP error status that makes GetResponse throw, gives
        /// false.
        /// </summary>
        public bool IsReallyConnected()
        {
            // Download a text document from our Web server
            WebRequest myWebReq = null;
            HttpWebResponse myWebResponse = null;
            Stream myStream = null;
            StreamReader myStreamReader = null;
            string pageContent = string.Empty;
            bool webValid = false;

            try
            {
                myWebReq = WebRequest.Create("http://connectivity.example/gmobilesync/connected.txt");

                // Setup proxy support with our configured proxy details.
                if (this.UseProxy)
                {
                    WebProxy myProxy = new WebProxy(this.ProxyServer, this.ProxyPort);
                    myProxy.BypassProxyOnLocal = true;
                    myProxy.Credentials = CredentialCache.DefaultCredentials;

                    // Same proxy settings the calendar service uses, read at call time.
                    myWebReq.Proxy = myProxy;
                }

                // This request will throw an exception with 
                // the message "Unable to connect to the remote server"
                // if the internet connection is not available.
                myWebResponse = (HttpWebResponse)myWebReq.GetResponse();
        
                // Read the Web's Response to a local string
                myStream = myWebResponse.GetResponseStream();
                myStreamReader = new StreamReader(myStream);
                pageContent = myStreamReader.ReadToEnd();
        
                webValid = pageContent.Trim().ToLower().Equals("connected");
            }
            catch
            {
                webValid = false;
            }
            finally
            {
                // Cleanup.
                if (myStreamReader != null)
                {
                    // Closed from the innermost object outward; each may still be null if the
                    // request failed before it was created.
                    myStreamReader.Close();
                }
                if (myStream != null)
                {
                    // Cleanup.
                    myStream.Close();
                }
                if (myWebResponse != null)
                {
                    // Cleanup.
                    myWebResponse.Close();
                }
            }
            
            return webValid;
        }


        /// <summary>
        /// The hash covers the subject, start and end as culture-formatted short date and time
        /// strings, the body, the location and every recipient's name plus address. Short time
        /// strings leave out seconds, so moving an appointment by seconds alone keeps the checksum,
        /// while a change of regional settings can alter it.
        /// </summary>
        public static string GenerateChecksum(Appointment appointment)
        {
            // Generate an MD5 checksum and return in
            // hexadecimal hash format

            string recipientInfo = String.Empty;

            ArrayList recipients = new ArrayList(appointment.Recipients.Count);
            foreach(Recipient recipient in appointment.Recipients)
            {
                recipients.Add(recipient.Name + recipient.Address);
            }
            // Sorting makes the result independent of the order in which recipients are listed.
            recipients.Sort();
            foreach(String item in recipients)
            {
                recipientInfo += item;
            }

            string checksumFormat = @"{0}{1}{2}{3}{4}{5}{6}{7}";
            string hashString = string.Format(checksumFormat, 
                                                appointment.Subject,
                                                appointment.Start.ToShortDateString(),
                                                appointment.Start.ToShortTimeString(),
                                                appointment.End.ToShortDateString(),
                                                appointment.End.ToShortTimeString(),
                                                appointment.Body,
                                                appointment.Location,
                                                recipientInfo);
            
            //since we're only accessing this within this method instance, don't think we need ThreadSafe version
            MD5 md5 = new MD5CryptoServiceProvider(); 
            // ASCII encoding turns each non-ASCII character into '?', so texts that differ only in
            // such characters give the same hash.
            byte[] hash = md5.ComputeHash(Encoding.ASCII.GetBytes(hashString)); 
            string r = "";
        
            // Process the binary hash into into hexadecimal
            // representation.
            foreach (byte b in hash) 
            { 
                // Each of the 16 MD5 bytes becomes two lowercase hex digits, giving a 32-character
                // string; a byte of 10 becomes "0a".
                r += b.ToString("x2"); 
            } 
            
            return r; 
        }
        
        public static bool CompareChecksumEquality(Appointment appointment, string existingChecksum)
        {
            // Compare checksum of a provided appointment with a provided string
            
            string checksum = GenerateChecksum(appointment);

            // Exact, case-sensitive comparison against the lowercase hex from GenerateChecksum;
            // existingChecksum must not be null, or the Equals call throws.
            return existingChecksum.Equals(checksum);
        }

        /// <summary>
        /// Pages through the calendar list: each response's entries are added and its NextChunk
        /// link, if present, is queried next. Paging stops at a page with no entries or no next
        /// link, so the result can be empty but is never null.
        /// </summary>
        public ArrayList GetGCalendarFeeds(string username, string password)
        {
            // Retrieve all available calendar feeds from Google Calendar
            
            ArrayList calendarFeeds = null;
            EventQuery feedQuery = null;
            EventFeed calendarFeed = null;
            
            calendarFeeds = new ArrayList();

            // Create a new CalendarService and authenticate using the supplied username and password
            // Enable proxy support if necessary.
            if (_calendarService == null)
            {
                this.SetupGoogleCalendarService();
            }

            // Ensure our list of calendar feeds is valid.
            feedQuery = new EventQuery(Properties.Resources.GCalPrivateFeedsList);
            calendarFeed = _calendarService.Query(feedQuery);

            while (calendarFeed != null && calendarFeed.Entries.Count > 0)
            {
                foreach (EventEntry entry in calendarFeed.Entries)
                {
                    calendarFeeds.Add(entry);
                }

                // Check to see if this response is chunked. 
                // If it is, keep requesting calendar information until we receive all available calendar feeds.
                if (calendarFeed.NextChunk != null)
                {
                    feedQuery = new EventQuery(calendarFeed.NextChunk);
                    calendarFeed = _calendarService.Query(feedQuery);
                }
                else
                {
                    calendarFeed = null;
                }
            }
            
            return calendarFeeds;
        }
        
        /// <summary>
        /// Collects the events of every calendar not named in SyncExclusionList into one list, in
        /// calendar order, with no removal of duplicates across calendars.
        /// </summary>
        public ArrayList GetGCalendarEntries(string username, string password)
        {
            // Retrieve all entries from Google Calendar
            
            ArrayList entries = null;
            ArrayList feeds = null;
            EventQuery query = null;
            EventFeed calendarFeed = null;
        
            entries = new ArrayList();
            
            if (_calendarService == null)
            {
                this.SetupGoogleCalendarService();
            }
            
            FireDownloadProgressEvent("Downloading list of calendars...", 0, 0);
            feeds = GetGCalendarFeeds(username, password);
            
            // Calendar exclusion
            string exclusionString = this.SyncExclusionList;
            // Titles must match an item exactly, including case and spaces: "Work;Holidays" skips
            // "Holidays" but not " Holidays". An empty exclusion string splits into one empty
            // item, which only matches an empty title.
            ArrayList exclusionList = new ArrayList(exclusionString.Split(';'));
            
            for (int i = 0; i < feeds.Count; i++)
            {
                string title = ((EventEntry)feeds[i]).Title.Text;
                if (exclusionList.IndexOf(title) != -1)
                {
                    // A skipped calendar reports i of the total and gets no completion report.
                    FireDownloadProgressEvent(string.Format("Skipping calendar {0}...", title), i, feeds.Count);
                    continue;
                }
                
                FireDownloadProgressEvent(string.Format("Downloading calendar {0} of {1}...", i+1, feeds.Count), i, feeds.Count);
                
                // The calendar entry's first link serves as the URI of its event feed.
                query = new EventQuery(((EventEntry)feeds[i]).Links[0].AbsoluteUri);
                // Both ends come from local DateTime.Now: with 7 and 30 the window starts 7 days
                // before now at the same clock time and ends 30 days after now.
                query.StartTime = DateTime.Now.AddDays(-1 * this._syncPreviousDays);
                query.EndTime = DateTime.Now.AddDays(this._syncFutureDays);
            
                calendarFeed = _calendarService.Query(query);
                
                // Same chunked paging as GetGCalendarFeeds, adding each page's events to the one
                // list.
                while (calendarFeed != null && calendarFeed.Entries.Count > 0)
                {
                    foreach (EventEntry entry in calendarFeed.Entries)
                    {
                        entries.Add(entry);
                    }

                    // Check to see if this response is chunked.
                    if (calendarFeed.NextChunk != null)
                    {
                        query = new EventQuery(calendarFeed.NextChunk);
                        calendarFeed = _calendarService.Query(query);
                    }
                    else
                    {
                        calendarFeed = null;
                    }
                }
                
                // Reported once the calendar's pages are read, with i+1 calendars done.
                FireDownloadProgressEvent(string.Format("Downloading calendar {0} of {1}...", i+1, feeds.Count), i+1, feeds.Count);
            }
            
            return entries;
        }
        
        /// <summary>
        /// Builds the entry in memory only; nothing is sent until it goes to InsertEvent or
        /// InsertEvents. Published and Updated take the device's current local time.
        /// </summary>
        public EventEntry CreateEvent(string title,
                string authorName,
                string authorEmail,
                DateTime startTime,
                DateTime endTime,
                bool fAllDay,
                string location,
                string body)
        {
            // Create an Event Entry, which can be inserted to Google Calendar if
            // required
            
            // Instantiate an Atom entry for the event.
            EventEntry entry = new EventEntry();

            // Set the title and content of the entry.
            entry.Title = new AtomTextConstruct(AtomTextConstructElementType.Title, title);

            // Add an author for this event.
            AtomPerson author = new AtomPerson(AtomPersonType.Author);
            author.Name = authorName;
            author.Email = authorEmail;
            entry.Authors.Add(author);

            // Set a Published and Updated value for this entry.
            entry.Published = DateTime.Now;
            entry.Updated = DateTime.Now;

            // Set a location for the event.
            Where eventLocation = new Where();
            eventLocation.ValueString = location;
            entry.Locations.Add(eventLocation);

            // Set a time for this event.
            When eventTime = new When();
            eventTime.StartTime = startTime;
            eventTime.EndTime = endTime;
            eventTime.AllDay = fAllDay;
            entry.Times.Add(eventTime);

            // Set a brief description for this event.
            entry.Content.Content = body;

            return entry;
        }
        
        /// <summary>
        /// Queries the given URI and returns its first entry, or null when that entry isn't an
        /// EventEntry; the feed must hold at least one entry.
        /// </summary>
        public EventEntry GetEvent(string selfUri)
        {
            // Return Calendar Event given a feed's Self URI
            
            if (_calendarService == null)
            {
                this.SetupGoogleCalendarService();
            }
            
            FeedQuery query = new FeedQuery(selfUri);
            AtomFeed feed = _calendarService.Query(query);
            EventEntry entry = feed.Entries[0] as EventEntry;
            
            return entry;
        }
        
        /// <summary>
        /// Queries the private full feed on every call to get a feed to insert into, then posts the
        /// entry and returns the entry the service sends back.
        /// </summary>
        public EventEntry InsertEvent(EventEntry entry)
        {
            // Insert an Event Entry into Google Calendar
            
            if (_calendarService == null)
            {
                this.SetupGoogleCalendarService();
            }
            
            EventQuery query = new EventQuery(Properties.Resources.GCalPrivateFullUri);
            EventFeed calFeed = _calendarService.Query(query);
            return calFeed.Insert<EventEntry>(entry);
        }
        
        public EventEntry InsertEvent(string title,
                string authorName,
                string authorEmail,
                DateTime startTime,
                DateTime endTime,
                bool fAllDay,
                string location,
                string body)
        {
            // Insert an Event Entry into Google Calendar
            
            EventEntry eventEntry = CreateEvent(title, 
                                    authorName,
                                    authorEmail,
                                    startTime,
                                    endTime,
                                    fAllDay,
                                    location,
                                    body);
            
            return InsertEvent(eventEntry);
        }
        
        public EventEntry [] InsertEvents (EventEntry [] events)
        {
            // Insert an array of Event Entries into Google Calendar. This is more
            // efficient than using InsertEvent since post oepration actions are
            // batched until the end.
            
            if (_calendarService == null)
            {
                this.SetupGoogleCalendarService();
            }
            
            // The resource URI's "/default/" segment is replaced by the username with its '@'
            // escaped as %40.
            string privateFullUri = Properties.Resources.GCalPrivateFullUri.Replace("/default/", "/" + this.Username.Replace("@", "%40") + "/");
            EventQuery query = new EventQuery(privateFullUri);
            // The feed is queried once and reused for every insert, where InsertEvent queries once
            // per event.
            EventFeed calFeed = _calendarService.Query(query);
            
            // The array is sized to the input. When an insert fails, its slot stays null, so each
            // result stands at its event's position.
            EventEntry[] insertedEntries = new EventEntry[events.Length];
            
            int entriesInserted = 0;
            foreach (EventEntry eventEntry in events)
            {
                try
                {
                    // Any exception from one insert is swallowed so the remaining events still get
                    // their turn.
                    insertedEntries[entriesInserted] = calFeed.Insert<EventEntry>(eventEntry);
                }
                catch (System.Exception) 
                {
                    // Skip, this event already exists    
                }
                entriesInserted++;
            }
            
            return insertedEntries;
        }
        
        /// <summary>
        /// Returns the first field of the first entry whose second field equals atomEventId, or
        /// null when none does. Each entry needs a comma, since indexing the second field throws
        /// otherwise; fields past the second are ignored.
        /// </summary>
        public string FindPreviouslySynchronizedEvent(string atomEventId)
        {
            // Find a previously synchronized event by looking at synchronized event list
            // and matching google calendar id
            
            string[] syncData;
            foreach (string syncDataString in _synchronizedEvents)
            {
                syncData = syncDataString.Split(new char[] {','});
                if (syncData[1].Equals(atomEventId))
                {
                    return syncData[0];
                }
            }
            
            return null;
        }
        
        /// <summary>
        /// Returns the items of mergeList not already in SynchronizedEvents, followed by all of
        /// SynchronizedEvents; neither input list is changed. Matching is exact string equality and
        /// repeats within mergeList are kept: with stored [A,B] and mergeList [B,C,C] the result is
        /// [C,C,A,B].
        /// </summary>
        public ArrayList MergeSynchronizationList(ArrayList mergeList)
        {
            ArrayList synchronizedEventIDs = new ArrayList();
            
            foreach (string oLid in mergeList)
            {
                bool idExists = false;
                foreach (string lid in _synchronizedEvents)
                {
                    if (lid.Equals(oLid))
                    {
                        idExists = true;
                        break;
                    }
                }
                
                if (!idExists)
                {
                    synchronizedEventIDs.Add(oLid);
                }
            }
            
            synchronizedEventIDs.AddRange(_synchronizedEvents);
            
            return synchronizedEventIDs;
        }
        
        /// <summary>
        /// Builds a DTSTART line in the given zone, a DURATION line in seconds from End minus
        /// Start, and an RRULE line, joined by CRLF.
        /// </summary>
        public static string CreateRecurrenceRule(Appointment appointment, string timezone)
        {
            // Create Google Calendar-compatible recurrence rule string
            
            string eventStartDate = appointment.Start.ToString(@"yyyyMMdd", CultureInfo.InvariantCulture);
            string eventStartTime = appointment.Start.ToString(@"HHmmss", CultureInfo.InvariantCulture);
            // The week start is looked up in the current culture, so the same appointment can
            // produce a different WKST value on devices with different regional settings. Day
            // codes are the invariant culture's two-letter names, whatever the device's language.
            string weekStart = DateTimeFormatInfo.InvariantInfo.ShortestDayNames[(int)DateTimeFormatInfo.CurrentInfo.FirstDayOfWeek].ToUpper();
            string dayMaskString = string.Empty;
            string recurType = string.Empty;
            string intervalString = string.Empty;
            TimeSpan eventDuration = appointment.End.Subtract(appointment.Start);
            
            // Weekly patterns and the two nth-weekday patterns all need BYDAY, so they share this
            // branch; the nth-weekday ones get their FREQ rewritten below.
            if (appointment.RecurrencePattern.RecurrenceType == RecurrenceType.Weekly ||
                appointment.RecurrencePattern.RecurrenceType == RecurrenceType.MonthByNumber ||
                appointment.RecurrencePattern.RecurrenceType == RecurrenceType.YearByNumber)
            {
                recurType = "WEEKLY";
                
                // OR-ing a day into the mask leaves the mask unchanged only when that day's bit is
                // already set, so each test checks one day; days are appended from Sunday through
                // Saturday.
                if ((appointment.RecurrencePattern.DaysOfWeekMask | DaysOfWeek.Sunday) == appointment.RecurrencePattern.DaysOfWeekMask)
                {
                    dayMaskString += DateTimeFormatInfo.InvariantInfo.ShortestDayNames[(int)DayOfWeek.Sunday] + ",";
                }

                if ((appointment.RecurrencePattern.DaysOfWeekMask | DaysOfWeek.Monday) == appointment.RecurrencePattern.DaysOfWeekMask)
                {
                    dayMaskString += DateTimeFormatInfo.InvariantInfo.ShortestDayNames[(int)DayOfWeek.Monday] + ",";
                }

                if ((appointment.RecurrencePattern.DaysOfWeekMask | DaysOfWeek.Tuesday) == appointment.RecurrencePattern.DaysOfWeekMask)
                {
                    dayMaskString += DateTimeFormatInfo.InvariantInfo.ShortestDayNames[(int)DayOfWeek.Tuesday] + ",";
                }

                if ((appointment.RecurrencePattern.DaysOfWeekMask | DaysOfWeek.Wednesday) == appointment.RecurrencePattern.DaysOfWeekMask)
                {
                    dayMaskString += DateTimeFormatInfo.InvariantInfo.ShortestDayNames[(int)DayOfWeek.Wednesday] + ",";
                }
                
                if ((appointment.RecurrencePattern.DaysOfWeekMask | DaysOfWeek.Thursday) == appointment.RecurrencePattern.DaysOfWeekMask)
                {
                    dayMaskString += DateTimeFormatInfo.InvariantInfo.ShortestDayNames[(int)DayOfWeek.Thursday] + ",";
                }
                
                if ((appointment.RecurrencePattern.DaysOfWeekMask | DaysOfWeek.Friday) == appointment.RecurrencePattern.DaysOfWeekMask)
                {
                    dayMaskString += DateTimeFormatInfo.InvariantInfo.ShortestDayNames[(int)DayOfWeek.Friday] + ",";
                }
                
                if ((appointment.RecurrencePattern.DaysOfWeekMask | DaysOfWeek.Saturday) == appointment.RecurrencePattern.DaysOfWeekMask)
                {
                    dayMaskString += DateTimeFormatInfo.InvariantInfo.ShortestDayNames[(int)DayOfWeek.Saturday] + ",";
                }
            
            
                // Drops the trailing comma; with no day bits set the part becomes "BYDAY=;".
                if (dayMaskString.Length > 0)
                {
                    dayMaskString = dayMaskString.Substring(0, dayMaskString.Length - 1);
                }
                
                dayMaskString = @"BYDAY=" + dayMaskString.ToUpper() + ";";
            }
            else if (appointment.RecurrencePattern.RecurrenceType == RecurrenceType.Monthly)
            {
                recurType = "MONTHLY";
            }
            else if (appointment.RecurrencePattern.RecurrenceType == RecurrenceType.Yearly)
            {
                recurType = "YEARLY";
            }
            else if (appointment.RecurrencePattern.RecurrenceType == RecurrenceType.Daily)
            {
                recurType = "DAILY";
            }

            // An nth-weekday pattern recurs on the Instance-th of its BYDAY days in the month, or in
            // MonthOfYear; instance 5 is the last.
            if (appointment.RecurrencePattern.RecurrenceType == RecurrenceType.MonthByNumber ||
                appointment.RecurrencePattern.RecurrenceType == RecurrenceType.YearByNumber)
            {
                // A monthly pattern on the last Tuesday, with instance 5 and interval 1, gives
                // "FREQ=MONTHLY;BYDAY=TU;BYSETPOS=-1;INTERVAL=1;WKST=..."; a yearly one on the
                // second Monday gives "FREQ=YEARLY;BYMONTH=n;BYDAY=MO;BYSETPOS=2;WKST=...", with n
                // the integer value of MonthOfYear and no INTERVAL part.
                recurType = (appointment.RecurrencePattern.RecurrenceType == RecurrenceType.MonthByNumber) ?
                    "MONTHLY" : "YEARLY;BYMONTH=" + (int)appointment.RecurrencePattern.MonthOfYear;
                dayMaskString += "BYSETPOS=" + ((appointment.RecurrencePattern.Instance == 5) ? -1 : appointment.RecurrencePattern.Instance) + ";";
            }
        
            // Yearly, year-by-number and non-recurring patterns get no INTERVAL part. Every other
            // type gets one.
            if (appointment.RecurrencePattern.RecurrenceType != RecurrenceType.Yearly &&
                appointment.RecurrencePattern.RecurrenceType != RecurrenceType.YearByNumber &&
                appointment.RecurrencePattern.RecurrenceType != RecurrenceType.NoRecurrence)
            {
                intervalString = @"INTERVAL="+appointment.RecurrencePattern.Interval+@";";
            }
            
            // Worked example: a weekly Monday and Wednesday meeting every 2 weeks, starting at
            // 09:30:00 and lasting one hour, with a Sunday week start, gives
            // "DTSTART;TZID=America/New_York:20240101T093000\r\nDURATION:PT3600S\r\nRRULE:FREQ=WEEKLY;BYDAY=MO,WE;INTERVAL=2;WKST=SU".
            string recurRule = "DTSTART;TZID={0}:{1}T{2}\r\nDURATION:PT{3}S\r\nRRULE:FREQ={4};{5}{6}WKST={7}";
            recurRule = string.Format(recurRule, timezone,
                            eventStartDate,
                            eventStartTime,
                            eventDuration.TotalSeconds,
                            recurType,
                            dayMaskString,
                            intervalString,
                            weekStart);
            
            return recurRule;
        }

        /// <summary>
        /// Makes a monthly or yearly pattern recur on the nth of its days: instance "2" is the
        /// second, and "-1", the last, is instance 5.
        /// </summary>
        internal static void SetRecurrenceInstance(RecurrencePattern pattern, string instance)
        {
            pattern.RecurrenceType = (pattern.RecurrenceType == RecurrenceType.Yearly) ? RecurrenceType.YearByNumber : RecurrenceType.MonthByNumber;
            pattern.Instance = (instance == "-1") ? 5 : Convert.ToInt32(instance);
        }

        /// <summary>
        /// Returns the When with the smallest StartTime, keeping the first one on ties, or null for
        /// a null or empty collection.
        /// </summary>
        internal static When GetEventEntryEarliestTime(ExtensionCollection<When> eventTimes)
        {
            When earliest = null;
            if ((eventTimes != null) && (eventTimes.Count > 0))
            {
                earliest = eventTimes[0];
                foreach (When when in eventTimes)
                {
                    if (when.StartTime.CompareTo(earliest.StartTime) < 0)
                    {
                        earliest = when;
                    }
                }
            }
            return earliest;
        }

        /// <summary>
        /// Raises DownloadProgressEvent only when a handler is attached; with none, the download
        /// runs without reports.
        /// </summary>
        private void FireDownloadProgressEvent(string text, int processed, int total)
        {
            if (this.DownloadProgressEvent != null)
            {
                this.DownloadProgressEvent(this, text, processed, total);
            }
        }
    }
}
