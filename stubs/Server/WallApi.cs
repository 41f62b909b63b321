// Stand-in for the app's backend: the live wall (posts, likes, comments) and live casts (api.md 2.7 and 2.8, rules L1-L6).
using System.Globalization;
using System.Text.RegularExpressions;

namespace GarviRo.Server
{
    static class WallApi
    {
        static bool Visible(Post p, int viewer) => p.Status == "Approved" || p.Author == viewer;

        static Post Find(Call c, int id)
        {
            var p = c.S.Posts.FirstOrDefault(x => x.Id == id);
            return p != null && Visible(p, c.Me.Id) ? p : throw new ApiError(404);
        }

        static object PostData(Store s, Post p, int viewer)
        {
            var a = s.Person(p.Author);
            return new
            {
                WallId = p.Id, LoginPerson = viewer.ToString(), IsActive = 1, PostedBy = a.Id.ToString(), PostedByName = a.Name, PostedDateTime = J.Iso(p.Time),
                PostedByProfile = a.Photo, p.Image, p.ImageName, Post = p.Text ?? "", p.Title, p.Attachment, p.AttachmentName, RawPostedOn = J.Iso(p.Time),
                PostedOn = J.DT(p.Time), AllowForEdit = p.Author == viewer ? "1" : "0", p.Status, LikeCount = p.Likes.Count,
                CommentCount = s.Comments.Count(x => x.Post == p.Id), IsLike = p.Likes.Contains(viewer),
            };
        }

        static object CommentData(Store s, Comment x)
        {
            var a = s.Person(x.Author);
            return new { a.Name, Company = s.Company(a), Image = a.Photo, CommentedOn = J.DT(x.Time), Comment = x.Text, CommentedBy = a.Id.ToString(), CommentId = x.Id };
        }

        static object CastData(Cast x, bool allowForEdit) => new
        {
            CastId = (long)x.Id, x.Title, x.Link, LiveFrom = J.D(x.Date), LiveFromTime = $"{x.Start.Replace(":", "")}-{x.End.Replace(":", "")} hrs", x.Status,
            x.CreatedBy, CreatedOn = J.D(x.CreatedOn), x.Section, x.Thumbnail, AllowForEdit = allowForEdit,
        };

        public static void Map(ServerHost h)
        {
            h.Map("POST", "Wall/WallData", 'U', c =>
            {
                var search = c.Str("SearchText");
                var bottom = J.Same(c.Str("Direction"), "Bottom") || c.Str("Direction") == "1";
                var size = c.Long("PageSize") > 0 ? c.Long("PageSize") : 10;
                var postId = c.Long("PostId");
                return c.S.Posts.Where(p => p.Status == "Approved" && (string.IsNullOrEmpty(search) || J.Has(p.Title, search) || J.Has(p.Text, search))
                        && (!bottom || postId <= 0 || p.Id < postId))
                    .OrderByDescending(p => p.Id).Take((int)size).Select(p => PostData(c.S, p, c.Me.Id));
            });
            h.Map("POST", "Wall/InsertWallData", 'U', c =>
            {
                var s = c.S;
                string title = c.Str("Title"), text = c.Str("Post") ?? "";
                if (string.IsNullOrWhiteSpace(title) || title.Length > 140 || text.Length > 800)
                {
                    throw new ApiError(400);
                }
                var p = c.Int("WallId") == 0 ? new Post { Id = s.NextId(), Author = c.Me.Id, Time = DateTime.Now } : s.Posts.FirstOrDefault(x => x.Id == c.Int("WallId"));
                if (p == null)
                {
                    throw new ApiError(404);
                }
                if (p.Author != c.Me.Id)
                {
                    throw new ApiError(403);
                }
                if (p.Status == "Rejected")
                {
                    throw new ApiError(400);
                }
                p.Image = s.FileValue("wall", c.Str("Image"), c.Str("ImageName"));
                p.ImageName = p.Image == null ? null : c.Str("ImageName");
                p.Attachment = s.FileValue("wall", c.Str("Attachment"), c.Str("AttachmentName"));
                p.AttachmentName = p.Attachment == null ? null : c.Str("AttachmentName");
                p.Title = title;
                p.Text = text;
                p.Status = "Approved";
                if (!s.Posts.Contains(p))
                {
                    s.Posts.Add(p);
                }
                return new[] { PostData(s, p, c.Me.Id) };
            });
            h.Map("POST", "Wall/GetCommentDetails", 'U', c =>
            {
                var p = Find(c, c.Int("WallId"));
                return new
                {
                    PostDetails = PostData(c.S, p, c.Me.Id),
                    CommentDetails = c.S.Comments.Where(x => x.Post == p.Id).OrderByDescending(x => x.Time).ThenByDescending(x => x.Id).Select(x => CommentData(c.S, x)),
                    LiketDetails = p.Likes.Select(c.S.Person).Select(a => new { Image = a.Photo, a.Name, PersonId = a.Id.ToString(), a.Designation, Company = c.S.Company(a) }),
                };
            });
            h.Map("POST", "Wall/InsertLikeData", 'U', c =>
            {
                var p = Find(c, c.Int("PostId"));
                p.Likes.Remove(c.Me.Id);
                if (c.Bool("IsLike"))
                {
                    p.Likes.Add(c.Me.Id);
                }
                return new { LikeCount = p.Likes.Count, CommentCount = c.S.Comments.Count(x => x.Post == p.Id) };
            });
            h.Map("POST", "Wall/InsertCommemtData", 'U', c =>
            {
                var text = c.Str("Comment");
                if (string.IsNullOrWhiteSpace(text))
                {
                    throw new ApiError(400);
                }
                var p = Find(c, c.Int("PostId"));
                if (c.Int("CommentId") == 0)
                {
                    var added = new Comment { Id = c.S.NextId(), Post = p.Id, Author = c.Me.Id, Text = text, Time = DateTime.Now };
                    c.S.Comments.Add(added);
                    if (p.Author != c.Me.Id)
                    {
                        c.S.Push(p.Author, "wallcomment", p.Id.ToString(), added.Id.ToString(), "New comment on your post", text);
                    }
                    return CommentData(c.S, added);
                }
                var x = c.S.Comments.FirstOrDefault(x => x.Id == c.Int("CommentId") && x.Post == p.Id) ?? throw new ApiError(404);
                if (x.Author != c.Me.Id)
                {
                    throw new ApiError(403);
                }
                x.Text = text;
                return CommentData(c.S, x);
            });
            h.Map("POST", "Wall/DeleteComment", 'U', c =>
            {
                var x = c.S.Comments.FirstOrDefault(x => x.Id == c.Int("CommentId") && x.Post == c.Int("PostId"));
                var p = c.S.Posts.FirstOrDefault(p => p.Id == x?.Post);
                return x != null && (x.Author == c.Me.Id || p?.Author == c.Me.Id) && c.S.Comments.Remove(x);
            });
            h.Map("POST", "Wall/GetPostList", 'U', c =>
            {
                var title = c.Str("title");
                var own = c.S.Posts.Where(p => p.Author == c.Me.Id && (string.IsNullOrEmpty(title) || J.Has(p.Title, title))).OrderByDescending(p => p.Id);
                return new
                {
                    PostLst = J.Page(own, c.Long("PageIndex"), 10).Select(p => new
                    {
                        WallId = p.Id, p.Title, PostedOn = J.Iso(p.Time), p.Status,
                        StatusColor = p.Status == "Approved" ? "#008000" : p.Status == "Pending" ? "#FFA500" : "#FF0000",
                        Month = p.Time.ToString("MMM", CultureInfo.InvariantCulture), Day = p.Time.ToString("dd"), Year = p.Time.ToString("yyyy"),
                        PostedBy = p.Author.ToString(), p.Image, p.ImageName, p.Attachment, p.AttachmentName, Post = p.Text ?? "", Reason = p.Reason ?? "",
                    }),
                };
            });
            h.Map("POST", "Wall/DeleteWallPost", 'U', c =>
            {
                var p = c.S.Posts.FirstOrDefault(x => x.Id == c.Int("wallid"));
                if (p == null || p.Author != c.Me.Id)
                {
                    return false;
                }
                c.S.Comments.RemoveAll(x => x.Post == p.Id);
                return c.S.Posts.Remove(p);
            });

            // 2.8 LiveCast
            h.Map("POST", "Cast/GetCastData", 'O', c =>
            {
                var edit = c.Me?.CanEditCast == true;
                var title = c.Str("Title");
                var casts = c.S.Casts;
                c.Header("AllowForEdit", edit ? "true" : "false");
                return new
                {
                    Table = casts.Where(x => x.Status == c.Str("Status") && (string.IsNullOrEmpty(title) || J.Has(x.Title, title)))
                        .OrderBy(x => casts.Where(y => y.Section == x.Section).Min(y => y.Id)).ThenBy(x => x.Date).ThenBy(x => x.Start)
                        .Select(x => CastData(x, edit)),
                };
            });
            h.Map("GET", "Cast/GetCastDetails", 'O', c =>
                CastData(c.S.Casts.FirstOrDefault(x => x.Id == c.QLong("CastId")) ?? throw new ApiError(404), c.Me?.CanEditCast == true));
            h.Map("POST", "Cast/EditCastData", 'U', c =>
            {
                if (!c.Me.CanEditCast)
                {
                    throw new ApiError(403);
                }
                var x = c.S.Casts.FirstOrDefault(x => x.Id == c.Int("CastId")) ?? throw new ApiError(404);
                string Part(string time, int i) => int.Parse(time.Split(':')[i]).ToString();
                return new[]
                {
                    new
                    {
                        x.Title, x.Link, x.Status, x.NotificationBroadcast, CastDate = J.Iso(x.Date),
                        Hours = Part(x.Start, 0), Minuts = Part(x.Start, 1), EndHours = Part(x.End, 0), EndMinuts = Part(x.End, 1),
                    },
                };
            });
            h.Map("POST", "Cast/InsertUpdateCastData", 'U', c =>
            {
                var s = c.S;
                string title = c.Str("Title"), link = c.Str("Link");
                DateTime? from = c.Date("LiveFrom"), end = c.Date("CastEndTime");
                var time = Regex.Match(c.Str("LiveFromTime") ?? "", @"^\D*([01]\d|2[0-3])([0-5]\d)");
                var x = c.Int("CastId") > 0 ? s.Casts.FirstOrDefault(x => x.Id == c.Int("CastId")) : new Cast { Id = s.NextId(), CreatedBy = c.Me.Name, CreatedOn = DateTime.Now };
                if (!c.Me.CanEditCast || string.IsNullOrWhiteSpace(title) || string.IsNullOrWhiteSpace(link) || from == null || end == null || !time.Success || x == null)
                {
                    return "false";
                }
                if (!s.Casts.Contains(x))
                {
                    x.Section = J.D(from.Value);
                    x.Thumbnail = s.Url($"cast-{x.Id}.jpg");
                    s.Casts.Add(x);
                }
                x.Title = title;
                x.Link = link;
                x.Date = from.Value.Date;
                x.Start = time.Groups[1].Value + ":" + time.Groups[2].Value;
                x.End = J.T(end.Value);
                x.Status = c.Long("Status") == 1 ? "1" : "0";
                x.NotificationBroadcast = c.Bool("NotificationBroadcast");
                if (x.Status == "1" && x.NotificationBroadcast)
                {
                    s.Notify(null, $"Live cast: {title} on {J.D(x.Date)} at {x.Start}");
                    s.Push(null, "cast", x.Id.ToString(), "", title, title);
                }
                return "true";
            });
        }
    }
}
