// Stand-in for the app's backend: account, start-up, content, notifications, programme, projects, knowledge bank, media
// and device registration (api.md 2.1-2.3 and 2.9-2.14).
using System.Text.Json.Nodes;

namespace GarviRo.Server
{
    static class CommonApi
    {
        /// <summary>A copy of a seed object without the seed-only keys.</summary>
        static JsonObject Copy(JsonNode node, params string[] drop)
        {
            var o = node.DeepClone().AsObject();
            foreach (var key in drop)
            {
                o.Remove(key);
            }
            return o;
        }

        public static void Map(ServerHost h)
        {
            // 2.1 Account
            h.Map("POST", "Account/LogIn", 'P', c =>
            {
                var p = c.S.People.FirstOrDefault(x => x.Password != null && J.Same(x.Email, c.Str("Email")) && x.Password == c.Str("Password"))
                    ?? throw new ApiError(401);
                return new { UserId = p.Id, EventId = 1, UserName = p.Name, Password = "", UserToken = p.Token, UserPhoto = p.Photo, p.Email, p.Mobile, p.IsRegComplete };
            });
            h.Map("GET", "Account/ConfirmEmail", 'P', c => c.S.People.Where(p => J.Same(p.Email, c.Query("Email")))
                .Select(p => new { RegId = p.Id, p.Name, p.Email, Password = (string)null }).ToList());
            h.Map("POST", "Account/ForgetPassword", 'P', c =>
            {
                var p = c.S.Person(c.Int("RegId"));
                if (p?.Password == null)
                {
                    return false;
                }
                c.S.SendMail(p.Email, "Password reminder", $"Dear {p.Name},\nyour password for the summit app is: {p.Password}");
                return true;
            });
            h.Map("POST", "Account/ChangePassword", 'U', c =>
            {
                if (c.Str("OldPassword") != c.Me.Password || string.IsNullOrEmpty(c.Str("NewPassword")))
                {
                    return false;
                }
                c.Me.Password = c.Str("NewPassword");
                return true;
            });
            h.Map("GET", "Account/GetProfileDetails", 'U', c =>
            {
                var p = c.Me;
                return new
                {
                    p.Name, ProfilePicture = p.Photo, p.Designation, DelegateType = c.S.DelegateTypes.FirstOrDefault(t => t.Id == p.DelegateTypeId)?.Name,
                    CompanyName = c.S.Company(p), p.Address, ContactNo = p.Mobile, p.Fax, p.Email, p.PersonalProfile, p.CompanyProfile,
                    ObjectiveOfParticipation = p.MeetingObjective, SectorsofInterest = c.S.SectorNames(p.Sectors),
                };
            });

            // 2.2 Start-up, common, menu, landing, contact, feedback
            h.Map("GET", "Common/GetImages", 'P', c => new
            {
                LastUpdated = c.S.ZipBuilt.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'"),
                Link = c.S.Base + "assets/assets.zip",
                FileCount = c.S.Assets.Distinct().Count(),
            });
            h.Map("GET", "Common/GetCustomStyles", 'P', c => c.S.CustomStyles);
            h.Map("GET", "Common/GetAppVersion", 'P', c =>
            {
                var platform = c.S.AppVersions.Select(v => v.Key).FirstOrDefault(k => J.Same(k, c.Query("Platform"))) ?? "Android";
                var answer = Copy(c.S.AppUpdate);
                answer["Version"] = c.S.AppVersions[platform]?.DeepClone();
                return answer;
            });
            h.Map("GET", "Common/GetSectionDetail", 'O', c => c.S.Sections
                .Where(s => c.Me == null || (int)s["MenuItemType"] != 22)
                .Select(s =>
                {
                    var o = Copy(s);
                    o["NotificationCount"] = 0;
                    o["LastUpdatedOn"] = J.Iso(c.S.Start);
                    return o;
                }).ToList());
            h.Map("GET", "Common/GetDashBordData", 'P', c =>
            {
                var o = Copy(c.S.Dashboard);
                o["FromToDate"] = c.S.FromToDate;
                return o;
            });
            h.Map("GET", "Common/GetLogInView", 'P', c => c.S.LogInView);
            h.Map("GET", "Common/GetRegisterButton", 'P', c => c.S.RegisterButtons);
            h.Map("GET", "Common/GetContactData", 'P', c => c.S.ContactUs);
            h.Map("POST", "Common/SendFeedBackMail", 'O', c =>
            {
                string subject = c.Str("Subject"), message = c.Str("Message");
                if (string.IsNullOrWhiteSpace(subject) || string.IsNullOrWhiteSpace(message))
                {
                    return new { Status = "Failed", Message = "Please enter both a subject and a message." };
                }
                var from = c.Me == null ? "a visitor" : $"{c.Me.Name} <{c.Me.Email}>";
                c.S.SendMail((string)c.S.ContactUs["Email"], subject, $"From {from}:\n{message}");
                return new { Status = "Success", Message = "Your message has been sent." };
            });
            h.Map("GET", "Feedback/GetFeedBack", 'O', c =>
            {
                var email = string.IsNullOrEmpty(c.Query("Email")) ? c.Me?.Email : c.Query("Email");
                var last = c.S.Feedbacks.LastOrDefault(f => J.Same(f.Email, email));
                var known = !string.IsNullOrEmpty(email) && (last != null || c.S.People.Any(p => J.Same(p.Email, email)));
                return new { Status = known ? 1 : 0, FeedBack = last?.Text ?? "" };
            });
            h.Map("POST", "Feedback/SaveFeedBack", 'O', c =>
            {
                var email = string.IsNullOrEmpty(c.Str("Email")) ? c.Me?.Email : c.Str("Email");
                if (string.IsNullOrWhiteSpace(c.Str("FeedBack")) || string.IsNullOrEmpty(email))
                {
                    return false;
                }
                c.S.Feedbacks.RemoveAll(f => J.Same(f.Email, email));
                c.S.Feedbacks.Add(new Feedback
                {
                    Email = email, Text = c.Str("FeedBack"), Type = c.Int("Type"), Name = c.Str("Name"), Company = c.Str("Company"), Designation = c.Str("Designation"),
                });
                return true;
            });
            h.Map("GET", "Common/GetEventDetail", 'P', c =>
            {
                var o = Copy(c.S.EventDetail);
                o["FromToDate"] = c.S.FromToDate;
                return o;
            });
            h.Map("GET", "Common/GetVenueDetails", 'P', c => c.S.Venue);
            h.Map("GET", "Common/GetSponsorList", 'P', c => c.S.Sponsors);

            // 2.3 Notifications
            h.Map("POST", "Notification/GetNotification", 'O', c =>
            {
                var title = c.Str("Title");
                var list = c.S.Notifications
                    .Where(n => (n.Person == null || n.Person == c.Me?.Id) && (string.IsNullOrEmpty(title) || J.Has(n.Text, title)))
                    .OrderByDescending(n => n.Time).ThenByDescending(n => n.Id);
                return J.Page(list, c.Long("PageIndex"), c.Long("PageSize")).Select(n => new { n.Id, Notification = n.Text, SendTime = J.DT(n.Time) });
            });

            // 2.9 Programme
            h.Map("GET", "ProgramSchedule/GetProgramSchedule", 'P', c => new
            {
                PSLists = c.S.Programme.OrderBy(d => (int)d["Day"]).Select(d => new
                {
                    ProgramDate = J.Iso(c.S.EventStart.AddDays((int)d["Day"])),
                    ProgramScheduleListModels = d["Sessions"],
                }),
                AttachmentUrl = c.S.ProgrammeAttachment,
            });
            h.Map("GET", "ProgramSchedule/GetProgramSchedulepdf", 'P', c => c.S.FinalScheduleLink ?? "");

            // 2.10 Project proposals
            h.Map("POST", "ProjectOpportunity/GetProjectProposal", 'P', c =>
                J.Page(c.S.Proposals.OrderBy(p => (int)p["DaysAgo"]), c.Long("pageNo"), c.Long("count"))
                    .Select(p => new { Title = (string)p["Title"], CreatedOn = J.D(c.S.Start.AddDays(-(int)p["DaysAgo"])), Id = (long)p["Id"] }));
            h.Map("POST", "ProjectOpportunity/GetProjectProposalDetails", 'P', c =>
            {
                var p = c.S.Proposals.FirstOrDefault(x => (long)x["Id"] == c.QLong("ProjectId")) ?? throw new ApiError(404);
                return new
                {
                    Title = (string)p["Title"], BreifDescription = (string)p["Brief"], SectorOfInterest = (string)p["Sectors"],
                    _Attchment = p["Attachments"].AsArray().Select(a => new { AttachmentName = (string)a["Name"], AttachmentLink = (string)a["Link"], AttachmentContent = (string)null }),
                };
            });

            // 2.11 Project opportunities
            h.Map("POST", "ProjectOpportunity/GetProjectOpportunitieData", 'O', c => Projects(c));
            h.Map("POST", "ProjectOpportunity/GetProjectOpportunitieDetailPdf", 'P', c =>
            {
                var ids = c.Strs("ProjectId") ?? new List<string>();
                var all = ids.Count > 0 && J.Same(ids[0], "All");
                var chosen = all ? Matching(c).Where(p => !ids.Contains(p.ProjectId)) : c.S.Projects.Where(p => ids.Contains(p.ProjectId));
                var lines = chosen.OrderBy(p => c.S.Country(p.CountryId)).ThenBy(p => p.ProjectId).Select(p =>
                {
                    var contact = c.S.Person(p.RegId);
                    return $"{p.ProjectId} | {c.S.Country(p.CountryId)} | {c.S.SectorNames(p.Sectors)} | US$ {p.Value} million | {contact?.Name}, {contact?.Email}";
                }).ToList();
                if (lines.Count == 0)
                {
                    return "";
                }
                var name = $"ProjectOpportunities-{c.S.NextId()}.pdf";
                c.S.Files[name] = new Raw(Files.Pdf("Project Opportunities", lines), "application/pdf");
                return c.S.Url(name);
            });

            // 2.12 Knowledge bank
            h.Map("POST", "KnowledgeBank/GetKnowlegeBankList", 'P', c =>
            {
                string text = c.Str("FreeText"), type = c.Str("ResourceTypeId");
                var sectors = c.Strs("SectorIds")?.Where(s => !string.IsNullOrEmpty(s)).ToList() ?? new List<string>();
                var found = c.S.Resources.Where(r => (string.IsNullOrEmpty(text) || J.Has(r.Title, text) || J.Has(r.Brief, text))
                    && (string.IsNullOrEmpty(type) || r.Type.ToString() == type)
                    && (sectors.Count == 0 || r.Sectors.Any(s => sectors.Contains(s.ToString())))).ToList();
                return new
                {
                    Resources = J.Page(found, c.Long("PageIndex"), c.Long("PageSize")).Select(r => new
                    {
                        KmResourceTypeImage = $"http://media.example/Image/ResourseTypeImage/{c.S.ResourceTypes.First(t => t.Id == r.Type).Key}.png",
                        r.Title, BriefDescription = r.Brief, KmResoureId = r.Id, KmResourceTypeId = r.Type,
                    }),
                    TotalCount = found.Count,
                };
            });
            h.Map("GET", "KnowledgeBank/GetKnowlegeBankListDetails", 'P', c =>
            {
                var r = c.S.Resources.FirstOrDefault(x => x.Id == c.QLong("KmResourceId")) ?? throw new ApiError(404);
                return new
                {
                    r.Title, BriefDescription = r.Brief, VideoURL = r.Video ?? "",
                    Attachments = r.Attachments.Select(a => new { Attachment = a.Link, DisplayAttachmentName = a.Name }),
                    ResourceSector = r.Sectors.Select(s => new { SectorId = s.ToString(), SectorName = c.S.Sector(s) }),
                    r.Author, r.Publisher, r.Keywords,
                };
            });
            h.Map("GET", "KnowledgeBank/GetResourceType", 'P', c => new
            {
                ResourceTypes = c.S.ResourceTypes.Select(t => new { KMResourceTypeId = t.Id.ToString(), KMResourceType = t.Name, IsSelected = false }),
            });

            // 2.13 Media, speakers, gallery, social, PDFs, retrospective, focus sectors, exhibitors
            h.Map("GET", "Speaker/GetSpekers", 'P', c =>
            {
                var search = c.Query("Search");
                var sessions = c.S.Speakers.Select(s => (string)s["SessionName"]).Distinct().ToList();
                var found = c.S.Speakers.Where(s => string.IsNullOrEmpty(search)
                        || new[] { "Name", "CompanyName", "Designation", "SessionName" }.Any(k => J.Has((string)s[k], search)))
                    .OrderBy(s => sessions.IndexOf((string)s["SessionName"])).ThenBy(s => (string)s["Name"]);
                return J.Page(found, c.QLong("PageIndex"), c.QLong("PageSize"));
            });
            h.Map("GET", "Common/GetSocailMedia", 'P', c =>
                J.Page(c.S.SocialMedia.OrderBy(s => (int)s["Ago"]), c.QLong("PageIndex"), c.QLong("PageSize")).Select(s =>
                {
                    var o = Copy(s, "Ago");
                    o["DateTime"] = J.DT(c.S.Start.AddMinutes(-(int)s["Ago"]));
                    return o;
                }));
            h.Map("POST", "Common/GetPhotoGallery", 'P', c => J.Page(c.S.Photos, c.Long("PageIndex"), c.Long("PageSize")));
            h.Map("GET", "Media/GetMedia", 'P', c =>
                J.Page(c.S.Media.OrderBy(m => (int)m["DaysAgo"]), c.QLong("PageIndex"), c.QLong("PageSize")).Select(m =>
                {
                    var o = Copy(m, "DaysAgo");
                    o["Date"] = J.D(c.S.Start.AddDays(-(int)m["DaysAgo"]));
                    return o;
                }));
            h.Map("GET", "Common/GetPDFList", 'P', c => c.S.Pdfs);
            h.Map("GET", "Common/GetRetrospective", 'P', c => c.S.Retrospective);
            h.Map("GET", "Common/GetFocusSectorDetail", 'P', c => c.S.FocusSectors);
            h.Map("GET", "Common/GetExhibitorLinks", 'P', c => c.S.Exhibitors);

            // 2.14 Push registration and device details
            h.Map("POST", "PushNotification/Register", 'O', c =>
            {
                var token = c.Str("Token");
                if (string.IsNullOrEmpty(token))
                {
                    throw new ApiError(400);
                }
                c.S.DeviceTokens[token] = c.Me?.Id;
                return true;
            });
            h.Map("POST", "Common/InsertDeviceDetails", 'O', c =>
            {
                if (c.Body.ValueKind == System.Text.Json.JsonValueKind.Object)
                {
                    c.S.Devices.Add((c.Me?.Id, c.Body.GetRawText()));
                }
                return true;
            });
        }

        /// <summary>Projects of the list tabs matching the request's Country (id) and Sector (names) filters (rule J1).</summary>
        static IEnumerable<Project> Matching(Call c)
        {
            var country = c.Long("Country");
            var sectors = c.Strs("Sector")?.Where(s => !string.IsNullOrEmpty(s)).ToList() ?? new List<string>();
            return c.S.Projects.Where(p => p.Tab != 1 && (country == 0 || p.CountryId == country)
                && (sectors.Count == 0 || p.Sectors.Any(s => sectors.Any(n => J.Same(n, c.S.Sector(s))))));
        }

        static object Projects(Call c)
        {
            var s = c.S;
            var listed = s.Projects.Where(p => p.Tab != 1).ToList();
            object tabs = new object[0], summary = new object[0], details = new object[0], countries = new object[0], sectors = new object[0];
            int summaryCount = 0, detailCount = 0;
            switch (c.Str("CallForDataType"))
            {
                case "tab":
                    tabs = s.ProjectTabs;
                    break;
                case "sector_country":
                    countries = listed.Select(p => p.CountryId).Distinct().OrderBy(s.Country).Select(id => new { CountryId = id, CountryName = s.Country(id) }).ToList();
                    sectors = listed.SelectMany(p => p.Sectors).Distinct().OrderBy(s.Sector).Select(id => new { SectorId = id, SectorName = s.Sector(id), IsSelected = false }).ToList();
                    break;
                case "list" when c.Long("DataListId") == 1:
                    var rows = listed.SelectMany(p => p.Sectors.Select(id => (Sector: id, Project: p))).GroupBy(x => x.Sector)
                        .Select(g => new
                        {
                            ProjectSector = s.Sector(g.Key), Count = g.Count(), SectorId = g.Key,
                            CountryName = string.Join(", ", g.Select(x => s.Country(x.Project.CountryId)).Distinct().OrderBy(n => n)),
                        })
                        .OrderBy(r => r.ProjectSector).ToList();
                    summaryCount = rows.Count;
                    summary = J.Page(rows, c.Long("PageIndex"), c.Long("PageSize"));
                    break;
                case "list":
                    var found = Matching(c).Where(p => p.Tab == c.Long("DataListId")).OrderBy(p => s.Country(p.CountryId)).ThenBy(p => p.ProjectId).ToList();
                    detailCount = found.Count;
                    details = J.Page(found, c.Long("PageIndex"), c.Long("PageSize")).Select(p =>
                    {
                        var x = s.Person(p.RegId);
                        var flags = B2BApi.Flags(s, c.Me, x);
                        var org = s.Org(x);
                        return new
                        {
                            p.ProjectId, p.RegId, Country = s.Country(p.CountryId), CountryName = s.Country(p.CountryId), ProjectDescription = p.Description,
                            projectSectors = s.SectorNames(p.Sectors), ProjectValue = p.Value, ContactPerson = x.Name, x.Designation, CompanyName = org.Name,
                            CompanyAddress = x.Address, org.Phone, x.Email, org.Website, Mobile = x.IsMobileVisible ? x.Mobile : "", x.IsMobileVisible,
                            flags.IsSendedRequest, flags.IsBookmarked, flags.IsNotAvailableForMeeting, flags.RequestText,
                        };
                    }).ToList();
                    break;
            }
            return new
            {
                TabDetails = tabs, ProjectSummaryDetails = summary, ProjectDetail = details, countries, Sectors = sectors,
                btnList = new object[0], count = new { SummaryCount = summaryCount, DetailCount = detailCount },
            };
        }
    }
}
