using Newtonsoft.Json;
namespace GarviRo.Chat.Models
{
    /// <summary>
    /// A wallpaper to upload: its file name and the image as Base64.
    /// </summary>
    public class SetWallpaperMessageCentre
    {
        [JsonProperty("WallpaperName")]
        public string WallpaperName { get; set; }

        [JsonProperty("SetWallpaper")]
        public string SetWallpaper { get; set; }
    }

    /// <summary>
    /// The wallpaper in use: its URL.
    /// </summary>
    public class Wallpaper
    {
        [JsonProperty("SetWallpaper")]
        public string SetWallpaper { get; set; }
    }
}
