// Stand-in for the app's backend: the asset zip, the file store and the stand-in-only routes (api.md section 3, pushes of section 5).
namespace GarviRo.Server
{
    static class StandInApi
    {
        public static void Map(ServerHost h)
        {
            h.Map("GET", "assets/assets.zip", 'P', c => new Raw(c.S.AssetZip, "application/zip"));
            h.Map("GET", "files/{name}", 'P', c =>
            {
                var name = c.Route("name");
                return c.S.Files.TryGetValue(name, out var file) ? file : Files.Placeholder(name) ?? throw new ApiError(404);
            });
            h.Map("GET", "_standin/pushes", 'P', c => c.S.Pushes.Where(p => (long)p["Seq"] > c.QLong("after")).ToList());
            h.Map("GET", "_standin/mails", 'P', c => c.S.Mails.Select(m => new { m.Seq, m.To, m.Subject, m.Body, CreatedOn = J.Iso(m.Created) }).ToList());
            h.Map("POST", "_standin/notifications", 'P', c =>
            {
                var text = c.Str("Notification");
                if (string.IsNullOrWhiteSpace(text))
                {
                    throw new ApiError(400);
                }
                var n = c.S.Notify(null, text);
                c.S.Push(null, "notice", n.Id.ToString(), "", "Notification", text);
                return new { n.Id, Notification = n.Text, SendTime = J.DT(n.Time) };
            });
            h.Map("POST", "_standin/reset", 'P', c =>
            {
                h.Reset();
                return true;
            });
        }
    }
}
