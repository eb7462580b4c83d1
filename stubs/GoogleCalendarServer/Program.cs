// Stand-in for Google's calendar data server, its sign-in and the connectivity page that
// GMobileSync.IsReallyConnected reads. The app reaches it through its own proxy setting (Settings,
// Connect through Proxy Server, 127.0.0.1 and this port), so the addresses in the code stay as they
// are. Accounts with their calendars and Atom event entries live in the XML data file named on the
// command line, and every change is written back to it.
//   usage: mono GoogleCalendarServer.exe PORT DATAFILE [PAGESIZE]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace GoogleCalendarServer
{
    internal static class Program
    {
        private static readonly XNamespace Atom = "http://www.w3.org/2005/Atom";
        private static readonly XNamespace Gd = "http://schemas.google.com/g/2005";
        private static XDocument _data;
        private static string _dataFile;
        private static int _pageSize = 25;

        private static void Main(string[] args)
        {
            _dataFile = args[1];
            _data = XDocument.Load(_dataFile);
            if (args.Length > 2)
            {
                _pageSize = int.Parse(args[2]);
            }

            // A wildcard prefix takes proxy-form requests ("GET http://host/path") for any host.
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://*:" + args[0] + "/");
            listener.Start();
            Console.WriteLine("Listening on port " + args[0]);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Handle(context);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    Send(context, 500, null);
                }
            }
        }

        private static void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            Uri url = request.RawUrl.StartsWith("http") ? new Uri(request.RawUrl) : new Uri("http://" + request.Headers["Host"] + request.RawUrl);
            Console.WriteLine(request.HttpMethod + " " + url);

            if (url.Host == "connectivity.example" && url.AbsolutePath == "/gmobilesync/connected.txt")
            {
                Send(context, 200, Encoding.ASCII.GetBytes("connected"));
                return;
            }

            XElement account = SignIn(request.Headers["Authorization"]);
            if (account == null)
            {
                Send(context, 401, null);
                return;
            }

            // calendar/feeds/{calendar}/{allcalendars|private}/full[/{event}]
            string[] path = url.AbsolutePath.Trim('/').Split('/');
            string site = url.GetLeftPart(UriPartial.Authority);
            if (path.Length < 5 || path[0] != "calendar" || path[1] != "feeds" || path[4] != "full")
            {
                Send(context, 404, null);
            }
            else if (path[3] == "allcalendars" && request.HttpMethod == "GET")
            {
                Respond(context, 200, Feed(site + "/calendar/feeds/default/allcalendars/full", null,
                    account.Elements("calendar").Select(calendar => new XElement(Atom + "entry",
                        new XElement(Atom + "id", site + "/calendar/feeds/default/allcalendars/full/" + (string)calendar.Attribute("id")),
                        new XElement(Atom + "title", (string)calendar.Attribute("title")),
                        new XElement(Atom + "link", new XAttribute("rel", "alternate"),
                            new XAttribute("href", site + "/calendar/feeds/" + (string)calendar.Attribute("id") + "/private/full"))))));
            }
            else
            {
                XElement calendar = FindCalendar(account, Uri.UnescapeDataString(path[2]));
                XElement stored = calendar == null || path.Length < 6 ? null :
                    calendar.Elements(Atom + "entry").FirstOrDefault(entry => ((string)entry.Element(Atom + "id")).EndsWith("/" + path[5]));
                if (calendar == null || path[3] != "private")
                {
                    Send(context, 404, null);
                }
                else if (path.Length == 5 && request.HttpMethod == "GET")
                {
                    Respond(context, 200, EventFeed(calendar, site + url.AbsolutePath, url.Query));
                }
                else if (path.Length == 5 && request.HttpMethod == "POST")
                {
                    XElement entry = Store(XElement.Load(request.InputStream),
                        site + "/calendar/feeds/" + (string)calendar.Attribute("id") + "/private/full/" + Guid.NewGuid().ToString("N"), null);
                    calendar.Add(entry);
                    Save();
                    Respond(context, 201, Output(entry));
                }
                else if (stored != null && request.HttpMethod == "GET")
                {
                    // Answers with a feed holding the one entry, whereas the service answers a GET
                    // of an entry address with the entry element itself.
                    Respond(context, 200, Feed((string)stored.Element(Atom + "id"), null, new XElement[] { Output(stored) }));
                }
                else if (stored != null && request.HttpMethod == "PUT")
                {
                    XElement entry = Store(XElement.Load(request.InputStream), (string)stored.Element(Atom + "id"), (string)stored.Element(Atom + "published"));
                    stored.ReplaceWith(entry);
                    Save();
                    Respond(context, 200, Output(entry));
                }
                else if (stored != null && request.HttpMethod == "DELETE")
                {
                    stored.Remove();
                    Save();
                    Send(context, 200, null);
                }
                else
                {
                    Send(context, 404, null);
                }
            }
        }

        /// <summary>
        /// The account whose user name and password came in the request's basic authorization, or
        /// null when none fits.
        /// </summary>
        private static XElement SignIn(string authorization)
        {
            // Only basic authorization is read; the service took ClientLogin, AuthSub or OAuth
            // tokens, not a plain user name and password.
            if (authorization == null || !authorization.StartsWith("Basic "))
            {
                return null;
            }
            string[] credentials = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6))).Split(new char[] { ':' }, 2);
            return _data.Root.Elements("account").FirstOrDefault(account =>
                (string)account.Attribute("user") == credentials[0] && (string)account.Attribute("password") == credentials[1]);
        }

        /// <summary>
        /// "default" and the user's own name stand for the user's first calendar.
        /// </summary>
        private static XElement FindCalendar(XElement account, string name)
        {
            if (name == "default" || name == (string)account.Attribute("user"))
            {
                return account.Elements("calendar").FirstOrDefault();
            }
            return account.Elements("calendar").FirstOrDefault(calendar => (string)calendar.Attribute("id") == name);
        }

        /// <summary>
        /// The events overlapping start-min..start-max, a page of them from start-index on, with a
        /// next link while more remain.
        /// </summary>
        private static XElement EventFeed(XElement calendar, string feedUri, string query)
        {
            Dictionary<string, string> parameters = query.TrimStart('?').Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(part => part.Split('=')).ToDictionary(pair => pair[0], pair => Uri.UnescapeDataString(pair[1]));
            string min, max, index;
            parameters.TryGetValue("start-min", out min);
            parameters.TryGetValue("start-max", out max);
            // Of the query parameters only start-min, start-max and start-index are read; the
            // service also honoured max-results, orderby and others, while here the page size is
            // fixed by the command line.
            int start = parameters.TryGetValue("start-index", out index) ? int.Parse(index) : 1;

            List<XElement> events = calendar.Elements(Atom + "entry").Select(entry => InWindow(Output(entry), min, max))
                .Where(entry => entry != null).ToList();
            string next = null;
            if (start - 1 + _pageSize < events.Count)
            {
                parameters["start-index"] = (start + _pageSize).ToString();
                next = feedUri + "?" + string.Join("&", parameters.Select(pair => pair.Key + "=" + Uri.EscapeDataString(pair.Value)));
            }
            return Feed(feedUri, next, events.Skip(start - 1).Take(_pageSize));
        }

        /// <summary>
        /// The entry as served when it overlaps the window, or null. A recurring one gets, as
        /// Google answers it, one gd:when for each occurrence in the window in place of any stored.
        /// </summary>
        private static XElement InWindow(XElement entry, string min, string max)
        {
            XElement recurrence = entry.Element(Gd + "recurrence");
            if (recurrence != null && max != null)
            {
                entry.Elements(Gd + "when").Remove();
                entry.Add(Occurrences(recurrence.Value, min == null ? DateTime.MinValue : ParseTime(min), ParseTime(max)));
                return entry.Element(Gd + "when") == null ? null : entry;
            }
            XElement when = entry.Element(Gd + "when");
            return recurrence != null || when == null ||
                ((max == null || ParseTime((string)when.Attribute("startTime")) < ParseTime(max)) &&
                 (min == null || ParseTime((string)when.Attribute("endTime")) > ParseTime(min))) ? entry : null;
        }

        /// <summary>
        /// The times of the occurrences overlapping min..max: from DTSTART on, every INTERVAL days,
        /// weeks (on the BYDAY days of weeks that begin on Monday), months or years up to UNTIL,
        /// each as long as DTSTART..DTEND. A rule of none of these gives DTSTART alone.
        /// </summary>
        private static IEnumerable<XElement> Occurrences(string recurrence, DateTime min, DateTime max)
        {
            string[] lines = recurrence.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            Func<string, string> value = name => lines.Where(line => line.StartsWith(name))
                .Select(line => line.Substring(line.LastIndexOf(':') + 1)).FirstOrDefault();
            Dictionary<string, string> rule = new Dictionary<string, string>();
            // Only FREQ, INTERVAL, BYDAY (on weekly rules only) and UNTIL take effect; a COUNT
            // limit, which RFC 5545 and the service honour, is ignored, as are BYMONTHDAY and any
            // EXDATE or RDATE lines.
            foreach (string[] part in (value("RRULE") ?? string.Empty).Split(';').Select(part => part.Split('=')).Where(part => part.Length == 2))
            {
                rule[part[0]] = part[1];
            }
            string frequency, interval, until, days;
            rule.TryGetValue("FREQ", out frequency);
            int step = rule.TryGetValue("INTERVAL", out interval) ? Math.Max(1, int.Parse(interval)) : 1;
            string[] byDay = rule.TryGetValue("BYDAY", out days) ? days.Split(',') : null;
            string[] codes = { "SU", "MO", "TU", "WE", "TH", "FR", "SA" };

            DateTime first = ParseICal(value("DTSTART"));
            TimeSpan length = ParseICal(value("DTEND") ?? value("DTSTART")) - first;
            // The trailing Z is cut off, so a UTC UNTIL is compared as unzoned time like DTSTART;
            // likewise a TZID on DTSTART is dropped with everything before the last colon. RFC
            // 5545 reads the first as UTC and the second as a zone to convert from.
            DateTime last = rule.TryGetValue("UNTIL", out until) ? ParseICal(until.TrimEnd('Z')) : DateTime.MaxValue;
            string format = value("DTSTART").Length == 8 ? "yyyy-MM-dd" : "yyyy-MM-ddTHH:mm:ss";
            Func<int, DateTime> begin;
            switch (frequency)
            {
                case "WEEKLY":
                    DateTime monday = first.AddDays(-(((int)first.DayOfWeek + 6) % 7));
                    begin = period => monday.AddDays(7 * period);
                    break;
                case "MONTHLY":
                    begin = period => first.AddMonths(period);
                    break;
                case "YEARLY":
                    begin = period => first.AddYears(period);
                    break;
                default:
                    begin = period => first.AddDays(period);
                    last = frequency == "DAILY" ? last : first;
                    break;
            }

            for (int period = 0; begin(period) < max && begin(period) <= last; period += step)
            {
                DateTime from = begin(period);
                // A month or year without DTSTART's day (the 31st, 29 February) has no occurrence.
                IEnumerable<DateTime> starts = frequency == "WEEKLY" ?
                    Enumerable.Range(0, 7).Select(day => from.AddDays(day))
                        .Where(day => byDay == null ? day.DayOfWeek == first.DayOfWeek : byDay.Contains(codes[(int)day.DayOfWeek])) :
                    new DateTime[] { from }.Where(day => frequency == "DAILY" || day.Day == first.Day);
                foreach (DateTime start in starts.Where(start => start >= first && start <= last && start < max && start + length > min))
                {
                    yield return new XElement(Gd + "when", new XAttribute("startTime", start.ToString(format, CultureInfo.InvariantCulture)),
                        new XAttribute("endTime", (start + length).ToString(format, CultureInfo.InvariantCulture)));
                }
            }
        }

        /// <summary>
        /// The entry as it is kept: its id, its times of publication and update, and its
        /// recurrence in the form Google answers, DTSTART, DTEND and RRULE lines each ending in
        /// "\r\n", with a DURATION line turned into the DTEND line it stands for.
        /// </summary>
        private static XElement Store(XElement entry, string id, string published)
        {
            // Times are local and carry no zone or fraction; the service writes UTC times with
            // milliseconds and a Z suffix.
            string now = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            entry.Elements(Atom + "id").Remove();
            entry.Elements(Atom + "link").Remove();
            entry.Elements(Atom + "published").Remove();
            entry.Elements(Atom + "updated").Remove();
            entry.AddFirst(new XElement(Atom + "id", id), new XElement(Atom + "published", published ?? now), new XElement(Atom + "updated", now));

            XElement recurrence = entry.Element(Gd + "recurrence");
            if (recurrence != null)
            {
                string[] lines = recurrence.Value.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                string dtstart = lines.First(line => line.StartsWith("DTSTART"));
                int colon = dtstart.LastIndexOf(':');
                StringBuilder rule = new StringBuilder();
                foreach (string line in lines)
                {
                    if (line.StartsWith("DURATION:PT"))
                    {
                        DateTime end = ParseICal(dtstart.Substring(colon + 1)).AddSeconds(
                            double.Parse(line.Substring(11).TrimEnd('S'), CultureInfo.InvariantCulture));
                        rule.Append("DTEND" + dtstart.Substring(7, colon - 7) + ":" + end.ToString("yyyyMMddTHHmmss", CultureInfo.InvariantCulture) + "\r\n");
                    }
                    else
                    {
                        rule.Append(line + "\r\n");
                    }
                }
                recurrence.Value = rule.ToString();
            }
            return entry;
        }

        /// <summary>
        /// A stored entry as served, with its id as its self and edit links.
        /// </summary>
        private static XElement Output(XElement stored)
        {
            XElement entry = new XElement(stored);
            string id = (string)entry.Element(Atom + "id");
            // The edit link is the id itself; the service's edit links add a version segment that
            // changes with each update.
            entry.Add(new XElement(Atom + "link", new XAttribute("rel", "self"), new XAttribute("href", id)),
                new XElement(Atom + "link", new XAttribute("rel", "edit"), new XAttribute("href", id)));
            return entry;
        }

        private static XElement Feed(string id, string next, IEnumerable<XElement> entries)
        {
            // The feed holds only an id, a next link and the entries; the service's feeds also
            // carry a title, an updated time and openSearch counts.
            return new XElement(Atom + "feed", new XAttribute(XNamespace.Xmlns + "gd", Gd),
                new XElement(Atom + "id", id),
                next == null ? null : new XElement(Atom + "link", new XAttribute("rel", "next"), new XAttribute("href", next)),
                entries);
        }

        private static DateTime ParseTime(string value)
        {
            return DateTime.Parse(value, CultureInfo.InvariantCulture);
        }

        private static DateTime ParseICal(string value)
        {
            return DateTime.ParseExact(value, new string[] { "yyyyMMdd", "yyyyMMddTHHmmss" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
        }

        private static void Respond(HttpListenerContext context, int status, XElement body)
        {
            MemoryStream stream = new MemoryStream();
            if (body != null)
            {
                Write(body, stream);
            }
            context.Response.ContentType = "application/atom+xml";
            Send(context, status, stream.ToArray());
        }

        private static void Send(HttpListenerContext context, int status, byte[] body)
        {
            context.Response.StatusCode = status;
            context.Response.ContentLength64 = body == null ? 0 : body.Length;
            if (body != null)
            {
                context.Response.OutputStream.Write(body, 0, body.Length);
            }
            context.Response.Close();
        }

        private static void Save()
        {
            using (FileStream stream = File.Create(_dataFile))
            {
                Write(_data.Root, stream);
            }
        }

        /// <summary>
        /// Carriage returns go out as character references, so the recurrence's "\r\n" line ends
        /// survive the reader on the other side.
        /// </summary>
        private static void Write(XElement element, Stream stream)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.NewLineHandling = NewLineHandling.Entitize;
            settings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                element.Save(writer);
            }
        }
    }
}
