// Stand-in for the Windows Mobile device's appointment store (Microsoft.WindowsMobile.PocketOutlook).
// The device API can't be had off the phone, so this keeps the appointments in one XML file,
// ApplicationData/PocketOutlook/Appointments.xml, with only the members GMobileSync calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.WindowsMobile.PocketOutlook.Exceptions;

namespace Microsoft.WindowsMobile.PocketOutlook.Exceptions
{
    public class ItemNotFoundException : Exception
    {
        public ItemNotFoundException(ItemId id)
            : base("No appointment has the id " + id + ".")
        {
        }
    }
}

namespace Microsoft.WindowsMobile.PocketOutlook
{
    public enum RecurrenceType
    {
        NoRecurrence,
        Daily,
        Weekly,
        Monthly,
        MonthByNumber,
        Yearly,
        YearByNumber
    }

    [Flags]
    public enum DaysOfWeek
    {
        Sunday = 1,
        Monday = 2,
        Tuesday = 4,
        Wednesday = 8,
        Thursday = 16,
        Friday = 32,
        Saturday = 64
    }

    public enum Month
    {
        January = 1, February, March, April, May, June,
        July, August, September, October, November, December
    }

    public class OutlookSession
    {
        private AppointmentFolder _appointments = new AppointmentFolder();

        public AppointmentFolder Appointments
        {
            get { return _appointments; }
        }
    }

    public class AppointmentFolder
    {
        private AppointmentCollection _items = new AppointmentCollection();

        public AppointmentCollection Items
        {
            get { return _items; }
        }
    }

    public class AppointmentCollection : IEnumerable
    {
        public void Add(Appointment appointment)
        {
            appointment.Update();
        }

        /// <summary>
        /// Each enumeration reads the store anew, so it holds copies as they are stored now.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return AppointmentStore.Read().Root.Elements("appointment")
                .Select(element => new Appointment(element)).ToList().GetEnumerator();
        }
    }

    public class ItemId
    {
        private int _value;

        public ItemId(int value)
        {
            _value = value;
        }

        public override string ToString()
        {
            return _value.ToString();
        }

        internal int Value
        {
            get { return _value; }
        }
    }

    public class Recipient
    {
        public Recipient(string name, string address)
        {
            Name = name;
            Address = address;
        }

        public string Name { get; set; }
        public string Address { get; set; }
    }

    public class RecipientCollection : List<Recipient>
    {
        public void Remove(int index)
        {
            RemoveAt(index);
        }
    }

    public class PropertyCollection
    {
        private Dictionary<string, Type> _types = new Dictionary<string, Type>();
        private Dictionary<string, object> _values = new Dictionary<string, object>();

        public bool Contains(string name)
        {
            return _types.ContainsKey(name);
        }

        public bool Add(string name, Type type)
        {
            if (Contains(name))
            {
                return false;
            }
            _types[name] = type;
            return true;
        }

        public object this[string name]
        {
            get { return _values.ContainsKey(name) ? _values[name] : null; }
            set { _values[name] = value; }
        }

        internal IEnumerable<XElement> ToXml()
        {
            return _types.Select(pair => new XElement("property",
                new XAttribute("name", pair.Key), new XAttribute("type", pair.Value.FullName),
                this[pair.Key] == null ? null : Convert.ToString(this[pair.Key])));
        }

        internal void FromXml(XElement element)
        {
            Type type = Type.GetType((string)element.Attribute("type"));
            Add((string)element.Attribute("name"), type);
            if (!element.IsEmpty)
            {
                this[(string)element.Attribute("name")] = Convert.ChangeType(element.Value, type);
            }
        }
    }

    public class RecurrencePattern
    {
        public RecurrenceType RecurrenceType { get; set; }
        public int DayOfMonth { get; set; }
        public Month MonthOfYear { get; set; }
        public DaysOfWeek DaysOfWeekMask { get; set; }
        public int Interval { get; set; }
        public int Instance { get; set; }
        public DateTime PatternStartDate { get; set; }
        public DateTime PatternEndDate { get; set; }
        public bool NoEndDate { get; set; }

        public RecurrencePattern()
        {
            Clear();
        }

        public void Clear()
        {
            RecurrenceType = RecurrenceType.NoRecurrence;
            DayOfMonth = 0;
            MonthOfYear = Month.January;
            DaysOfWeekMask = 0;
            Interval = 1;
            Instance = 0;
            PatternStartDate = DateTime.MinValue;
            PatternEndDate = DateTime.MinValue;
            NoEndDate = false;
        }
    }

    public class Appointment
    {
        private ItemId _itemId = new ItemId(0);
        private PropertyCollection _properties = new PropertyCollection();
        private RecipientCollection _recipients = new RecipientCollection();
        private RecurrencePattern _recurrencePattern = new RecurrencePattern();

        public string Subject { get; set; }
        public string Body { get; set; }
        public string Location { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public bool AllDayEvent { get; set; }
        public bool ReminderSet { get; set; }
        public bool ReminderDialog { get; set; }
        public bool ReminderLed { get; set; }
        public bool ReminderSound { get; set; }
        public int ReminderMinutesBeforeStart { get; set; }

        /// <summary>
        /// A new appointment is not stored until it is added or updated; its id is 0 until then.
        /// </summary>
        public Appointment()
        {
            Subject = Body = Location = string.Empty;
            Start = End = DateTime.Now;
        }

        /// <summary>
        /// Loads a copy of the stored appointment; changes reach the store through Update().
        /// </summary>
        public Appointment(ItemId itemId)
            : this(AppointmentStore.Find(AppointmentStore.Read(), itemId))
        {
        }

        internal Appointment(XElement element)
        {
            _itemId = new ItemId((int)element.Attribute("id"));
            Subject = (string)element.Attribute("subject") ?? string.Empty;
            Body = (string)element.Attribute("body") ?? string.Empty;
            Location = (string)element.Attribute("location") ?? string.Empty;
            Start = (DateTime)element.Attribute("start");
            End = (DateTime)element.Attribute("end");
            AllDayEvent = (bool?)element.Attribute("allDay") ?? false;
            ReminderSet = (bool?)element.Attribute("reminderSet") ?? false;
            ReminderDialog = (bool?)element.Attribute("reminderDialog") ?? false;
            ReminderLed = (bool?)element.Attribute("reminderLed") ?? false;
            ReminderSound = (bool?)element.Attribute("reminderSound") ?? false;
            ReminderMinutesBeforeStart = (int?)element.Attribute("reminderMinutes") ?? 0;
            foreach (XElement recipient in element.Elements("recipient"))
            {
                _recipients.Add(new Recipient((string)recipient.Attribute("name"), (string)recipient.Attribute("address")));
            }
            foreach (XElement property in element.Elements("property"))
            {
                _properties.FromXml(property);
            }
            XElement recurrence = element.Element("recurrence");
            if (recurrence != null)
            {
                _recurrencePattern.RecurrenceType = (RecurrenceType)Enum.Parse(typeof(RecurrenceType), (string)recurrence.Attribute("type"));
                _recurrencePattern.DayOfMonth = (int)recurrence.Attribute("dayOfMonth");
                _recurrencePattern.MonthOfYear = (Month)Enum.Parse(typeof(Month), (string)recurrence.Attribute("month"));
                _recurrencePattern.DaysOfWeekMask = (DaysOfWeek)Enum.Parse(typeof(DaysOfWeek), (string)recurrence.Attribute("daysOfWeek"));
                _recurrencePattern.Interval = (int)recurrence.Attribute("interval");
                _recurrencePattern.Instance = (int?)recurrence.Attribute("instance") ?? 0;
                _recurrencePattern.PatternStartDate = (DateTime)recurrence.Attribute("patternStart");
                _recurrencePattern.PatternEndDate = (DateTime)recurrence.Attribute("patternEnd");
                _recurrencePattern.NoEndDate = (bool)recurrence.Attribute("noEndDate");
            }
        }

        public ItemId ItemId
        {
            get { return _itemId; }
        }

        public TimeSpan Duration
        {
            get { return End.Subtract(Start); }
            set { End = Start.Add(value); }
        }

        public PropertyCollection Properties
        {
            get { return _properties; }
        }

        public RecipientCollection Recipients
        {
            get { return _recipients; }
        }

        public RecurrencePattern RecurrencePattern
        {
            get { return _recurrencePattern; }
        }

        /// <summary>
        /// Writes this appointment to the store, giving it the next free id if it has none yet.
        /// </summary>
        public void Update()
        {
            lock (typeof(AppointmentStore))
            {
                XDocument store = AppointmentStore.Read();
                if (_itemId.Value == 0)
                {
                    _itemId = new ItemId(store.Root.Elements("appointment").Select(e => (int)e.Attribute("id")).DefaultIfEmpty(0).Max() + 1);
                }
                else
                {
                    AppointmentStore.Find(store, _itemId).Remove();
                }
                store.Root.Add(ToXml());
                AppointmentStore.Write(store);
            }
        }

        public void Delete()
        {
            lock (typeof(AppointmentStore))
            {
                XDocument store = AppointmentStore.Read();
                AppointmentStore.Find(store, _itemId).Remove();
                AppointmentStore.Write(store);
            }
        }

        private XElement ToXml()
        {
            XElement element = new XElement("appointment",
                new XAttribute("id", _itemId.Value),
                new XAttribute("subject", Subject ?? string.Empty),
                new XAttribute("body", Body ?? string.Empty),
                new XAttribute("location", Location ?? string.Empty),
                new XAttribute("start", Start),
                new XAttribute("end", End),
                new XAttribute("allDay", AllDayEvent),
                new XAttribute("reminderSet", ReminderSet),
                new XAttribute("reminderDialog", ReminderDialog),
                new XAttribute("reminderLed", ReminderLed),
                new XAttribute("reminderSound", ReminderSound),
                new XAttribute("reminderMinutes", ReminderMinutesBeforeStart),
                _recipients.Select(r => new XElement("recipient", new XAttribute("name", r.Name ?? string.Empty), new XAttribute("address", r.Address ?? string.Empty))),
                _properties.ToXml());
            if (_recurrencePattern.RecurrenceType != RecurrenceType.NoRecurrence)
            {
                element.Add(new XElement("recurrence",
                    new XAttribute("type", _recurrencePattern.RecurrenceType),
                    new XAttribute("dayOfMonth", _recurrencePattern.DayOfMonth),
                    new XAttribute("month", _recurrencePattern.MonthOfYear),
                    new XAttribute("daysOfWeek", _recurrencePattern.DaysOfWeekMask),
                    new XAttribute("interval", _recurrencePattern.Interval),
                    new XAttribute("instance", _recurrencePattern.Instance),
                    new XAttribute("patternStart", _recurrencePattern.PatternStartDate),
                    new XAttribute("patternEnd", _recurrencePattern.PatternEndDate),
                    new XAttribute("noEndDate", _recurrencePattern.NoEndDate)));
            }
            return element;
        }
    }

    internal static class AppointmentStore
    {
        public static string FilePath
        {
            get
            {
                return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PocketOutlook"), "Appointments.xml");
            }
        }

        public static XDocument Read()
        {
            lock (typeof(AppointmentStore))
            {
                return File.Exists(FilePath) ? XDocument.Load(FilePath) : new XDocument(new XElement("appointments"));
            }
        }

        public static void Write(XDocument store)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            store.Save(FilePath);
        }

        public static XElement Find(XDocument store, ItemId itemId)
        {
            XElement element = store.Root.Elements("appointment").FirstOrDefault(e => (int)e.Attribute("id") == itemId.Value);
            if (element == null)
            {
                throw new ItemNotFoundException(itemId);
            }
            return element;
        }
    }
}
