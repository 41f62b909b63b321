// Stand-in for the app's backend: the in-memory store, loaded from seed.json at start (api.md section 4) and kept for the server's life.
#pragma warning disable CS0649 // fields filled from seed.json
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace GarviRo.Server
{
    sealed class Named
    {
        public int Id;
        public string Name;
        public string Key;
    }

    sealed class Organisation
    {
        public string Id, Name, City, Phone, Website;
    }

    sealed class Person
    {
        public int Id, CountryId, DelegateTypeId;
        public string Name, Email, Password, Token, Photo, Mobile, Designation, OrgId;
        public string Address = "", Fax = "", IndustryMainSector = "", PersonalProfile = "", CompanyProfile = "", MeetingObjective = "";
        public string FacebookURL = "", LinkedinURL = "", TwitterURL = "";
        public string Wallpaper;
        public bool IsRegComplete = true, IsMobileVisible = true, Visibility = true, IsAvailabeForChat = true;
        public bool IsMediaAutoDownload, CanEditCast, WallModerator;
        public List<int> Sectors = new(), Bookmarks = new(), Favourites = new();
    }

    sealed class MeetingDay
    {
        public int Day;
        public List<Slot> Slots = new();
    }

    sealed class Slot
    {
        public long SlotId;
        public string From, To;
        public DateTime Date;
        public string Range => From + " - " + To;
    }

    /// <summary>A B2B meeting request; State is Open, Accepted or Rejected (api.md 2.4).</summary>
    sealed class Meeting
    {
        public int Id, From, To;
        public long SlotId, VenueId;
        public string Agenda, State, Reason;
        public DateTime RequestDate;
    }

    sealed class Group
    {
        public string Id, Name, Picture;
        public int CreatedBy, Ago;
        public DateTime Created;
        public List<int> Members = new(), Admins = new();
        public Dictionary<int, DateTime> Left = new();
    }

    /// <summary>A chat message: 1:1 when Group is null (To = the peer), else a group message.</summary>
    sealed class Message
    {
        public int Id, From, To, Ago;
        public string Group, Text, Image, ImageName, Attachment, AttachmentName;
        public DateTime Time;
        public HashSet<int> Hidden = new();
    }

    /// <summary>Per (person, conversation key) chat state (api.md K1).</summary>
    sealed class ChatState
    {
        public int Person, Unread;
        public string Key;
        public bool Pinned, Muted;
        public DateTime? MuteUntil;
    }

    sealed class Post
    {
        public int Id, Author, Ago;
        public string Title, Text, Image, ImageName, Attachment, AttachmentName, Status = "Approved", Reason;
        public DateTime Time;
        public List<int> Likes = new();
    }

    sealed class Comment
    {
        public int Id, Post, Author, Ago;
        public string Text;
        public DateTime Time;
    }

    sealed class Cast
    {
        public int Id, Day;
        public string Title, Link, Start, End, Status, Section, CreatedBy, Thumbnail;
        public bool NotificationBroadcast;
        public DateTime Date, CreatedOn;
    }

    sealed class Notice
    {
        public int Id, Ago;
        public int? Person;
        public string Text;
        public DateTime Time;
    }

    sealed class Project
    {
        public string ProjectId, Description;
        public int Tab = 2, RegId, CountryId;
        public double Value;
        public List<int> Sectors = new();
    }

    sealed class Resource
    {
        public int Id, Type;
        public string Title, Brief, Author, Publisher, Keywords, Video;
        public List<int> Sectors = new();
        public List<Attachment> Attachments = new();
    }

    sealed class Attachment
    {
        public string Name, Link;
    }

    sealed class Feedback
    {
        public string Email, Name, Company, Designation, Text;
        public int Type;
    }

    sealed class Mail
    {
        public long Seq;
        public string To, Subject, Body;
        public DateTime Created;
    }

    sealed class Store
    {
        // Seed (seed.json; "{base}" in it stands for the server's base URL).
        public int EventStartInDays, EventDays;
        public List<Named> Sectors, Countries, DelegateTypes, Venues, ResourceTypes;
        public List<Organisation> Organisations;
        public List<Person> People;
        public List<MeetingDay> MeetingDays;
        public List<Meeting> Meetings;
        public List<Group> Groups;
        public List<Message> Messages;
        public List<ChatState> ChatStates;
        public List<Post> Posts;
        public List<Comment> Comments;
        public List<Cast> Casts;
        public List<Notice> Notifications;
        public List<Project> Projects;
        public List<Resource> Resources;
        public List<Feedback> Feedbacks;
        public List<string> Assets;
        public string FinalScheduleLink, ProgrammeAttachment;
        public JsonObject CustomStyles, LogInView, Dashboard, ContactUs, EventDetail, Venue, Sponsors, AppVersions, AppUpdate;
        public JsonArray Sections, RegisterButtons, FocusSectors, Exhibitors, Photos, Pdfs, Retrospective, MuteOptions;
        public JsonArray Coordinators, CoordinatorMessages, Programme, Proposals, ProjectTabs, Speakers, SocialMedia, Media;

        // Runtime state.
        public string Base;
        public DateTime Start, EventStart, ZipBuilt;
        public byte[] AssetZip;
        public Dictionary<string, Raw> Files = new();
        public List<JsonObject> Pushes = new();
        public List<Mail> Mails = new();
        public Dictionary<string, int?> DeviceTokens = new();
        public List<(int? Person, string Device)> Devices = new();
        int seq = 1000;

        public static Store Load(string baseUrl)
        {
            var path = Path.Combine(AppContext.BaseDirectory, "seed.json");
            if (!File.Exists(path))
            {
                path = Path.Combine(Path.GetDirectoryName(typeof(Store).Assembly.Location), "seed.json");
            }
            var s = JsonSerializer.Deserialize<Store>(File.ReadAllText(path).Replace("{base}", baseUrl), J.Read);
            s.Base = baseUrl;
            var now = DateTime.Now;
            s.Start = now.AddTicks(-(now.Ticks % TimeSpan.TicksPerSecond));
            s.EventStart = s.Start.Date.AddDays(s.EventStartInDays);
            foreach (var day in s.MeetingDays)
            {
                day.Slots.ForEach(slot => slot.Date = s.EventStart.AddDays(day.Day));
            }
            s.Meetings.ForEach(m => m.RequestDate = s.Start.AddDays(-2));
            s.Groups.ForEach(g => g.Created = s.Ago(g.Ago));
            s.Messages.ForEach(m => { m.Id = s.Messages.IndexOf(m) + 1; m.Time = s.Ago(m.Ago); });
            s.ChatStates.ForEach(c => c.MuteUntil = c.Muted ? DateTime.MaxValue : null);
            s.Posts.ForEach(p => p.Time = s.Ago(p.Ago));
            s.Comments.ForEach(c => { c.Id = s.Comments.IndexOf(c) + 1; c.Time = s.Ago(c.Ago); });
            s.Casts.ForEach(c => { c.Date = s.EventStart.AddDays(c.Day); c.CreatedOn = s.Start; });
            s.Notifications.ForEach(n => { n.Id = s.Notifications.IndexOf(n) + 1; n.Time = s.Ago(n.Ago); });
            s.ZipBuilt = DateTime.UtcNow;
            s.AssetZip = GarviRo.Server.Files.Zip(s.Assets.Distinct());
            return s;
        }

        DateTime Ago(int minutes) => Start.AddMinutes(-minutes);
        public DateTime EventEnd => EventStart.AddDays(EventDays - 1);
        public string FromToDate => J.D(EventStart) + " - " + J.D(EventEnd);
        public int NextId() => ++seq;

        public Person ByToken(string token) => string.IsNullOrEmpty(token) ? null : People.FirstOrDefault(p => p.Token == token);
        public Person Person(int id) => People.FirstOrDefault(p => p.Id == id);
        public Organisation Org(Person p) => Organisations.FirstOrDefault(o => o.Id == p.OrgId) ?? new Organisation();
        public string Company(Person p) => Org(p).Name;
        public string Country(int id) => Countries.FirstOrDefault(c => c.Id == id)?.Name;
        public string Sector(int id) => Sectors.FirstOrDefault(c => c.Id == id)?.Name;
        public string SectorNames(IEnumerable<int> ids) => string.Join(", ", ids.Select(Sector));
        public Slot Slot(long id) => MeetingDays.SelectMany(d => d.Slots).FirstOrDefault(s => s.SlotId == id);
        public string VenueName(long id) => Venues.FirstOrDefault(v => v.Id == id)?.Name;
        public string Url(string name) => Base + "files/" + name;

        /// <summary>The chat state of (person, key) without creating it.</summary>
        public ChatState Peek(int person, string key) => ChatStates.FirstOrDefault(c => c.Person == person && c.Key == key) ?? new ChatState();

        public ChatState Chat(int person, string key)
        {
            var state = ChatStates.FirstOrDefault(c => c.Person == person && c.Key == key);
            if (state == null)
            {
                ChatStates.Add(state = new ChatState { Person = person, Key = key });
            }
            return state;
        }

        /// <summary>Stores uploaded base64 bytes as {kind}-{seq}-{name} (api.md 3.2) and returns its URL; 400 on bad base64.</summary>
        public string Upload(string kind, string base64, string name)
        {
            byte[] bytes;
            try
            {
                bytes = Convert.FromBase64String(base64);
            }
            catch (FormatException)
            {
                throw new ApiError(400);
            }
            var file = $"{kind}-{NextId()}-{Regex.Replace(string.IsNullOrEmpty(name) ? "file" : name, "[^A-Za-z0-9._-]", "_")}";
            Files[file] = new Raw(bytes, GarviRo.Server.Files.Type(file));
            return Url(file);
        }

        /// <summary>A file value from a request: an existing URL of ours is kept, base64 is stored, empty is none.</summary>
        public string FileValue(string kind, string value, string name)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            return value.StartsWith(Base, StringComparison.Ordinal) ? value : Upload(kind, value, name);
        }

        public Notice Notify(int? person, string text)
        {
            var n = new Notice { Id = NextId(), Person = person, Text = text, Time = DateTime.Now };
            Notifications.Add(n);
            return n;
        }

        /// <summary>Queues one push record (api.md section 5); to = null is a broadcast.</summary>
        public void Push(int? to, string type, string id, string groupId, string title, string body, string jsonMainBody = "")
        {
            var tokens = DeviceTokens.Where(t => to == null ? t.Value != null : t.Value == to).Select(t => (JsonNode)t.Key).ToArray();
            Pushes.Add(new JsonObject
            {
                ["Seq"] = (long)Pushes.Count + 1,
                ["CreatedOn"] = J.Iso(DateTime.Now),
                ["ToPersonId"] = to,
                ["DeviceTokens"] = new JsonArray(tokens),
                ["Data"] = new JsonObject { ["Type"] = type, ["Id"] = id, ["GroupId"] = groupId, ["Title"] = title, ["JsonMainBody"] = jsonMainBody },
                ["Notification"] = new JsonObject { ["Title"] = title, ["Body"] = body },
            });
        }

        public void SendMail(string to, string subject, string body)
        {
            Mails.Add(new Mail { Seq = Mails.Count + 1, To = to, Subject = subject, Body = body, Created = DateTime.Now });
        }
    }
}
