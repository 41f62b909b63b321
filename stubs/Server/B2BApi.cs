// Stand-in for the app's backend: delegates, B2B meeting requests and My Schedule (api.md 2.4 and 2.5, rules M1-M10).
namespace GarviRo.Server
{
    static class B2BApi
    {
        static readonly string[] StatusNames = { "SentRequest", "Accepted", "Rejected", "Pending" };
        const string VenueOccupied = "The selected venue is no longer available for this slot. Please reschedule.";

        static bool Live(Meeting m) => m.State != "Rejected";
        static bool Party(Meeting m, int person) => m.From == person || m.To == person;
        static int Other(Meeting m, int person) => m.From == person ? m.To : m.From;

        /// <summary>M1: the meeting's status as the viewer sees it (MeetingStatusType).</summary>
        static int ViewerStatus(Meeting m, int viewer) => m.State == "Accepted" ? 1 : m.State == "Rejected" ? 2 : m.From == viewer ? 0 : 3;

        /// <summary>M2: a person is busy in a slot when party of an Open or Accepted request there.</summary>
        static bool Busy(Store s, int person, long slotId, Meeting except) =>
            s.Meetings.Any(m => m != except && Live(m) && m.SlotId == slotId && Party(m, person));

        /// <summary>M2: a venue is taken in a slot only by an Accepted request.</summary>
        static bool VenueTaken(Store s, long slotId, long venueId, Meeting except) =>
            s.Meetings.Any(m => m != except && m.State == "Accepted" && m.SlotId == slotId && m.VenueId == venueId);

        static string When(Store s, Meeting m)
        {
            var slot = s.Slot(m.SlotId);
            return J.D(slot.Date) + ", " + slot.Range;
        }

        /// <summary>M9: the delegate flags of X for caller C (C may be null when signed out).</summary>
        public static (bool IsSendedRequest, bool IsBookmarked, bool IsNotAvailableForMeeting, string RequestText) Flags(Store s, Person me, Person x)
        {
            var link = me == null ? null : s.Meetings.Where(m => Live(m) && Party(m, me.Id) && Party(m, x.Id) && me.Id != x.Id)
                .OrderBy(m => m.State == "Accepted" ? 0 : 1).FirstOrDefault();
            var text = link == null ? "" : link.State == "Accepted" ? "Meeting scheduled on " + When(s, link) : link.From == me.Id ? "Request sent" : "Request received";
            var maySend = me != null && x.Id != me.Id && x.Visibility && me.Visibility && link == null;
            return (maySend, me?.Bookmarks.Contains(x.Id) == true, !x.Visibility, text);
        }

        static object Delegate(Store s, Person me, Person x)
        {
            var f = Flags(s, me, x);
            return new
            {
                RegId = x.Id, FullName = x.Name, x.Designation, CompanyName = s.Company(x), Country = s.Country(x.CountryId), ImageLink = x.Photo,
                Mobile = x.IsMobileVisible ? x.Mobile : "", x.IsMobileVisible, f.IsBookmarked, f.IsSendedRequest, f.IsNotAvailableForMeeting, f.RequestText,
                x.IndustryMainSector, x.PersonalProfile, x.CompanyProfile, x.MeetingObjective,
            };
        }

        static object Request(Store s, Meeting m, int viewer)
        {
            var other = s.Person(Other(m, viewer));
            var slot = s.Slot(m.SlotId);
            var occupied = m.State == "Open" && VenueTaken(s, m.SlotId, m.VenueId, m);
            return new
            {
                Id = other.Id.ToString(), FullName = other.Name, other.Designation, Company = s.Company(other), Image = other.Photo,
                Country = s.Country(other.CountryId), Mobile = other.IsMobileVisible ? other.Mobile : "", other.IsMobileVisible,
                StatusTypeId = ViewerStatus(m, viewer), Meeting_req_id = m.Id, PraposedDate = J.D(slot.Date), PraposedTime = slot.Range,
                Venue = s.VenueName(m.VenueId), MeetingObjective = m.Agenda, SentOn = When(s, m), Reason = m.Reason ?? "",
                IsVenueOccupied = occupied, VenueOccupiedText = occupied ? VenueOccupied : "", Requestby = s.Person(m.From).Name,
                Time = slot.Range, IsAvailableForMeeting = other.Visibility,
            };
        }

        /// <summary>Personal notification and b2b push to a party (section 5).</summary>
        static void Tell(Store s, int person, string text)
        {
            var n = s.Notify(person, text);
            s.Push(person, "b2b", n.Id.ToString(), "", "B2B meeting", text);
        }

        /// <summary>M4's checks for a new request by me to regId; null when it may be created. R (except) no longer blocks.</summary>
        static string Check(Store s, Person me, int regId, DateTime? date, long slotId, long venueId, string agenda, Meeting except)
        {
            var invitee = s.Person(regId);
            var slot = s.Slot(slotId);
            if (regId == me.Id)
            {
                return "You cannot send a meeting request to yourself.";
            }
            if (invitee == null)
            {
                return "The selected delegate does not exist.";
            }
            if (!invitee.Visibility)
            {
                return "This delegate is not available for B2B meetings.";
            }
            if (!me.Visibility)
            {
                return "You are marked as not available for B2B meetings.";
            }
            if (s.Meetings.Any(m => m != except && Live(m) && Party(m, me.Id) && Party(m, regId)))
            {
                return "A meeting request with this delegate is already open.";
            }
            if (slot == null || date?.Date != slot.Date || Busy(s, me.Id, slotId, except) || Busy(s, regId, slotId, except))
            {
                return "The selected slot is no longer available.";
            }
            if (s.VenueName(venueId) == null || VenueTaken(s, slotId, venueId, except))
            {
                return "The selected venue is no longer available.";
            }
            return string.IsNullOrWhiteSpace(agenda) ? "Please enter the meeting agenda." : null;
        }

        public static void Map(ServerHost h)
        {
            h.Map("POST", "Delegate/GetDelegateData", 'U', c =>
            {
                var s = c.S;
                var me = c.Me;
                var text = new[] { c.Str("Name"), c.Str("Sector"), c.Str("Country") }.FirstOrDefault(t => !string.IsNullOrWhiteSpace(t));
                var type = c.Field("ParticipantTypeId") == null ? -1 : c.Long("ParticipantTypeId");
                var found = s.People.Where(p => p.Id != me.Id && (!c.Bool("IsShortList") || me.Bookmarks.Contains(p.Id))
                        && (type == -1 || p.DelegateTypeId == type)
                        && (text == null || J.Has(p.Name, text) || J.Has(s.Company(p), text) || J.Has(s.Country(p.CountryId), text) || p.Sectors.Any(id => J.Has(s.Sector(id), text))))
                    .OrderBy(p => p.Name).ToList();
                return new { B2BdelegateModelApp = J.Page(found, c.Long("PageIndex"), c.Long("PageSize")).Select(p => Delegate(s, me, p)), ListCount = found.Count };
            });
            h.Map("GET", "Delegate/GetDelegateProfile", 'U', c => Delegate(c.S, c.Me, c.S.Person((int)c.QLong("RegId")) ?? throw new ApiError(404)));
            h.Map("POST", "Delegate/BookMarkDelegate", 'U', c =>
            {
                var x = c.S.Person(c.Int("RegId")) ?? throw new ApiError(404);
                c.Me.Bookmarks.Remove(x.Id);
                if (c.Long("IsBookMark") == 1)
                {
                    c.Me.Bookmarks.Add(x.Id);
                }
                return true;
            });

            h.Map("GET", "B2B/GetDashBoardData", 'U', c =>
            {
                var mine = c.S.Meetings.Where(m => Party(m, c.Me.Id)).ToList();
                var statuses = new[] { (3, "Awaiting your approval", "#808080"), (0, "Pending for approval", "#0080ff"), (1, "Scheduled meetings", "#004d00"), (2, "Cancel meetings", "#cc0000") };
                return new
                {
                    DelegateType = c.S.DelegateTypes.FirstOrDefault(t => t.Id == c.Me.DelegateTypeId)?.Name,
                    c.Me.Visibility,
                    EmailCount = (long)c.S.CoordinatorMessages.Count,
                    Cordinators = c.S.Coordinators,
                    MeetingStatus = statuses.Select(t => new
                    {
                        StatusType = t.Item1, Text = t.Item2, Count = mine.Count(m => ViewerStatus(m, c.Me.Id) == t.Item1).ToString(), CountColor = t.Item3,
                    }),
                };
            });
            h.Map("GET", "B2B/GetEmailSmsList", 'U', c =>
                J.Page(c.S.CoordinatorMessages.OrderBy(m => (int)m["Ago"]), c.QLong("PageIndex"), c.QLong("PageSize")).Select(m => new
                {
                    Subject = (string)m["Subject"], Description = (string)m["Description"], PostedBy = (string)m["PostedBy"],
                    PostedOn = J.D(c.S.Start.AddMinutes(-(int)m["Ago"])),
                }));
            h.Map("POST", "B2B/ChangeVisibilitySettings", 'U', c =>
            {
                c.Me.Visibility = c.Bool("Visibility");
                return true;
            });
            h.Map("GET", "B2B/GetMeetingRequestModel", 'U', c => new
            {
                MeetingRequestDates = c.S.MeetingDays.OrderBy(d => d.Day).Select(d => new { Date = J.Iso(c.S.EventStart.AddDays(d.Day)) }),
            });
            h.Map("GET", "B2B/GetSlots", 'U', c =>
            {
                var date = c.QDate("Date");
                var invitee = c.S.Person((int)c.QLong("RegId"));
                var slots = c.S.MeetingDays.SelectMany(d => d.Slots)
                    .Where(sl => invitee != null && sl.Date == date?.Date && !Busy(c.S, c.Me.Id, sl.SlotId, null) && !Busy(c.S, invitee.Id, sl.SlotId, null))
                    .OrderBy(sl => sl.From).ToList();
                return new
                {
                    IsAvailable = slots.Count > 0 && invitee.Visibility,
                    MeetingSlotModel = slots.Select(sl => new { sl.SlotId, SlotDate = J.Iso(sl.Date), TimeFrom = sl.From, TimeTo = sl.To }),
                };
            });
            h.Map("GET", "B2B/GetVenue", 'U', c =>
            {
                var slot = c.S.Slot(c.QLong("SlotId"));
                var venues = c.S.Venues.Where(v => slot != null && slot.Date == c.QDate("Date")?.Date && !VenueTaken(c.S, slot.SlotId, v.Id, null)).ToList();
                return new { IsAvailable = venues.Count > 0, MeetingVenueModel = venues.Select(v => new { VenueId = (long)v.Id, Venue = v.Name }) };
            });
            h.Map("POST", "B2B/SaveB2BMeeting", 'U', c =>
            {
                var s = c.S;
                var me = c.Me;
                Meeting old = null;
                if (c.Bool("IsReschedule"))
                {
                    old = s.Meetings.FirstOrDefault(m => m.Id == c.Long("MeetingId"));
                    if (old == null || !Party(old, me.Id) || old.State == "Accepted" || c.Int("RegId") != Other(old, me.Id))
                    {
                        return new { ReturnStatus = false, Message = "This meeting request cannot be rescheduled." };
                    }
                }
                var error = Check(s, me, c.Int("RegId"), c.Date("MeetingDate"), c.Long("SlotId"), c.Long("VenueId"), c.Str("MeetingAgenda"), old);
                if (error != null)
                {
                    return new { ReturnStatus = false, Message = error };
                }
                if (old?.State == "Open")
                {
                    old.State = "Rejected";
                    old.Reason = "Rescheduled";
                }
                var r = new Meeting
                {
                    Id = s.NextId(), From = me.Id, To = c.Int("RegId"), SlotId = c.Long("SlotId"), VenueId = c.Long("VenueId"),
                    Agenda = c.Str("MeetingAgenda"), State = "Open", RequestDate = c.Date("RequestDate") ?? DateTime.Now,
                };
                s.Meetings.Add(r);
                Tell(s, r.To, old == null
                    ? $"{me.Name} sent you a B2B meeting request for {When(s, r)}."
                    : $"{me.Name} rescheduled the B2B meeting request to {When(s, r)}.");
                return new { ReturnStatus = true, Message = old == null ? "Meeting request sent successfully." : "Meeting request rescheduled successfully." };
            });
            h.Map("GET", "B2B/GetMeetingList", 'U', c =>
            {
                var q = c.Query("StatusType");
                var status = Array.FindIndex(StatusNames, n => J.Same(n, q));
                if (status < 0 && !int.TryParse(q, out status) || status < 0 || status > 3)
                {
                    throw new ApiError(400);
                }
                return new
                {
                    BaseDelegateModel = c.S.Meetings.Where(m => Party(m, c.Me.Id) && ViewerStatus(m, c.Me.Id) == status)
                        .OrderBy(m => c.S.Slot(m.SlotId).Date).ThenBy(m => c.S.Slot(m.SlotId).From).Select(m => Request(c.S, m, c.Me.Id)),
                };
            });
            h.Map("POST", "B2B/SaveMeetingStatus", 'U', c =>
            {
                var s = c.S;
                var me = c.Me;
                var m = s.Meetings.FirstOrDefault(x => x.Id == c.Long("MeetingReqId"));
                if (m == null)
                {
                    return false;
                }
                bool Holds(int person) => s.Meetings.Any(x => x != m && x.State == "Accepted" && x.SlotId == m.SlotId && Party(x, person));
                if (J.Same(c.Str("Status"), "Confirm"))
                {
                    if (m.To != me.Id || m.State != "Open" || VenueTaken(s, m.SlotId, m.VenueId, m) || Holds(m.From) || Holds(m.To))
                    {
                        return false;
                    }
                    m.State = "Accepted";
                    Tell(s, m.From, $"{me.Name} confirmed your B2B meeting on {When(s, m)}.");
                    return true;
                }
                var reason = c.Str("Reason");
                if (!J.Same(c.Str("Status"), "Cancel") || !Party(m, me.Id) || !Live(m) || string.IsNullOrWhiteSpace(reason))
                {
                    return false;
                }
                m.State = "Rejected";
                m.Reason = reason;
                Tell(s, Other(m, me.Id), $"{me.Name} cancelled the B2B meeting on {When(s, m)}. Reason: {reason}");
                return true;
            });

            // 2.5 My schedule (M10: the caller's Accepted requests)
            h.Map("GET", "MySchedule/GetProgramSchedule", 'U', c => new
            {
                ScheduleListModels = Scheduled(c).GroupBy(m => c.S.Slot(m.SlotId).Date).OrderBy(g => g.Key).Select(g => new
                {
                    ProposedDate = J.Iso(g.Key),
                    ScheduleDatas = g.Select(m =>
                    {
                        var other = c.S.Person(Other(m, c.Me.Id));
                        return new
                        {
                            ScheduleTime = c.S.Slot(m.SlotId).Range, other.Name, other.Designation, Mobile = other.IsMobileVisible ? other.Mobile : "",
                            other.IsMobileVisible, CompanyName = c.S.Company(other), Venue = c.S.VenueName(m.VenueId),
                        };
                    }),
                }),
            });
            h.Map("GET", "MySchedule/DownloadMySchedule", 'U', c =>
            {
                var lines = Scheduled(c).Select(m =>
                {
                    var other = c.S.Person(Other(m, c.Me.Id));
                    return $"{When(c.S, m)}  {c.S.VenueName(m.VenueId)}  with {other.Name}, {c.S.Company(other)}: {m.Agenda}";
                }).ToList();
                if (lines.Count == 0)
                {
                    return "";
                }
                var name = $"MySchedule-{c.Me.Id}.pdf";
                c.S.Files[name] = new Raw(Files.Pdf("My schedule: " + c.Me.Name, lines), "application/pdf");
                return c.S.Url(name);
            });
        }

        static IEnumerable<Meeting> Scheduled(Call c) => c.S.Meetings.Where(m => m.State == "Accepted" && Party(m, c.Me.Id))
            .OrderBy(m => c.S.Slot(m.SlotId).Date).ThenBy(m => c.S.Slot(m.SlotId).From).ToList();
    }
}
