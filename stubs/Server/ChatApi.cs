// Stand-in for the app's backend: chat conversations, messages, groups, contacts and chat settings (api.md 2.6, rules K1-K8).
using System.Globalization;
using System.Text.Json;

namespace GarviRo.Server
{
    static class ChatApi
    {
        const int PageSize = 20;

        /// <summary>K1: the conversation key of a message for a viewer (peer id, or group id).</summary>
        static string Key(Message m, int viewer) => m.Group ?? (m.From == viewer ? m.To : m.From).ToString();

        static Group Group(Store s, string id) => s.Groups.FirstOrDefault(g => g.Id == id);

        static bool Visible(Store s, Message m, int viewer)
        {
            if (m.Hidden.Contains(viewer))
            {
                return false;
            }
            if (m.Group == null)
            {
                return m.From == viewer || m.To == viewer;
            }
            var g = Group(s, m.Group);
            return g != null && (g.Members.Contains(viewer) || g.Left.TryGetValue(viewer, out var left) && m.Time <= left);
        }

        static string Stamp(DateTime t) => t.Date == DateTime.Today ? J.T(t) : t.ToString("dd MMM, HH:mm", CultureInfo.InvariantCulture);
        static string Summary(Message m) => m.Image != null ? "Photo" : m.Attachment != null ? "Attachment: " + m.AttachmentName : m.Text;

        /// <summary>A ChatDetail as the viewer sees it (own: Send*, others: Receive*).</summary>
        static object Detail(Store s, Message m, int viewer)
        {
            var own = m.From == viewer;
            var type = m.Image != null ? (own ? "SendMedia" : "ReceiveMedia")
                : m.Attachment != null ? (own ? "SendAttachment" : "ReceivceAttachment")
                : own ? "Send" : "Receive";
            return new
            {
                MessageID = m.Id, Message = m.Text ?? "", MessageType = type, Time = Stamp(m.Time), MediaSourceLink = m.Image, MediaName = m.ImageName,
                AttachmentLink = m.Attachment, m.AttachmentName, SenderName = s.Person(m.From)?.Name,
            };
        }

        static object Contact(Store s, Person p) => new { ContactName = p.Name, p.Designation, ProfilePicture = p.Photo, OrgName = s.Company(p), ContactId = p.Id.ToString() };

        static object GroupInfo(Store s, Group g, int viewer) => new
        {
            GroupId = g.Id, GroupName = g.Name, GroupProfile = g.Picture ?? "GroupIcon.png", CreatedBy = s.Person(g.CreatedBy)?.Name,
            groupMedias = s.Messages.Where(m => m.Group == g.Id && m.Image != null && Visible(s, m, viewer)).OrderByDescending(m => m.Time).ThenByDescending(m => m.Id)
                .Select(m => new { m.Image, ThumbImage = m.Image }),
            MemberDetailLists = g.Members.Select(s.Person).Select(p => new
            {
                ProfileImage = p.Photo, MemberName = p.Name, p.Designation, Organization = s.Company(p), IsAdmin = g.Admins.Contains(p.Id),
            }),
        };

        public static void Map(ServerHost h)
        {
            h.Map("POST", "Chat/GetChatData", 'U', c =>
            {
                var s = c.S;
                var me = c.Me.Id;
                var visible = s.Messages.Where(m => Visible(s, m, me)).OrderBy(m => m.Time).ThenBy(m => m.Id).ToList();
                var rows = visible.Where(m => m.Group == null).GroupBy(m => Key(m, me)).Select(g =>
                {
                    var peer = s.Person(int.Parse(g.Key));
                    return (Key: g.Key, IsGroup: false, peer.Name, Image: peer.Photo, Last: g.Last(), Activity: g.Last().Time);
                }).ToList();
                foreach (var g in s.Groups.Where(g => g.Members.Contains(me)))
                {
                    var last = visible.LastOrDefault(m => m.Group == g.Id);
                    rows.Add((g.Id, true, g.Name, g.Picture ?? "", last, last?.Time ?? g.Created));
                }
                var ordered = rows.OrderByDescending(r => s.Peek(me, r.Key).Pinned).ThenByDescending(r => r.Activity).ThenByDescending(r => r.Last?.Id ?? 0);
                return J.Page(ordered, c.Long("PageIndex"), PageSize).Select(r =>
                {
                    var state = s.Peek(me, r.Key);
                    return new
                    {
                        ChatFromContactId = r.Key, ChatFromPerson = r.Name, ProfileImage = r.Image, LastUpdate = J.Iso(r.Activity),
                        CurrentChatMSG = r.Last == null ? "" : Summary(r.Last), TotalUnRead = state.Unread,
                        MSGDATE = r.Activity.Date == DateTime.Today ? J.T(r.Activity) : J.D(r.Activity), IsPinned = state.Pinned,
                        IsMute = state.MuteUntil > DateTime.Now, r.IsGroup,
                    };
                }).ToList();
            });
            h.Map("POST", "Chat/GetChatDetailData", 'U', c =>
            {
                var s = c.S;
                var me = c.Me.Id;
                var key = c.Str("ToContactId") ?? "";
                string profile;
                bool available;
                if (c.Bool("IsGroup") || key.StartsWith("G"))
                {
                    var g = Group(s, key) ?? throw new ApiError(404);
                    if (!g.Members.Contains(me) && !g.Left.ContainsKey(me))
                    {
                        throw new ApiError(404);
                    }
                    profile = g.Picture ?? "";
                    available = g.Members.Contains(me);
                }
                else
                {
                    var peer = c.Person(key) ?? throw new ApiError(404);
                    profile = peer.Photo;
                    available = peer.IsAvailabeForChat;
                }
                var page = J.Page(s.Messages.Where(m => Visible(s, m, me) && Key(m, me) == key).OrderByDescending(m => m.Time).ThenByDescending(m => m.Id), c.Long("PageIndex"), PageSize);
                page.Reverse();
                c.Header("IsAllowed", c.Me.IsAvailabeForChat ? "true" : "false");
                return new { ChatDetail = page.Select(m => Detail(s, m, me)), UserProfile = profile, IsAvailable = available };
            });
            h.Map("POST", "Chat/InsertUpdateChatDetails", 'U', c =>
            {
                var s = c.S;
                var me = c.Me;
                string text = c.Str("Message"), image = c.Str("ImageSource"), attachment = c.Str("Attachment"), key = c.Str("ContactId") ?? "";
                if (string.IsNullOrEmpty(text) && string.IsNullOrEmpty(image) && string.IsNullOrEmpty(attachment))
                {
                    throw new ApiError(400);
                }
                Group g = null;
                Person peer = null;
                List<int> recipients;
                if (c.Bool("IsGroup") || key.StartsWith("G"))
                {
                    g = Group(s, key) ?? throw new ApiError(404);
                    recipients = g.Members.Where(id => id != me.Id).ToList();
                }
                else
                {
                    peer = c.Person(key);
                    recipients = new List<int> { peer?.Id ?? 0 };
                }
                if (!me.IsAvailabeForChat || (g != null ? !g.Members.Contains(me.Id) : peer == null || peer.Id == me.Id || !peer.IsAvailabeForChat))
                {
                    throw new ApiError(403);
                }
                var m = new Message { Id = s.NextId(), From = me.Id, To = peer?.Id ?? 0, Group = g?.Id, Text = text ?? "", Time = DateTime.Now };
                if (!string.IsNullOrEmpty(image))
                {
                    m.Image = s.Upload("chat", image, c.Str("ImageName"));
                    m.ImageName = c.Str("ImageName");
                }
                if (!string.IsNullOrEmpty(attachment))
                {
                    m.Attachment = s.Upload("chat", attachment, c.Str("AttachmentName"));
                    m.AttachmentName = c.Str("AttachmentName");
                }
                s.Messages.Add(m);
                foreach (var r in recipients)
                {
                    var state = s.Chat(r, g?.Id ?? me.Id.ToString());
                    state.Unread++;
                    if (!(state.MuteUntil > DateTime.Now))
                    {
                        s.Push(r, g == null ? "chat" : "groupchat", m.Id.ToString(), g?.Id ?? me.Id.ToString(), g?.Name ?? me.Name, Summary(m),
                            JsonSerializer.Serialize(Detail(s, m, r), J.Write));
                    }
                }
                return Detail(s, m, me.Id);
            });
            h.Map("GET", "Chat/ResetCounter", 'U', c =>
            {
                c.S.Chat(c.Me.Id, c.Query("ContactIdTo") ?? "").Unread = 0;
                return true;
            });
            h.Map("POST", "Chat/SearchContact", 'U', c =>
            {
                var s = c.S;
                string org = c.Str("OrgName"), name = c.Str("ContactName"), sector = c.Str("Sectors"), city = c.Str("City");
                var found = s.People.Where(p => p.Id != c.Me.Id
                    && (string.IsNullOrEmpty(org) || p.OrgId == org || J.Same(s.Company(p), org))
                    && (string.IsNullOrEmpty(sector) || p.Sectors.Any(id => id.ToString() == sector))
                    && (string.IsNullOrEmpty(name) || J.Has(p.Name, name))
                    && (string.IsNullOrEmpty(city) || J.Same(s.Org(p).City, city))).OrderBy(p => p.Name);
                return J.Page(found, c.Long("PageIndex"), PageSize).Select(p => Contact(s, p));
            });
            h.Map("GET", "Chat/GetFavouriteForChat", 'U', c =>
                J.Page(c.Me.Favourites.Select(c.S.Person).OrderBy(p => p.Name), c.QLong("PageIndex"), PageSize).Select(p => Contact(c.S, p)));
            h.Map("POST", "Chat/FavouriteForChat", 'U', c =>
            {
                var x = c.Person(c.Str("FavouriteContact")) ?? throw new ApiError(404);
                c.Me.Favourites.Remove(x.Id);
                if (c.Bool("IsFavourite"))
                {
                    c.Me.Favourites.Add(x.Id);
                }
                return true;
            });
            h.Map("POST", "Chat/UpdateAvailableForChat", 'U', c =>
            {
                c.Me.IsAvailabeForChat = (c.Query("AvailabeChat") != null ? c.QLong("AvailabeChat") : J.Long(c.Body)) == 1;
                return true;
            });
            h.Map("POST", "Chat/UpdateDownloadChatMediaSetting", 'U', c =>
            {
                c.Me.IsMediaAutoDownload = c.QLong("DownloadChatMedia") == 1;
                return true;
            });
            h.Map("POST", "Chat/GetAvailableForChat", 'U', c => new[] { new { c.Me.IsAvailabeForChat, c.Me.IsMediaAutoDownload } });
            h.Map("GET", "Committees/Members/{ContactId}", 'U', c =>
            {
                var p = c.Person(c.Route("ContactId")) ?? throw new ApiError(404);
                return new
                {
                    ContactId = p.Id.ToString(), p.Name, p.Designation, CompanyName = c.S.Company(p), Mobile = p.IsMobileVisible ? p.Mobile : "", p.Email,
                    ProfofileImageSource = p.Photo, p.FacebookURL, p.LinkedinURL, p.TwitterURL, Profile = p.PersonalProfile, IsFavourite = c.Me.Favourites.Contains(p.Id),
                };
            });
            h.Map("GET", "Chat/Chat_UnreadMsgCount", 'U', c => c.S.ChatStates.Where(x => x.Person == c.Me.Id).Sum(x => x.Unread));
            h.Map("POST", "Chat/UpdateWallpaperForChat", 'U', c =>
            {
                var image = c.Str("SetWallpaper");
                c.Me.Wallpaper = string.IsNullOrEmpty(image) ? null : c.S.Upload("wallpaper", image, c.Str("WallpaperName"));
                return new[] { new { SetWallpaper = c.Me.Wallpaper ?? c.S.Url("default-wallpaper.png") } };
            });
            h.Map("GET", "Chat/GetWallpaperChat", 'U', c => c.Me.Wallpaper ?? c.S.Url("default-wallpaper.png"));
            h.Map("GET", "Master/Sector", 'P', c => new { Sectors = c.S.Sectors.Select(x => new { SectorId = x.Id.ToString(), SectorName = x.Name }) });
            h.Map("GET", "GetCategoryList", 'P', c => new { Sectors = c.S.Sectors.Select(x => new { SectorId = x.Id.ToString(), SectorName = x.Name, IsSelected = false }) });
            h.Map("POST", "SignUp/Organisations", 'P', c =>
            {
                var s = c.S;
                string name = c.Str("Organisation"), city = c.Str("City"), sector = c.Str("sector");
                return new
                {
                    OrganisationsList = s.Organisations.Where(o => (string.IsNullOrEmpty(name) || J.Has(o.Name, name)) && (string.IsNullOrEmpty(city) || J.Same(o.City, city))
                            && (string.IsNullOrEmpty(sector) || s.People.Any(p => p.OrgId == o.Id && p.Sectors.Any(id => id.ToString() == sector))))
                        .Select(o => new { CompanyName = o.Name, OrganisationTypeId = o.Id }),
                    SearchFor = "",
                };
            });
            h.Map("POST", "Chat/UpdateChatPinnned", 'U', c =>
            {
                var keys = c.Strs("ToId") ?? new List<string>();
                var pin = c.Bool("IsPinned");
                if (pin && c.S.ChatStates.Where(x => x.Person == c.Me.Id && x.Pinned).Select(x => x.Key).Union(keys).Count() > 3)
                {
                    return false;
                }
                keys.ForEach(k => c.S.Chat(c.Me.Id, k).Pinned = pin);
                return true;
            });
            h.Map("POST", "Chat/InsertUpdateMuteChatContact", 'U', c =>
            {
                var until = c.Bool("IsMute") ? c.Date("MuteFor") ?? DateTime.MaxValue : (DateTime?)null;
                (c.Strs("MuteTo") ?? new List<string>()).ForEach(k => c.S.Chat(c.Me.Id, k).MuteUntil = until);
                return true;
            });
            h.Map("GET", "Chat/GetMuteForNotification", 'U', c => new { MuteForDetail = c.S.MuteOptions });
            h.Map("POST", "Chat/CreateGroupChat", 'U', c =>
            {
                var s = c.S;
                var members = (c.Strs("GroupMembers") ?? new List<string>()).Select(c.Person).ToList();
                var others = members.Where(p => p != null && p.Id != c.Me.Id).Select(p => p.Id).Distinct().ToList();
                if (string.IsNullOrWhiteSpace(c.Str("GroupName")) || members.Contains(null) || others.Count == 0)
                {
                    throw new ApiError(400);
                }
                var g = new Group { Id = "G" + s.NextId(), Name = c.Str("GroupName"), CreatedBy = c.Me.Id, Created = DateTime.Now, Admins = { c.Me.Id } };
                g.Members.Add(c.Me.Id);
                g.Members.AddRange(others);
                if (!string.IsNullOrEmpty(c.Str("GroupProfile")))
                {
                    g.Picture = s.Upload("group", c.Str("GroupProfile"), c.Str("GroupProfileImageName"));
                }
                s.Groups.Add(g);
                return GroupInfo(s, g, c.Me.Id);
            });
            h.Map("POST", "Chat/GetGroupDeatil", 'U', c =>
            {
                var g = Group(c.S, c.Str("GroupId")) ?? throw new ApiError(404);
                if (!g.Members.Contains(c.Me.Id) && !g.Left.ContainsKey(c.Me.Id))
                {
                    throw new ApiError(403);
                }
                return GroupInfo(c.S, g, c.Me.Id);
            });
            h.Map("POST", "Chat/LeftGroupMembership", 'U', c =>
            {
                var g = Group(c.S, c.Str("GroupId"));
                if (g == null || !g.Members.Remove(c.Me.Id))
                {
                    return false;
                }
                g.Left[c.Me.Id] = DateTime.Now;
                g.Admins.Remove(c.Me.Id);
                if (g.Members.Count == 0)
                {
                    c.S.Groups.Remove(g);
                }
                else if (!g.Admins.Any(g.Members.Contains))
                {
                    g.Admins.Add(g.Members[0]);
                }
                return true;
            });
            h.Map("POST", "Chat/UpdateGroupName", 'U', c =>
            {
                var g = Group(c.S, c.Str("GroupId"));
                if (g == null || !g.Members.Contains(c.Me.Id) || string.IsNullOrWhiteSpace(c.Str("GroupName")))
                {
                    return false;
                }
                g.Name = c.Str("GroupName");
                return true;
            });
            h.Map("POST", "Chat/UpdateGroupImage", 'U', c =>
            {
                var g = Group(c.S, c.Str("GroupId")) ?? throw new ApiError(404);
                if (!g.Members.Contains(c.Me.Id))
                {
                    throw new ApiError(403);
                }
                var content = c.Str("NEWGroupImageContent");
                g.Picture = string.IsNullOrEmpty(content) ? null : c.S.Upload("group", content, c.Str("NEwGroupImageName"));
                return g.Picture ?? "GroupIcon.png";
            });
            h.Map("POST", "Chat/DeleteChatMedia", 'U', c =>
            {
                var ids = (c.Strs("MSGId") ?? new List<string>()).Select(J.Long).ToList();
                foreach (var m in c.S.Messages.Where(m => ids.Contains(m.Id) && Visible(c.S, m, c.Me.Id)))
                {
                    m.Hidden.Add(c.Me.Id);
                }
                return true;
            });
        }
    }
}
