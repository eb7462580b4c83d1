// Stand-in for the Google Data API client library (Google.GData.Client, Google.GData.Calendar and
// Google.GData.Extensions), which no package registry here serves. It speaks Atom XML over HTTP as
// the Google Data protocol did, with only the members GMobileSync calls. The user's credentials go
// with every request (HTTP basic authentication), through the request factory's proxy when set.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Google.GData.Calendar;
using Google.GData.Extensions;

namespace Google.GData.Client
{
    public class GDataRequestException : Exception
    {
        public GDataRequestException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    public class GDataRequestFactory
    {
        public IWebProxy Proxy { get; set; }
    }

    public class Service
    {
        private string _applicationName;
        private string _username = string.Empty;
        private string _password = string.Empty;
        private GDataRequestFactory _requestFactory = new GDataRequestFactory();

        public Service(string applicationName)
        {
            _applicationName = applicationName;
        }

        public GDataRequestFactory RequestFactory
        {
            get { return _requestFactory; }
        }

        /// <summary>
        /// Only stores the pair, and no sign-in request is made; the library instead exchanges the
        /// pair through Google's ClientLogin for an authorization token that later requests carry.
        /// </summary>
        public void setUserCredentials(string username, string password)
        {
            _username = username;
            _password = password;
        }

        public AtomFeed Query(FeedQuery feedQuery)
        {
            AtomFeed feed = CreateFeed();
            feed.Read(this, feedQuery);
            return feed;
        }

        /// <summary>
        /// The feed a plain query reads into; a service of one kind of entry gives its own.
        /// </summary>
        protected virtual AtomFeed CreateFeed()
        {
            return new AtomFeed();
        }

        /// <summary>
        /// Sends one request and returns the Atom element of the answer, or null for an empty one.
        /// </summary>
        internal XElement Request(string method, string uri, XElement body)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            request.Method = method;
            request.UserAgent = _applicationName;
            if (_requestFactory.Proxy != null)
            {
                request.Proxy = _requestFactory.Proxy;
            }
            request.Headers[HttpRequestHeader.Authorization] = "Basic " +
                Convert.ToBase64String(Encoding.UTF8.GetBytes(_username + ":" + _password));

            try
            {
                if (body != null)
                {
                    request.ContentType = "application/atom+xml";
                    using (Stream stream = request.GetRequestStream())
                    {
                        AtomXml.Write(body, stream);
                    }
                }
                using (WebResponse response = request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                {
                    return response.ContentLength == 0 ? null : XElement.Load(stream);
                }
            }
            catch (WebException e)
            {
                HttpWebResponse response = e.Response as HttpWebResponse;
                if (response != null && response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new GDataRequestException("Execution of authentication request failed", e);
                }
                // The device's framework words a failed name lookup so; Mono words it
                // "Error: NameResolutionFailure".
                if (e.Status == WebExceptionStatus.NameResolutionFailure)
                {
                    e = new WebException("The remote name could not be resolved", e, e.Status, null);
                }
                throw new GDataRequestException("Execution of request failed: " + uri, e);
            }
        }
    }

    public class FeedQuery
    {
        public FeedQuery(string baseUri)
        {
            BaseUri = baseUri;
        }

        public string BaseUri { get; private set; }

        internal virtual string Uri
        {
            get { return BaseUri; }
        }
    }

    public class AtomFeed
    {
        private Service _service;
        private string _postUri;
        private List<AtomEntry> _entries = new List<AtomEntry>();

        public List<AtomEntry> Entries
        {
            get { return _entries; }
        }

        /// <summary>
        /// The next page's address, or null on the last page.
        /// </summary>
        public string NextChunk { get; private set; }

        /// <summary>
        /// Posts the entry to this feed and returns it as the server stored it.
        /// </summary>
        public T Insert<T>(T entry) where T : AtomEntry, new()
        {
            T stored = new T();
            stored.Read(_service, _service.Request("POST", _postUri, entry.ToXml()));
            return stored;
        }

        protected virtual AtomEntry CreateEntry()
        {
            return new AtomEntry();
        }

        internal void Read(Service service, FeedQuery query)
        {
            _service = service;
            // Posts go to the query address with its query string cut off, so a feed read from
            // ".../private/full?start-min=..." posts to ".../private/full"; the library posts to
            // the feed's own post link instead.
            _postUri = query.BaseUri.Split('?')[0];
            XElement feed = service.Request("GET", query.Uri, null);
            NextChunk = AtomXml.Link(feed, "next");
            foreach (XElement element in feed.Elements(AtomXml.Atom + "entry"))
            {
                AtomEntry entry = CreateEntry();
                entry.Read(service, element);
                _entries.Add(entry);
            }
        }
    }

    public class AtomId
    {
        public AtomId(string absoluteUri)
        {
            AbsoluteUri = absoluteUri;
        }

        public string AbsoluteUri { get; private set; }
    }

    public class AtomUri
    {
        private string _uri;

        public AtomUri(string uri)
        {
            _uri = uri;
        }

        public override string ToString()
        {
            return _uri;
        }
    }

    public class AtomLink
    {
        public AtomLink(string absoluteUri)
        {
            AbsoluteUri = absoluteUri;
        }

        public string AbsoluteUri { get; private set; }
    }

    public enum AtomTextConstructElementType
    {
        Title
    }

    public class AtomTextConstruct
    {
        /// <summary>
        /// The element type is ignored in this stub, while the library keeps it as the construct's
        /// type.
        /// </summary>
        public AtomTextConstruct(AtomTextConstructElementType type, string text)
        {
            Text = text;
        }

        public string Text { get; set; }
    }

    public class AtomContent
    {
        public string Content { get; set; }
    }

    public enum AtomPersonType
    {
        Author
    }

    public class AtomPerson
    {
        /// <summary>
        /// Empty body: the person type is ignored here, while the library records it on the person.
        /// </summary>
        public AtomPerson(AtomPersonType type)
        {
        }

        public string Name { get; set; }
        public string Email { get; set; }
    }

    public class AtomEntry
    {
        private Service _service;
        private string _editUri;
        private List<AtomLink> _links = new List<AtomLink>();
        private List<AtomPerson> _authors = new List<AtomPerson>();

        public AtomEntry()
        {
            Title = new AtomTextConstruct(AtomTextConstructElementType.Title, string.Empty);
            Content = new AtomContent();
        }

        public AtomId Id { get; private set; }
        public AtomUri SelfUri { get; private set; }
        public AtomTextConstruct Title { get; set; }
        public AtomContent Content { get; set; }
        public DateTime Published { get; set; }
        public DateTime Updated { get; set; }

        public List<AtomLink> Links
        {
            get { return _links; }
        }

        public List<AtomPerson> Authors
        {
            get { return _authors; }
        }

        public void Delete()
        {
            _service.Request("DELETE", _editUri, null);
        }

        /// <summary>
        /// Sends this entry's fields to its edit link and takes over what the server stored.
        /// </summary>
        public AtomEntry Update()
        {
            Read(_service, _service.Request("PUT", _editUri, ToXml()));
            return this;
        }

        internal virtual XElement ToXml()
        {
            return new XElement(AtomXml.Atom + "entry",
                new XAttribute(XNamespace.Xmlns + "gd", AtomXml.Gd),
                Id == null ? null : new XElement(AtomXml.Atom + "id", Id.AbsoluteUri),
                new XElement(AtomXml.Atom + "published", AtomXml.Format(Published, false)),
                new XElement(AtomXml.Atom + "updated", AtomXml.Format(Updated, false)),
                new XElement(AtomXml.Atom + "title", Title.Text),
                new XElement(AtomXml.Atom + "content", Content.Content),
                _authors.Select(author => new XElement(AtomXml.Atom + "author",
                    new XElement(AtomXml.Atom + "name", author.Name),
                    new XElement(AtomXml.Atom + "email", author.Email))));
        }

        internal virtual void Read(Service service, XElement entry)
        {
            _service = service;
            Id = new AtomId((string)entry.Element(AtomXml.Atom + "id"));
            SelfUri = new AtomUri(AtomXml.Link(entry, "self"));
            _editUri = AtomXml.Link(entry, "edit");
            Title = new AtomTextConstruct(AtomTextConstructElementType.Title, (string)entry.Element(AtomXml.Atom + "title"));
            Content.Content = (string)entry.Element(AtomXml.Atom + "content");
            Published = AtomXml.Parse((string)entry.Element(AtomXml.Atom + "published"));
            Updated = AtomXml.Parse((string)entry.Element(AtomXml.Atom + "updated"));
            _links.Clear();
            _links.AddRange(entry.Elements(AtomXml.Atom + "link").Select(link => new AtomLink((string)link.Attribute("href"))));
            _authors.Clear();
            foreach (XElement element in entry.Elements(AtomXml.Atom + "author"))
            {
                AtomPerson author = new AtomPerson(AtomPersonType.Author);
                author.Name = (string)element.Element(AtomXml.Atom + "name");
                author.Email = (string)element.Element(AtomXml.Atom + "email");
                _authors.Add(author);
            }
        }
    }

    internal static class AtomXml
    {
        public static readonly XNamespace Atom = "http://www.w3.org/2005/Atom";
        public static readonly XNamespace Gd = "http://schemas.google.com/g/2005";

        public static string Link(XElement element, string rel)
        {
            return element.Elements(Atom + "link").Where(link => (string)link.Attribute("rel") == rel)
                .Select(link => (string)link.Attribute("href")).FirstOrDefault();
        }

        /// <summary>
        /// An all-day time is a date alone, as in gd:when; others carry the time of day.
        /// </summary>
        public static string Format(DateTime value, bool dateOnly)
        {
            return value.ToString(dateOnly ? "yyyy-MM-dd" : "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
        }

        public static DateTime Parse(string value)
        {
            return string.IsNullOrEmpty(value) ? DateTime.MinValue : DateTime.Parse(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Carriage returns are written as character references, so a recurrence's "\r\n" line
        /// ends survive the XML parser on the other side.
        /// </summary>
        public static void Write(XElement element, Stream stream)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.NewLineHandling = NewLineHandling.Entitize;
            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                element.Save(writer);
            }
        }
    }
}

namespace Google.GData.Extensions
{
    public class ExtensionCollection<T> : List<T>
    {
    }

    public class When
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public bool AllDay { get; set; }
    }

    public class Where
    {
        public string ValueString { get; set; }
    }

    public class Who
    {
        public string ValueString { get; set; }
        public string Email { get; set; }
    }

    public class Recurrence
    {
        public string Value { get; set; }
    }

    public class Reminder
    {
        /// <summary>
        /// Only minutes are kept; the library's reminder also has days, hours and a method.
        /// </summary>
        public int Minutes { get; set; }
    }
}

namespace Google.GData.Calendar
{
    using Google.GData.Client;

    public class CalendarService : Service
    {
        public CalendarService(string applicationName)
            : base(applicationName)
        {
        }

        public EventFeed Query(EventQuery feedQuery)
        {
            return (EventFeed)base.Query(feedQuery);
        }

        protected override AtomFeed CreateFeed()
        {
            return new EventFeed();
        }
    }

    public class EventQuery : FeedQuery
    {
        public EventQuery(string baseUri)
            : base(baseUri)
        {
        }

        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }

        /// <summary>
        /// The window goes out as start-min and start-max; a query left without one sends neither.
        /// </summary>
        internal override string Uri
        {
            get
            {
                if (StartTime == DateTime.MinValue && EndTime == DateTime.MinValue)
                {
                    return BaseUri;
                }
                return BaseUri + (BaseUri.Contains("?") ? "&" : "?") + "start-min=" + AtomXml.Format(StartTime, false) +
                    "&start-max=" + AtomXml.Format(EndTime, false);
            }
        }
    }

    public class EventFeed : AtomFeed
    {
        protected override AtomEntry CreateEntry()
        {
            return new EventEntry();
        }
    }

    public class EventEntry : AtomEntry
    {
        private ExtensionCollection<When> _times = new ExtensionCollection<When>();
        private ExtensionCollection<Where> _locations = new ExtensionCollection<Where>();
        private ExtensionCollection<Who> _participants = new ExtensionCollection<Who>();

        public ExtensionCollection<When> Times
        {
            get { return _times; }
        }

        public ExtensionCollection<Where> Locations
        {
            get { return _locations; }
        }

        public ExtensionCollection<Who> Participants
        {
            get { return _participants; }
        }

        public Recurrence Recurrence { get; set; }
        public Reminder Reminder { get; set; }

        internal override XElement ToXml()
        {
            XElement entry = base.ToXml();
            entry.Add(_times.Select(when => new XElement(AtomXml.Gd + "when",
                    new XAttribute("startTime", AtomXml.Format(when.StartTime, when.AllDay)),
                    new XAttribute("endTime", AtomXml.Format(when.EndTime, when.AllDay)))),
                _locations.Select(where => new XElement(AtomXml.Gd + "where", new XAttribute("valueString", where.ValueString ?? string.Empty))),
                _participants.Select(who => new XElement(AtomXml.Gd + "who",
                    new XAttribute("valueString", who.ValueString ?? string.Empty), new XAttribute("email", who.Email ?? string.Empty))),
                Recurrence == null ? null : new XElement(AtomXml.Gd + "recurrence", Recurrence.Value),
                Reminder == null ? null : new XElement(AtomXml.Gd + "reminder", new XAttribute("minutes", Reminder.Minutes)));
            return entry;
        }

        internal override void Read(Service service, XElement entry)
        {
            base.Read(service, entry);
            _times.Clear();
            foreach (XElement element in entry.Elements(AtomXml.Gd + "when"))
            {
                When when = new When();
                when.StartTime = AtomXml.Parse((string)element.Attribute("startTime"));
                when.EndTime = AtomXml.Parse((string)element.Attribute("endTime"));
                when.AllDay = ((string)element.Attribute("startTime")).Length == 10;
                _times.Add(when);
            }
            _locations.Clear();
            foreach (XElement element in entry.Elements(AtomXml.Gd + "where"))
            {
                Where where = new Where();
                where.ValueString = (string)element.Attribute("valueString");
                _locations.Add(where);
            }
            _participants.Clear();
            foreach (XElement element in entry.Elements(AtomXml.Gd + "who"))
            {
                Who who = new Who();
                who.ValueString = (string)element.Attribute("valueString");
                who.Email = (string)element.Attribute("email");
                _participants.Add(who);
            }
            XElement recurrence = entry.Element(AtomXml.Gd + "recurrence");
            Recurrence = recurrence == null ? null : new Recurrence { Value = recurrence.Value };
            XElement reminder = entry.Element(AtomXml.Gd + "reminder");
            Reminder = reminder == null ? null : new Reminder { Minutes = (int)reminder.Attribute("minutes") };
        }
    }
}
